// Stand-in for Unity's Input, KeyCode, Touch and TouchPhase (UnityEngine): the host posts input for the next frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Input
	{
		static readonly Dictionary<string, KeyCode> codes = new Dictionary<string, KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static HashSet<string> want = new HashSet<string>(), held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>(), pressed = new HashSet<string>();
		static List<string> presses = new List<string>();
		static Vector3 mouse, nextMouse;
		static Touch[] touchList = new Touch[0], nextTouches;
		internal static List<KeyCode> KeysDownThisFrame = new List<KeyCode>(), KeysUpThisFrame = new List<KeyCode>();

		static Input()
		{
			foreach (KeyCode k in Enum.GetValues(typeof(KeyCode))) codes[Name(k)] = k;
		}

		internal static string Name(KeyCode k)
		{
			var s = k.ToString();
			if (k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9) return s.Substring(5);
			if (k >= KeyCode.Keypad0 && k <= KeyCode.Keypad9) return "[" + s.Substring(6) + "]";
			if (k >= KeyCode.JoystickButton0 && k <= KeyCode.JoystickButton19) return "joystick button " + s.Substring(14);
			if (k >= KeyCode.Mouse0 && k <= KeyCode.Mouse6) return "mouse " + s.Substring(5);
			switch (k)
			{
				case KeyCode.UpArrow: return "up";
				case KeyCode.DownArrow: return "down";
				case KeyCode.LeftArrow: return "left";
				case KeyCode.RightArrow: return "right";
				case KeyCode.LeftShift: return "left shift";
				case KeyCode.RightShift: return "right shift";
				case KeyCode.LeftControl: return "left ctrl";
				case KeyCode.RightControl: return "right ctrl";
				case KeyCode.LeftAlt: return "left alt";
				case KeyCode.RightAlt: return "right alt";
				case KeyCode.PageUp: return "page up";
				case KeyCode.PageDown: return "page down";
				case KeyCode.KeypadEnter: return "enter";
				case KeyCode.BackQuote: return "`";
				case KeyCode.Quote: return "'";
				case KeyCode.Comma: return ",";
				case KeyCode.Minus: return "-";
				case KeyCode.Period: return ".";
				case KeyCode.Slash: return "/";
				case KeyCode.Semicolon: return ";";
				case KeyCode.Equals: return "=";
				case KeyCode.LeftBracket: return "[";
				case KeyCode.Backslash: return "\\";
				case KeyCode.RightBracket: return "]";
			}
			return s.ToLowerInvariant();
		}

		static string Norm(string name)
		{
			var n = name.Trim().ToLowerInvariant();
			KeyCode k;
			if (!codes.ContainsKey(n) && Enum.TryParse(name.Trim(), true, out k) && Enum.IsDefined(typeof(KeyCode), k)) return Name(k);
			return n;
		}

		internal static void BeginFrame()
		{
			var now = new HashSet<string>(want);
			var later = new List<string>();
			var applied = new HashSet<string>();
			foreach (var p in presses)
				if (now.Contains(p) || pressed.Contains(p)) later.Add(p);
				else { now.Add(p); applied.Add(p); }
			presses = later;
			pressed = applied;
			down = new HashSet<string>(now.Where(k => !held.Contains(k)));
			up = new HashSet<string>(held.Where(k => !now.Contains(k)));
			held = now;
			KeysDownThisFrame = Codes(down);
			KeysUpThisFrame = Codes(up);
			mouse = nextMouse;
			if (nextTouches != null) { touchList = nextTouches; nextTouches = null; }
		}

		static List<KeyCode> Codes(HashSet<string> names)
		{
			return names.Where(codes.ContainsKey).Select(n => codes[n]).ToList();
		}

		internal static void Reset()
		{
			want.Clear(); held.Clear(); down.Clear(); up.Clear(); pressed.Clear(); presses.Clear(); axes.Clear();
			KeysDownThisFrame.Clear(); KeysUpThisFrame.Clear();
			mouse = nextMouse = Vector3.zero;
			touchList = new Touch[0];
			nextTouches = null;
		}

		public static void PressKey(string name) { presses.Add(Norm(name)); } // stand-in only
		public static void SetKey(string name, bool isHeld) { if (isHeld) want.Add(Norm(name)); else want.Remove(Norm(name)); } // stand-in only
		public static void SetAxis(string axisName, float value) { axes[axisName] = value; } // stand-in only
		public static void SetMouse(Vector3 position, int button, bool isDown) { nextMouse = position; SetKey("mouse " + button, isDown); } // stand-in only
		public static void SetTouches(params Touch[] touches) { nextTouches = touches; } // stand-in only

		public static bool GetKey(KeyCode key) { return held.Contains(Name(key)); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(Name(key)); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(Name(key)); }
		/// <summary>
		/// A name that is no key gives false here; Unity throws an ArgumentException for an unknown
		/// key name.
		/// </summary>
		public static bool GetKey(string name) { return held.Contains(Norm(name)); }
		public static bool GetKeyDown(string name) { return down.Contains(Norm(name)); }
		public static bool GetKeyUp(string name) { return up.Contains(Norm(name)); }
		/// <summary>
		/// Buttons are read as key names; Unity looks up virtual buttons set up in the Input
		/// Manager, such as Fire1, and throws an ArgumentException for one not set up.
		/// </summary>
		public static bool GetButton(string buttonName) { return GetKey(buttonName); }
		public static bool GetButtonDown(string buttonName) { return GetKeyDown(buttonName); }
		/// <summary>
		/// An axis never set gives 0 and a set value comes back as posted; Unity throws an
		/// ArgumentException for an axis not set up in the Input Manager and smooths keyboard axes
		/// toward their target.
		/// </summary>
		public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0; }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
		public static Vector3 mousePosition { get { return mouse; } }
		public static int touchCount { get { return touchList.Length; } }
		public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
		public static Touch GetTouch(int index) { return touchList[index]; }
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32, Quote = 39, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, Semicolon = 59, Equals = 61,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadEnter = 271,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
		JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19
	}
}
