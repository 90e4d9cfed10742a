/*
 * Wraps the Heyzap SDK in static calls for interstitial and rewarded video ads. Start must run
 * first: it starts the SDK once and registers display listeners that turn SDK state strings into
 * this class's events. Load calls fetch an ad under a fresh GUID id and return it, or return an
 * empty string when blocked by the cooldown or, for interstitials, by the RemoveAds preference.
 * Show calls pause and mute audio and set isAdShown until the SDK reports "hide".
 */
using UnityEngine;
using System;

namespace Mivalix.Ads
{
	public class AdManager : MonoBehaviour
	{
		#region Vars

		/// <summary>
		/// Guards Start so the SDK is started and listeners are added only once.
		/// </summary>
		private static bool initialized = false;
		public static bool isAdShown = false;
		/// <summary>
		/// Starting at -1000 lets the first cooldown checks pass right after launch.
		/// </summary>
		private static float lastInterstitialRequestedTime = -1000;
		private static float lastRewardAdRequestedTime = -1000;
		private static float lastInterstitialShown = -1000;
		private static float lastRewardAdShown = -1000;
		public static float minInterstitialDisplayPeriodInSec = 120;
		private static float minRewardAdDisplayPeriodInSec = 60;
		/// <summary>
		/// Id of the ad most recently reported available; Show calls given no id use it, and
		/// showing that ad clears it.
		/// </summary>
		private static string lastLoadedInterstitialId = string.Empty;
		private static string lastLoadedRewardAdId = string.Empty;

		private static string[] heyzapPubIds = {
			"YOUR_HEYZAP_PUBLISHER_ID"  // Shooterra
		};

		#endregion

		#region Events

		public static event Action<string> OnInterstitialLoaded;
		public static event Action<string> OnInterstitialFailedToLoad;

		public static event Action<string> OnRewardAdFecthed;
		public static event Action<string> OnRewardAdFailedToFetch;
		public static event Action<string> OnRewardAdComplete;
		public static event Action<string> OnRewardAdInComplete;

		public static event Action OnBeforeAdShown;
		public static event Action OnAfterAdShown;

		#endregion

		#region Public

		public static void Start ()
		{
			if (!initialized) {
				initialized = true;
				// GetAppOrder returns 0, so the first publisher id is used.
				Heyzap.HeyzapAds.Start (heyzapPubIds [GetAppOrder ()], 0);
				AddListeners ();
			}
		}

		public static void TestSuite ()
		{
			if (initialized) {
				Heyzap.HeyzapAds.ShowMediationTestSuite ();
			}
		}

		public static void ResetRequestTimes ()
		{
			// Stamping both request times with the current time delays the next allowed load by
			// the caller's chosen seconds.
			lastInterstitialRequestedTime = Time.realtimeSinceStartup;
			lastRewardAdRequestedTime = Time.realtimeSinceStartup;
		}

		public static bool IsTimeOkForLoadInterstitial (int seconds)
		{
			// Both gaps must have passed: with the last interstitial shown at 200 s and a 120 s
			// minimum, nothing loads before 320 s, nor within the given seconds of the last
			// request.
			return Time.realtimeSinceStartup > lastInterstitialShown + minInterstitialDisplayPeriodInSec && Time.realtimeSinceStartup > lastInterstitialRequestedTime + seconds;
		}

		public static bool IsTimeOkForLoadRewardAd (int seconds)
		{
			return Time.realtimeSinceStartup > lastRewardAdShown + minRewardAdDisplayPeriodInSec && Time.realtimeSinceStartup > lastRewardAdRequestedTime + seconds;
		}

		#region Show / Load Interstitial

		public static string LoadInterstitial (bool showWhenLoaded = false)
		{
			int removeAds = PlayerPrefs.GetInt ("RemoveAds");
			bool isRemoveAdsActive = ((removeAds == 1) ? true : false);

			// A leading underscore marks the request for automatic display once the listener
			// reports it available.
			string adId = (showWhenLoaded ? "_" : string.Empty) + Guid.NewGuid ().ToString ();

			if (!isRemoveAdsActive && Time.realtimeSinceStartup > lastInterstitialShown + minInterstitialDisplayPeriodInSec) {
				lastInterstitialRequestedTime = Time.realtimeSinceStartup;
				Heyzap.HZInterstitialAd.Fetch (adId);
			} else {
				adId = string.Empty;
			}

			return adId;
		}

		public static void ShowInterstitial (string adId = "")
		{
			int removeAds = PlayerPrefs.GetInt ("RemoveAds");
			bool isRemoveAdsActive = ((removeAds == 1) ? true : false);

			if (adId == string.Empty) {
				adId = lastLoadedInterstitialId;
			}

			// Shows only when ads are not removed, the SDK has the ad ready and the display
			// cooldown has passed; otherwise the call does nothing.
			if (!isRemoveAdsActive && adId != string.Empty && Heyzap.HZInterstitialAd.IsAvailable (adId) && Time.realtimeSinceStartup > lastInterstitialShown + minInterstitialDisplayPeriodInSec) {
				lastLoadedInterstitialId = string.Empty;

				// Audio stays paused and muted until the listener's hide state restores it.
				AudioListener.pause = true;
				AudioListener.volume = 0;
				isAdShown = true;
				lastInterstitialShown = Time.realtimeSinceStartup;

				if (OnBeforeAdShown != null) {
					OnBeforeAdShown ();
				}

				Heyzap.HZInterstitialAd.Show ();
			}
		}

		#endregion

		#region Show / Load Video

		public static string LoadRewardAd (bool showWhenLoaded = false)
		{
			string adId = (showWhenLoaded ? "_" : string.Empty) + Guid.NewGuid ().ToString ();

			// Reward ads are gated only by their own 60-second display cooldown.
			if (Time.realtimeSinceStartup > lastRewardAdShown + minRewardAdDisplayPeriodInSec) {
				lastRewardAdRequestedTime = Time.realtimeSinceStartup;
				Heyzap.HZIncentivizedAd.Fetch (adId);
			} else {
				adId = string.Empty;
			}

			return adId;
		}

		public static void ShowRewarded (string adId = "")
		{
			if (adId == string.Empty) {
				adId = lastLoadedRewardAdId;
			}

			if (adId != string.Empty && Heyzap.HZIncentivizedAd.IsAvailable (adId) && Time.realtimeSinceStartup > lastRewardAdShown + minRewardAdDisplayPeriodInSec) {
				lastLoadedRewardAdId = string.Empty;

				AudioListener.pause = true;
				AudioListener.volume = 0;
				isAdShown = true;
				lastRewardAdShown = Time.realtimeSinceStartup;

				if (OnBeforeAdShown != null) {
					OnBeforeAdShown ();
				}

				Heyzap.HZIncentivizedAd.Show ();
			}
		}

		#endregion

		#endregion

		#region Private

		private static int GetAppOrder ()
		{
			return 0;
		}

		private static void AddListeners ()
		{
			// Interstitial
			Heyzap.HZInterstitialAd.AdDisplayListener interstitialListener = delegate(string adState, string adId) {
				if (adState.Equals ("available")) {
					lastLoadedInterstitialId = adId;

					if (OnInterstitialLoaded != null) {
						OnInterstitialLoaded (adId);
					}

					// Ids requested with showWhenLoaded are shown here as soon as they become
					// available.
					if (adId.StartsWith ("_")) {
						ShowInterstitial (adId);
					}
				} else if (adState.Equals ("fetch_failed")) {
					if (OnInterstitialFailedToLoad != null) {
						OnInterstitialFailedToLoad (adId);
					}
				} else if (adState.Equals ("hide")) {
					AudioListener.pause = false;
					AudioListener.volume = 1;
					isAdShown = false;

					if (OnAfterAdShown != null) {
						OnAfterAdShown ();
					}
				}
			};

			Heyzap.HZInterstitialAd.SetDisplayListener (interstitialListener);

			// Video
			Heyzap.HZIncentivizedAd.AdDisplayListener rewardAdListener = delegate(string adState, string adId) {
				if (adState.Equals ("available")) {
					lastLoadedRewardAdId = adId;

					if (OnRewardAdFecthed != null) {
						OnRewardAdFecthed (adId);
					}
				} else if (adState.Equals ("fetch_failed")) {
					if (OnRewardAdFailedToFetch != null) {
						OnRewardAdFailedToFetch (adId);
					}
				} else if (adState.Equals ("incentivized_result_complete")) {
					if (OnRewardAdComplete != null) {
						OnRewardAdComplete (adId);
					}
				} else if (adState.Equals ("incentivized_result_incomplete")) {
					if (OnRewardAdInComplete != null) {
						OnRewardAdInComplete (adId);
					}
				} else if (adState.Equals ("hide")) {
					AudioListener.pause = false;
					AudioListener.volume = 1;
					isAdShown = false;

					if (OnAfterAdShown != null) {
						OnAfterAdShown ();
					}
				}
			};

			Heyzap.HZIncentivizedAd.SetDisplayListener (rewardAdListener);
		}

		#endregion
	}
}
