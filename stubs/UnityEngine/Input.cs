// Plain stand-in for the Unity engine API: Input (mouse, touches, keys), fed frame by frame by Host.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode
	{
		None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9
	}

	public struct Touch
	{
		public int fingerId { get; internal set; }
		public TouchPhase phase { get; internal set; }
		public Vector2 position { get; internal set; }
		public Vector2 deltaPosition { get; internal set; }
		public float deltaTime { get; internal set; }
	}

	// Screen coordinates: 480x800, y grows upward.
	public class Input
	{
		internal static Vector3 s_mouse;
		internal static bool s_button, s_buttonDown, s_buttonUp;
		internal static Touch[] s_touches = new Touch[0];
		internal static HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();

		internal static void Clear()
		{
			s_button = s_buttonDown = s_buttonUp = false;
			s_touches = new Touch[0];
			s_keysDown.Clear();
		}

		public static Vector3 mousePosition { get { return s_mouse; } }
		/// <summary>
		/// Only button 0 is ever reported here, so any other button index gives false, unlike
		/// Unity, which also reports the right and middle mouse buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && s_button; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_buttonDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_buttonUp; }
		/// <summary>
		/// In this stub only the name "Fire1" can be true, whereas Unity reads any button set up in
		/// its Input Manager.
		/// </summary>
		public static bool GetButton(string buttonName) { return buttonName == "Fire1" && s_button; }
		public static bool GetButtonDown(string buttonName) { return buttonName == "Fire1" && s_buttonDown; }
		public static bool GetButtonUp(string buttonName) { return buttonName == "Fire1" && s_buttonUp; }
		public static bool GetKeyDown(KeyCode key) { return s_keysDown.Contains(key); }
		public static int touchCount { get { return s_touches.Length; } }
		public static Touch[] touches { get { return (Touch[])s_touches.Clone(); } }
	}
}
