// Stand-in for Prime31's Etcetera plug-in (Android local notifications and the review prompt): notifications are kept in notifications.txt in Application.persistentDataPath, as the phone keeps them while the app is closed, and delivered on request.
using System;
using System.Collections.Generic;
using System.IO;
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
		static string[] s_ReviewButtons = new string[0];
		static string FilePath { get { return Path.Combine(UnityEngine.Application.persistentDataPath, "notifications.txt"); } }

		// stand-in only
		public static IList<AndroidNotificationConfiguration> Scheduled { get { return Load().AsReadOnly(); } }

		// one line per notification: requestCode, secondsFromNow, received, title, subtitle, tickerText, extraData
		static List<AndroidNotificationConfiguration> Load()
		{
			var list = new List<AndroidNotificationConfiguration>();
			if (File.Exists(FilePath))
				foreach (string line in File.ReadAllLines(FilePath))
				{
					string[] p = line.Split('\t');
					list.Add(new AndroidNotificationConfiguration(long.Parse(p[1]), p[3], p[4], p[5]) { requestCode = int.Parse(p[0]), received = bool.Parse(p[2]), extraData = p[6] });
				}
			return list;
		}

		static void Save(List<AndroidNotificationConfiguration> list)
		{
			File.WriteAllLines(FilePath, list.Select(n => string.Join("\t", n.requestCode, n.secondsFromNow, n.received, n.title, n.subtitle, n.tickerText, n.extraData)));
		}

		// stand-in only: the soonest scheduled notification is received (the player taps it)
		public static void DeliverDueNotifications()
		{
			List<AndroidNotificationConfiguration> scheduled = Load();
			AndroidNotificationConfiguration next = scheduled.Where(n => !n.received).OrderBy(n => n.secondsFromNow).FirstOrDefault();
			if (next == null) return;
			next.received = true;
			Save(scheduled);
			UnityEngine.Engine.Log("Notification delivered: " + next.extraData);
		}

		public static int scheduleNotification(AndroidNotificationConfiguration config)
		{
			List<AndroidNotificationConfiguration> scheduled = Load();
			config.requestCode = scheduled.Count == 0 ? 1 : scheduled.Max(n => n.requestCode) + 1;
			scheduled.Add(config);
			Save(scheduled);
			UnityEngine.Engine.Log("Notification scheduled in " + config.secondsFromNow + " s: " + config.extraData);
			return config.requestCode;
		}

		public static void cancelNotification(int notificationId)
		{
			List<AndroidNotificationConfiguration> scheduled = Load();
			foreach (AndroidNotificationConfiguration n in scheduled.FindAll(n => n.requestCode == notificationId))
			{
				scheduled.Remove(n);
				UnityEngine.Engine.Log("Notification cancelled: " + n.extraData);
			}
			Save(scheduled);
		}

		public static void checkForNotifications()
		{
			List<AndroidNotificationConfiguration> scheduled = Load();
			List<AndroidNotificationConfiguration> got = scheduled.FindAll(n => n.received);
			scheduled.RemoveAll(n => n.received);
			Save(scheduled);
			foreach (AndroidNotificationConfiguration n in got) EtceteraAndroidManager.Raise(n.extraData);
		}

		public static void askForReviewSetButtonTitles(string remindMeLaterTitle, string dontAskAgainTitle, string rateItTitle)
		{
			s_ReviewButtons = new[] { remindMeLaterTitle, dontAskAgainTitle, rateItTitle };
		}

		/// <summary>
		/// Only logs the prompt, on every call, ignoring the launch and hour thresholds and
		/// isAmazonAppStore, whereas the plug-in shows the dialog only once those conditions are
		/// met.
		/// </summary>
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
