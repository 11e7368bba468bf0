// Stand-in for UnityEngine's Screen, QualitySettings, Cursor and SystemInfo (a 1280x720 desktop player).
using System;

namespace UnityEngine
{
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }
	public enum CursorMode { Auto = 0, ForceSoftware = 1 }
	public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width { get; private set; }
		public static int height { get; private set; }
		public static bool fullScreen, showCursor, lockCursor;
		public static int sleepTimeout;
		public static ScreenOrientation orientation;
		public static bool autorotateToPortrait, autorotateToPortraitUpsideDown, autorotateToLandscapeLeft, autorotateToLandscapeRight;
		/// <summary>
		/// Fixed here; Unity reports the real screen density.
		/// </summary>
		public static float dpi { get { return 96f; } }

		internal static void Reset()
		{
			width = 1280;
			height = 720;
			fullScreen = false;
			showCursor = true;
			lockCursor = false;
			sleepTimeout = SleepTimeout.SystemSetting;
			orientation = ScreenOrientation.LandscapeLeft;
			autorotateToPortrait = autorotateToPortraitUpsideDown = autorotateToLandscapeLeft = autorotateToLandscapeRight = true;
		}
		static Screen() { Reset(); }

		/// <summary>
		/// Ignores the refresh rate and only stores the values, while Unity uses the rate when it
		/// changes the display mode.
		/// </summary>
		public static void SetResolution(int w, int h, bool full, int preferredRefreshRate = 0) { width = w; height = h; fullScreen = full; }
	}

	public static class QualitySettings
	{
		internal static int level = 3;
		public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { level = Mathf.Clamp(index, 0, 5); }
	}

	public static class Cursor
	{
		/// <summary>
		/// Does nothing here; Unity replaces the cursor image.
		/// </summary>
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
	}

	public static class SystemInfo
	{
		public static string deviceName { get { return Environment.MachineName; } }
		public static string deviceModel { get { return "PC"; } }
		public static string deviceUniqueIdentifier { get { return "0000000000000000"; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		/// <summary>
		/// This value and graphicsMemorySize are fixed numbers here, whereas Unity reports the
		/// machine's memory.
		/// </summary>
		public static int systemMemorySize { get { return 4096; } }
		public static int graphicsMemorySize { get { return 1024; } }
	}
}
