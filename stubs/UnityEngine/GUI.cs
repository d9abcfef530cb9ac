// Plain stand-in for the Unity engine API: immediate-mode GUI (GUI, GUIUtility, GUISkin, GUIStyle, GUIContent).
// Nothing is drawn: every call of the frame is recorded in Host.Drawn, and GUI.Button reports a released tap.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum ImagePosition { ImageLeft, ImageAbove, ImageOnly, TextOnly }

	public class GUI
	{
		static GUISkin s_skin;
		public static GUISkin skin { get { return s_skin ?? (s_skin = Host.DefaultSkin); } set { s_skin = value ?? Host.DefaultSkin; } }
		public static Color color = Color.white;
		public static Color backgroundColor = Color.white;
		public static int depth;
		public static bool enabled = true;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		// Click state of the current OnGUI pass (set by Host): on a release frame the first pass collects the buttons
		// under the tap (s_winner < 0), the second pass lets only the winner return true.
		internal static bool s_click;
		internal static Vector2 s_press, s_release;
		internal static int s_buttonIndex, s_winner = -1;
		internal static List<KeyValuePair<int, int>> s_hits = new List<KeyValuePair<int, int>>();   // button index, depth
		internal static string s_typed;

		internal static void ResetState(GUISkin defaultSkin)
		{
			s_skin = defaultSkin; color = Color.white; backgroundColor = Color.white; depth = 0; enabled = true; matrix = Matrix4x4.identity;
		}

		static void Record(string kind, Rect rect, string text)
		{
			Host.GuiCall call = new Host.GuiCall();
			call.Kind = kind; call.Rect = rect; call.Text = text; call.Depth = depth; call.Owner = Host.GuiOwner;
			Host.Drawn.Add(call);
		}
		static string TextOf(GUIContent c) { return c == null ? "" : !string.IsNullOrEmpty(c.text) ? c.text : c.image != null ? c.image.name : ""; }
		static string TextOf(Texture t) { return t == null ? "" : t.name; }

		static bool DoButton(Rect r, string text)
		{
			Record("Button", r, text);
			int index = s_buttonIndex++;
			// The tap is tested in raw GUI coordinates and GUI.matrix is never applied, unlike
			// Unity, where a scaled matrix changes where a button is hit.
			if (!s_click || !enabled || !r.Contains(s_press) || !r.Contains(s_release)) return false;
			if (s_winner < 0) { s_hits.Add(new KeyValuePair<int, int>(index, depth)); return false; }
			return index == s_winner;
		}
		public static bool Button(Rect position, string text) { return DoButton(position, text); }
		/// <summary>
		/// Styles are ignored here; only the rect decides a hit.
		/// </summary>
		public static bool Button(Rect position, string text, GUIStyle style) { return DoButton(position, text); }
		public static bool Button(Rect position, GUIContent content) { return DoButton(position, TextOf(content)); }
		public static bool Button(Rect position, GUIContent content, GUIStyle style) { return DoButton(position, TextOf(content)); }
		public static bool Button(Rect position, Texture image) { return DoButton(position, TextOf(image)); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return DoButton(position, TextOf(image)); }

		public static void Label(Rect position, string text) { Record("Label", position, text); }
		public static void Label(Rect position, string text, GUIStyle style) { Record("Label", position, text); }
		public static void Label(Rect position, GUIContent content) { Record("Label", position, TextOf(content)); }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { Record("Label", position, TextOf(content)); }
		public static void Label(Rect position, Texture image) { Record("Label", position, TextOf(image)); }
		public static void Label(Rect position, Texture image, GUIStyle style) { Record("Label", position, TextOf(image)); }

		public static void Box(Rect position, string text) { Record("Label", position, text); }
		public static void Box(Rect position, string text, GUIStyle style) { Record("Label", position, text); }

		public static void DrawTexture(Rect position, Texture image) { Record("Texture", position, TextOf(image)); }

		// Returns the text the host typed (once), else the text passed in.
		public static string TextField(Rect position, string text)
		{
			if (s_typed != null) { text = s_typed; s_typed = null; }
			Record("TextField", position, text);
			return text;
		}
	}

	public class GUIUtility
	{
		// GUI.matrix is not applied here, so rotating it does nothing visible.
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { }
	}

	public sealed class GUISkin : Object
	{
		Dictionary<string, GUIStyle> m_styles = new Dictionary<string, GUIStyle>();
		GUIStyle m_textField = new GUIStyle();
		GUISettings m_settings = new GUISettings();
		public GUIStyle textField { get { return m_textField; } }
		public GUISettings settings { get { return m_settings; } }
		// Makes the named style on first lookup; later lookups return the same object.
		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle style;
			if (!m_styles.TryGetValue(styleName, out style)) { style = new GUIStyle(); style.name = styleName; m_styles[styleName] = style; }
			return style;
		}
		/// <summary>
		/// An unknown name makes a new style here, whereas Unity's FindStyle returns null.
		/// </summary>
		public GUIStyle FindStyle(string styleName) { return GetStyle(styleName); }
	}

	public sealed class GUISettings
	{
		public Color cursorColor = Color.white;
		public Color selectionColor = Color.white;
	}

	public sealed class GUIStyle
	{
		public string name = "";
		public int fontSize;
		public TextAnchor alignment;
		public ImagePosition imagePosition;
		public RectOffset padding = new RectOffset();
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
	}

	public class GUIStyleState
	{
		public Color textColor = Color.black;
		public Texture2D background;
	}

	public class RectOffset
	{
		public int left, right, top, bottom;
	}

	public class GUIContent
	{
		public string text = "";
		public Texture image;
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
	}
}
