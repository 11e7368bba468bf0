// Stand-in for UnityEngine's Input: one state table fed by the host (HostInput); Down/Up edges once per frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	// The host's side of the input table (what the player pressed, moved and touched).
	public static class HostInput
	{
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		internal static readonly HashSet<string> buttons = new HashSet<string>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static Touch[] touches = new Touch[0];
		internal static Vector3 mouse;
		public static string[] JoystickNames = new string[0];

		public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }
		public static void SetButton(string name, bool down) { if (down) buttons.Add(name); else buttons.Remove(name); }
		public static void SetAxis(string name, float value) { axes[name] = value; }
		public static void SetMouse(Vector3 position) { mouse = position; }
		public static void SetMouseButton(int button, bool down) { SetKey(KeyCode.Mouse0 + button, down); }
		public static void SetTouches(params Touch[] current) { touches = current ?? new Touch[0]; }

		internal static void Reset()
		{
			keys.Clear(); buttons.Clear(); axes.Clear();
			touches = new Touch[0];
			mouse = Vector3.zero;
			JoystickNames = new string[0];
		}
	}

	public static class Input
	{
		static HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();
		static HashSet<string> buttons = new HashSet<string>(), lastButtons = new HashSet<string>();
		static Touch[] frameTouches = new Touch[0];
		public static bool multiTouchEnabled = true;

		internal static void BeginFrame()
		{
			HashSet<KeyCode> k = lastKeys; lastKeys = keys; keys = k; keys.Clear(); keys.UnionWith(HostInput.keys);
			HashSet<string> b = lastButtons; lastButtons = buttons; buttons = b; buttons.Clear(); buttons.UnionWith(HostInput.buttons);
			frameTouches = (Touch[])HostInput.touches.Clone();
		}

		internal static void Reset()
		{
			HostInput.Reset();
			keys.Clear(); lastKeys.Clear(); buttons.Clear(); lastButtons.Clear();
			frameTouches = new Touch[0];
			multiTouchEnabled = true;
		}

		// JoystickButtonN stands for button N of any joystick.
		static bool Has(HashSet<KeyCode> set, KeyCode k)
		{
			if (set.Contains(k)) return true;
			int n = k - KeyCode.JoystickButton0;
			if (n < 0 || n >= 20) return false;
			for (int j = 1; j <= 4; j++) if (set.Contains(KeyCode.JoystickButton0 + 20 * j + n)) return true;
			return false;
		}

		public static bool GetKey(KeyCode key) { return Has(keys, key); }
		public static bool GetKeyDown(KeyCode key) { return Has(keys, key) && !Has(lastKeys, key); }
		public static bool GetKeyUp(KeyCode key) { return !Has(keys, key) && Has(lastKeys, key); }
		/// <summary>
		/// An unknown name becomes KeyCode.None and reads as released here, while Unity throws an
		/// ArgumentException.
		/// </summary>
		public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }

		// Unity's key names ("a", "1", "[", "up", "left shift", "joystick 1 button 0") or KeyCode names.
		static KeyCode KeyFromName(string name)
		{
			string s = name.Trim().ToLowerInvariant();
			if (s.Length == 1) return Enum.IsDefined(typeof(KeyCode), (int)s[0]) ? (KeyCode)s[0] : KeyCode.None;
			switch (s)
			{
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "enter": return KeyCode.KeypadEnter;
			}
			KeyCode k;
			return Enum.TryParse(s.Replace(" ", "").Replace("ctrl", "control"), true, out k) ? k : KeyCode.None;
		}

		/// <summary>
		/// A button name the host never set reads as released here, while Unity throws an
		/// ArgumentException for a button not defined in the Input Manager.
		/// </summary>
		public static bool GetButton(string name) { return buttons.Contains(name); }
		public static bool GetButtonDown(string name) { return buttons.Contains(name) && !lastButtons.Contains(name); }
		public static bool GetButtonUp(string name) { return !buttons.Contains(name) && lastButtons.Contains(name); }

		/// <summary>
		/// Returns the host's value unsmoothed, and 0 for an unknown name; Unity smooths keyboard
		/// axes in GetAxis and throws for an axis that is not set up.
		/// </summary>
		public static float GetAxis(string name) { float v; return HostInput.axes.TryGetValue(name, out v) ? v : 0f; }
		public static float GetAxisRaw(string name) { return GetAxis(name); }

		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
		public static Vector3 mousePosition { get { return HostInput.mouse; } }

		public static bool anyKey { get { return keys.Count > 0 || buttons.Count > 0; } }
		public static bool anyKeyDown
		{
			get
			{
				foreach (KeyCode k in keys) if (!lastKeys.Contains(k)) return true;
				foreach (string b in buttons) if (!lastButtons.Contains(b)) return true;
				return false;
			}
		}
		/// <summary>
		/// Always empty here; Unity returns the characters typed during the frame.
		/// </summary>
		public static string inputString { get { return ""; } }

		public static int touchCount { get { return frameTouches.Length; } }
		public static Touch[] touches { get { return (Touch[])frameTouches.Clone(); } }
		public static Touch GetTouch(int index) { return frameTouches[index]; }
		public static Vector3 acceleration { get { return Vector3.zero; } }

		public static string[] GetJoystickNames() { return (string[])(HostInput.JoystickNames ?? new string[0]).Clone(); }
	}
}
