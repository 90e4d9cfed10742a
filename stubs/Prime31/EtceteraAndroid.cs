// Stand-in for Prime31's Etcetera plug-in (Android local notifications and the review prompt): notifications are kept in a list and delivered on request.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prime31
{
	public class AndroidNotificationConfiguration
	{
		public long secondsFromNow;
		public string title, subtitle, tickerText, extraData;
		public bool useExactTiming;
		public int requestCode; // stand-in only: the id given by scheduleNotification
		public bool received; // stand-in only: delivered by DeliverDueNotifications

		public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
		{
			this.secondsFromNow = secondsFromNow;
			this.title = title;
			this.subtitle = subtitle;
			this.tickerText = tickerText;
		}

		public AndroidNotificationConfiguration build() { return this; }
	}

	public static class EtceteraAndroid
	{
		static readonly List<AndroidNotificationConfiguration> s_Scheduled = new List<AndroidNotificationConfiguration>();
		static int s_NextId = 1;
		static string[] s_ReviewButtons = new string[0];

		// stand-in only
		public static IList<AndroidNotificationConfiguration> Scheduled { get { return s_Scheduled.AsReadOnly(); } }

		// stand-in only: the soonest scheduled notification is received (the player taps it)
		public static void DeliverDueNotifications()
		{
			AndroidNotificationConfiguration next = s_Scheduled.Where(n => !n.received).OrderBy(n => n.secondsFromNow).FirstOrDefault();
			if (next == null) return;
			next.received = true;
			UnityEngine.Engine.Log("Notification delivered: " + next.extraData);
		}

		public static int scheduleNotification(AndroidNotificationConfiguration config)
		{
			config.requestCode = s_NextId++;
			s_Scheduled.Add(config);
			UnityEngine.Engine.Log("Notification scheduled in " + config.secondsFromNow + " s: " + config.extraData);
			return config.requestCode;
		}

		public static void cancelNotification(int notificationId)
		{
			foreach (AndroidNotificationConfiguration n in s_Scheduled.FindAll(n => n.requestCode == notificationId))
			{
				s_Scheduled.Remove(n);
				UnityEngine.Engine.Log("Notification cancelled: " + n.extraData);
			}
		}

		public static void checkForNotifications()
		{
			List<AndroidNotificationConfiguration> got = s_Scheduled.FindAll(n => n.received);
			s_Scheduled.RemoveAll(n => n.received);
			foreach (AndroidNotificationConfiguration n in got) EtceteraAndroidManager.Raise(n.extraData);
		}

		public static void askForReviewSetButtonTitles(string remindMeLaterTitle, string dontAskAgainTitle, string rateItTitle)
		{
			s_ReviewButtons = new[] { remindMeLaterTitle, dontAskAgainTitle, rateItTitle };
		}

		public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message, bool isAmazonAppStore)
		{
			UnityEngine.Engine.Log("Review prompt: " + title + " / " + message + " [" + string.Join(" | ", s_ReviewButtons) + "]");
		}
	}

	public class EtceteraAndroidManager
	{
		public static event Action<string> notificationReceivedEvent;

		internal static void Raise(string extraData)
		{
			if (notificationReceivedEvent != null) notificationReceivedEvent(extraData);
		}
	}
}
