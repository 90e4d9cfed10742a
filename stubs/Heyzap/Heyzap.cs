// Stand-in for the Heyzap ads SDK: a fetched ad is "available" on the next frame (offline its fetch fails then); showing it reports its end (and the reward) on the next frame.
using System;
using System.Collections.Generic;

namespace Heyzap
{
	public static class HeyzapAds
	{
		public static bool Offline; // stand-in only: the device is offline, every fetch fails
		public static void Start(string publisherId, int options) { }
		public static void ShowMediationTestSuite() { }
	}

	// hidden DontDestroyOnLoad object whose Update delivers the listener calls queued before it
	class HeyzapPump : UnityEngine.MonoBehaviour
	{
		static HeyzapPump s_Pump;
		static List<Action> s_Queue = new List<Action>();

		internal static void Later(Action a)
		{
			if (s_Pump == null)
			{
				s_Queue.Clear();
				UnityEngine.GameObject go = new UnityEngine.GameObject("HeyzapPump");
				UnityEngine.Object.DontDestroyOnLoad(go);
				s_Pump = go.AddComponent<HeyzapPump>();
			}
			s_Queue.Add(a);
		}

		void Update()
		{
			List<Action> due = s_Queue;
			s_Queue = new List<Action>();
			foreach (Action a in due) a();
		}
	}

	class AdStock
	{
		readonly List<string> available = new List<string>();
		internal Action<string, string> listener;

		internal void Fetch(string tag)
		{
			HeyzapPump.Later(() =>
			{
				if (HeyzapAds.Offline) { Report("fetch_failed", tag); return; }
				if (!available.Contains(tag)) available.Add(tag);
				Report("available", tag);
			});
		}

		internal bool IsAvailable(string tag) { return available.Contains(tag); }

		internal void Show(params string[] states)
		{
			if (available.Count == 0) return;
			string tag = available[0];
			available.RemoveAt(0);
			HeyzapPump.Later(() => { foreach (string s in states) Report(s, tag); });
		}

		void Report(string state, string tag) { if (listener != null) listener(state, tag); }
	}

	public class HZInterstitialAd
	{
		public delegate void AdDisplayListener(string state, string tag);
		static readonly AdStock s_Stock = new AdStock();

		public static void Fetch(string tag) { s_Stock.Fetch(tag); }
		public static bool IsAvailable(string tag) { return s_Stock.IsAvailable(tag); }
		public static void Show() { s_Stock.Show("hide"); }
		public static void SetDisplayListener(AdDisplayListener listener) { s_Stock.listener = listener == null ? null : new Action<string, string>(listener); }
	}

	public class HZIncentivizedAd
	{
		public delegate void AdDisplayListener(string state, string tag);
		static readonly AdStock s_Stock = new AdStock();

		public static void Fetch(string tag) { s_Stock.Fetch(tag); }
		public static bool IsAvailable(string tag) { return s_Stock.IsAvailable(tag); }
		public static void Show() { s_Stock.Show("incentivized_result_complete", "hide"); }
		public static void SetDisplayListener(AdDisplayListener listener) { s_Stock.listener = listener == null ? null : new Action<string, string>(listener); }
	}
}
