// Stand-in for Unity's immediate-mode GUI (UnityEngine): every OnGUI pass records the controls it draws; clicks, taps, text and slider values posted by the host act on the next pass.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	// stand-in only: one control drawn in a pass; Rect in screen pixels after scroll views, groups and GUI.matrix
	public class GUIControl
	{
		public string Kind;
		public Rect Rect;
		public string Text;
		public bool Enabled;
		public bool Clickable;
		public bool On; // stand-in only: a Toggle's state, the selected SelectionGrid cell
		internal Rect Clip;
		internal bool IsTexture;
		internal string Key;
	}

	public static class GUI
	{
		static GUISkin s_Skin, s_Default;
		static List<GUIControl> s_Now = new List<GUIControl>(), s_Last = new List<GUIControl>();
		static readonly Stack<KeyValuePair<Vector2, Rect>> s_Stack = new Stack<KeyValuePair<Vector2, Rect>>();
		static readonly Rect s_All = new Rect(-1e7f, -1e7f, 2e7f, 2e7f);
		static Vector2 s_Off;
		static Rect s_Clip = s_All;
		static readonly Dictionary<string, string> s_TexAt = new Dictionary<string, string>();
		static string s_Click, s_Text, s_TextKey, s_SliderKey, s_Focus, s_NextName;
		static Vector2? s_Tap;
		static float? s_Slider;

		/// <summary>
		/// These colors are only stored here; Unity tints the controls it draws with them.
		/// </summary>
		public static Color color = Color.white, backgroundColor = Color.white, contentColor = Color.white;
		public static bool enabled = true;
		/// <summary>
		/// depth is only stored and never read in this stub; Unity uses it to order the OnGUI calls
		/// of different scripts.
		/// </summary>
		public static int depth;
		public static Matrix4x4 matrix = Matrix4x4.Scale(Vector3.one);

		public static GUISkin skin
		{
			get
			{
				if (s_Skin == null)
				{
					if (s_Default == null) s_Default = new GUISkin { name = "GameSkin" };
					s_Skin = s_Default;
				}
				return s_Skin;
			}
			set { s_Skin = value; }
		}

		// stand-in only: the controls of the last complete pass, in draw order
		public static IList<GUIControl> Controls { get { return s_Last; } }
		// stand-in only: whether the last posted click or tap found a control
		public static bool LastClickHit;

		// stand-in only: clicks the control whose text, trimmed, is the given text trimmed
		public static void PostClick(string text) { s_Click = text; s_Tap = null; LastClickHit = false; }

		// stand-in only: clicks at a screen pixel on the next pass; true when the last pass had an enabled control there
		public static bool PostTap(float x, float y)
		{
			s_Tap = new Vector2(x, y); s_Click = null; LastClickHit = false;
			foreach (GUIControl c in s_Last)
				if (c.Enabled && c.Clickable && In(c.Rect, s_Tap.Value) && In(c.Clip, s_Tap.Value)) return true;
			return false;
		}

		// stand-in only: the focused (else the first) TextField, else TextArea, returns the text on the next pass
		public static void PostText(string text) { s_Text = text; s_TextKey = Target("TextField", "TextArea"); }

		// stand-in only: the focused (else the first) HorizontalSlider returns the value on the next pass
		public static void PostSlider(float value) { s_Slider = value; s_SliderKey = Target("HorizontalSlider", null); }

		static string Target(string kind, string other)
		{
			GUIControl first = null, second = null;
			foreach (GUIControl c in s_Last)
			{
				if (c.Kind != kind && c.Kind != other || !c.Enabled) continue;
				if (c.Key == s_Focus) return c.Key;
				if (c.Kind == kind && first == null) first = c;
				if (c.Kind == other && second == null) second = c;
			}
			return first != null ? first.Key : second != null ? second.Key : null;
		}

		internal static void Reset()
		{
			s_Last = new List<GUIControl>();
			s_TexAt.Clear();
			s_Click = s_Text = s_TextKey = s_SliderKey = s_Focus = null;
			s_Tap = null;
			s_Slider = null;
			s_Default = null;
			LastClickHit = false;
		}

		internal static void BeginPass()
		{
			s_Now = new List<GUIControl>();
			s_Stack.Clear();
			s_Off = Vector2.zero;
			s_Clip = s_All;
			s_NextName = null;
			s_Skin = null;
			color = backgroundColor = contentColor = Color.white;
			enabled = true;
			depth = 0;
			matrix = Matrix4x4.Scale(Vector3.one);
			Event e = Event.current;
			e.keyCode = default(KeyCode);
			// Each frame gets one pass, typed Repaint or the first key change of the frame; Unity
			// calls OnGUI once per event, a Layout pass included, and sends a separate event for
			// each key.
			e.type = EventType.Repaint;
			if (Input.KeysDownThisFrame.Count > 0) { e.type = EventType.KeyDown; e.keyCode = Input.KeysDownThisFrame[0]; }
			else if (Input.KeysUpThisFrame.Count > 0) { e.type = EventType.KeyUp; e.keyCode = Input.KeysUpThisFrame[0]; }
		}

		internal static void EndPass()
		{
			if (s_Click != null || s_Tap != null) LastClickHit = false;
			s_Click = s_Text = s_TextKey = s_SliderKey = null;
			s_Tap = null;
			s_Slider = null;
			s_Last = s_Now;
			s_Now = new List<GUIControl>();
			Event.current.type = EventType.Layout;
			Event.current.keyCode = default(KeyCode);
		}

		static bool In(Rect r, Vector2 p) { return p.x >= r.x && p.x < r.xMax && p.y >= r.y && p.y < r.yMax; }

		static Rect ToScreen(Rect r)
		{
			Vector3 a = matrix.MultiplyPoint(new Vector3(r.x, r.y, 0)), b = matrix.MultiplyPoint(new Vector3(r.xMax, r.yMax, 0));
			return new Rect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y));
		}

		static string RectKey(Rect r)
		{
			return string.Format(CultureInfo.InvariantCulture, "{0:0.#},{1:0.#},{2:0.#},{3:0.#}", r.x, r.y, r.width, r.height);
		}

		static GUIControl Add(string kind, Rect r, string text, bool clickable, bool isTexture = false)
		{
			string name = s_NextName;
			s_NextName = null;
			Rect u = new Rect(r.x + s_Off.x, r.y + s_Off.y, r.width, r.height);
			if (u.x > s_Clip.xMax || u.xMax < s_Clip.x || u.y > s_Clip.yMax || u.yMax < s_Clip.y) return null;
			GUIControl c = new GUIControl { Kind = kind, Rect = ToScreen(u), Text = text ?? "", Enabled = enabled, Clickable = clickable, Clip = ToScreen(s_Clip), IsTexture = isTexture };
			c.Key = name ?? kind + ":" + RectKey(c.Rect);
			s_Now.Add(c);
			return c;
		}

		static bool Hit(GUIControl c)
		{
			if (c == null || !c.Enabled || !c.Clickable) return false;
			if (s_Click != null ? c.Text.Trim() != s_Click.Trim() : s_Tap == null || !In(c.Rect, s_Tap.Value) || !In(c.Clip, s_Tap.Value)) return false;
			s_Click = null;
			s_Tap = null;
			LastClickHit = true;
			s_Focus = c.Key;
			return true;
		}

		static bool DoButton(string kind, Rect r, string text, Texture image)
		{
			GUIControl c = Add(kind, r, image != null ? image.name : text, true);
			if (c == null) return false;
			string key = RectKey(c.Rect), n;
			if (image != null) s_TexAt[key] = image.name;
			else if (text == null && s_TexAt.TryGetValue(key, out n)) c.Text = n;
			else if (text == "")
				for (int i = s_Now.Count - 2; i >= 0 && c.Text == ""; i--)
					if (s_Now[i].IsTexture && RectKey(s_Now[i].Rect) == key) c.Text = s_Now[i].Text;
			return Hit(c);
		}

		public static void Label(Rect position, string text) { Add("Label", position, text, false); }
		/// <summary>
		/// The style argument here, as in the Box and Button overloads below, is ignored; Unity
		/// lays out and draws the control with it.
		/// </summary>
		public static void Label(Rect position, string text, GUIStyle style) { Add("Label", position, text, false); }
		public static void Label(Rect position, Texture image) { Add("Label", position, image != null ? image.name : "", false, true); }
		public static void Box(Rect position, string text) { Add("Box", position, text, false); }
		public static void Box(Rect position, string text, GUIStyle style) { Add("Box", position, text, false); }
		public static void DrawTexture(Rect position, Texture image) { Add("Texture", position, image != null ? image.name : "", false, true); }
		/// <summary>
		/// texCoords is ignored and the whole texture is recorded; Unity draws only that normalized
		/// part of the texture.
		/// </summary>
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { DrawTexture(position, image); }

		public static bool Button(Rect position, string text) { return DoButton("Button", position, text, null); }
		public static bool Button(Rect position, string text, GUIStyle style) { return DoButton("Button", position, text, null); }
		public static bool Button(Rect position, Texture image) { return DoButton("Button", position, null, image); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return DoButton("Button", position, null, image); }
		public static bool Button(Rect position, GUIContent content) { return DoButton("Button", position, content.text ?? "", string.IsNullOrEmpty(content.text) ? content.image : null); }
		/// <summary>
		/// Gives true only on the pass that takes a posted click or tap; Unity's RepeatButton gives
		/// true on every pass while the button is held down.
		/// </summary>
		public static bool RepeatButton(Rect position, string text) { return DoButton("RepeatButton", position, text, null); }

		public static bool Toggle(Rect position, bool value, string text)
		{
			GUIControl c = Add("Toggle", position, text, true);
			if (Hit(c)) value = !value;
			if (c != null) c.On = value;
			return value;
		}

		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount)
		{
			int rows = (texts.Length + xCount - 1) / xCount, pick = selected;
			float w = position.width / xCount, h = position.height / Mathf.Max(rows, 1);
			GUIControl[] cells = new GUIControl[texts.Length];
			for (int i = 0; i < texts.Length; i++)
			{
				cells[i] = Add("SelectionGrid", new Rect(position.x + i % xCount * w, position.y + i / xCount * h, w, h), texts[i], true);
				if (Hit(cells[i])) pick = i;
			}
			for (int i = 0; i < cells.Length; i++)
				if (cells[i] != null) cells[i].On = i == pick;
			return pick;
		}

		static string DoText(string kind, Rect position, string text, int maxLength)
		{
			GUIControl c = Add(kind, position, text, true);
			Hit(c);
			if (c == null || !c.Enabled || s_Text == null || s_TextKey != null && s_TextKey != c.Key) return text;
			text = maxLength >= 0 && s_Text.Length > maxLength ? s_Text.Substring(0, maxLength) : s_Text;
			c.Text = text;
			s_Focus = c.Key;
			s_Text = null;
			return text;
		}

		public static string TextField(Rect position, string text) { return DoText("TextField", position, text, -1); }
		public static string TextField(Rect position, string text, int maxLength) { return DoText("TextField", position, text, maxLength); }
		public static string TextArea(Rect position, string text) { return DoText("TextArea", position, text, -1); }

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			GUIControl c = Add("HorizontalSlider", position, value.ToString("0.##", CultureInfo.InvariantCulture), true);
			Hit(c);
			if (c == null || !c.Enabled || s_Slider == null || s_SliderKey != null && s_SliderKey != c.Key) return value;
			value = Mathf.Clamp(s_Slider.Value, Mathf.Min(leftValue, rightValue), Mathf.Max(leftValue, rightValue));
			c.Text = value.ToString("0.##", CultureInfo.InvariantCulture);
			s_Focus = c.Key;
			s_Slider = null;
			return value;
		}

		static void Push(Rect position, Vector2 inner)
		{
			s_Stack.Push(new KeyValuePair<Vector2, Rect>(s_Off, s_Clip));
			Rect p = new Rect(position.x + s_Off.x, position.y + s_Off.y, position.width, position.height);
			float x = Mathf.Max(p.x, s_Clip.x), y = Mathf.Max(p.y, s_Clip.y);
			s_Clip = new Rect(x, y, Mathf.Max(0, Mathf.Min(p.xMax, s_Clip.xMax) - x), Mathf.Max(0, Mathf.Min(p.yMax, s_Clip.yMax) - y));
			s_Off = new Vector2(p.x - inner.x, p.y - inner.y);
		}

		static void Pop()
		{
			KeyValuePair<Vector2, Rect> t = s_Stack.Pop();
			s_Off = t.Key;
			s_Clip = t.Value;
		}

		public static void BeginGroup(Rect position) { Push(position, Vector2.zero); }
		public static void EndGroup() { Pop(); }

		/// <summary>
		/// The scrollbar styles are ignored and no scrollbars are recorded; Unity draws scrollbars
		/// when the view rect is larger than the position.
		/// </summary>
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar)
		{
			scrollPosition = new Vector2(Mathf.Clamp(scrollPosition.x, 0, Mathf.Max(0, viewRect.width - position.width)), Mathf.Clamp(scrollPosition.y, 0, Mathf.Max(0, viewRect.height - position.height)));
			Push(position, new Vector2(viewRect.x + scrollPosition.x, viewRect.y + scrollPosition.y));
			return scrollPosition;
		}

		public static void EndScrollView() { Pop(); }

		public static void SetNextControlName(string name) { s_NextName = name; }
		public static void FocusControl(string name) { s_Focus = name; }
	}
}
