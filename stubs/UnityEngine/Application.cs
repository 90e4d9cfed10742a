// Stand-in for Unity's Application, AsyncOperation, ThreadPriority, RuntimePlatform, Screen, SleepTimeout, QualitySettings, RenderSettings and StaticBatchingUtility (UnityEngine).
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static string dataDir;

		public static string persistentDataPath
		{
			get { return dataDir ?? (dataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PersistentData")); }
			set { dataDir = value; PlayerPrefs.Reload(); } // set: stand-in only
		}

		public static string dataPath { get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'); } }
		public static string loadedLevelName { get; internal set; } = "";
		public static int targetFrameRate { get; set; } = -1;
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
		public static bool isMobilePlatform { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool runInBackground { get; set; }

		public static void LoadLevel(string name) { Engine.RequestLoad(name, false); }
		public static void LoadLevelAdditive(string name) { Engine.RequestLoad(name, true); }
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.LoadAsync(name); }
		/// <summary>
		/// Only logs the address, whereas Unity opens it with the system's default handler.
		/// </summary>
		public static void OpenURL(string url) { Engine.Log("OpenURL: " + url); }
		/// <summary>
		/// Logs and sets Engine.QuitRequested instead of ending the process as a Unity player does.
		/// </summary>
		public static void Quit() { Engine.Log("Application.Quit"); Engine.QuitRequested = true; }
		public static void CaptureScreenshot(string filename) { CaptureScreenshot(filename, 1); }

		public static void CaptureScreenshot(string filename, int superSize)
		{
			int k = Math.Max(1, superSize);
			var path = Path.GetFullPath(filename);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			// Writes a black image of the fixed screen size times k rather than the rendered frame
			// Unity captures; for example, superSize 2 gives 3840x2160.
			File.WriteAllBytes(path, new Texture2D(Screen.width * k, Screen.height * k).EncodeToPNG());
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal string level;
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}

	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Screen
	{
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }
		public static float dpi { get { return 96; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class QualitySettings
	{
		static int level = 5;
		public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { level = index; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
	}

	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static Color fogColor { get; set; } = Color.gray;
		public static Color ambientLight { get; set; } = Color.gray;
	}

	public static class StaticBatchingUtility
	{
		public static void Combine(GameObject staticBatchRoot) { }
	}
}
