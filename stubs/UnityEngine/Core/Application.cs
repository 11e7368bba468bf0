// Stand-in for UnityEngine's Application (a desktop player): scenes, URLs, quit, platform facts.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WindowsEditor = 7, IPhonePlayer = 8, PS3 = 9, XBOX360 = 10, Android = 11, NaCl = 12, LinuxPlayer = 13,
		FlashPlayer = 15, MetroPlayerX86 = 18, MetroPlayerX64 = 19, MetroPlayerARM = 20, WP8Player = 21,
		BB10Player = 22, TizenPlayer = 23, PSP2 = 24, PS4 = 25, PSMPlayer = 26, XboxOne = 27
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown, Hungarian = Hugarian
	}

	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public static class Application
	{
		internal static int level;
		internal static string levelName;
		public static int targetFrameRate;
		public static bool runInBackground;
		public static NetworkReachability internetReachability;
		public static SystemLanguage systemLanguage;

		internal static void Reset()
		{
			level = -1;
			levelName = "";
			targetFrameRate = -1;
			runInBackground = false;
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			systemLanguage = SystemLanguage.English;
		}
		static Application() { Reset(); }

		/// <summary>
		/// These are fixed values whatever the host OS, so code that branches on platform or editor
		/// always takes the Windows-player path.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static string persistentDataPath { get { return Path.Combine(AppContext.BaseDirectory, "persistent"); } }

		public static int loadedLevel { get { return level; } }
		public static string loadedLevelName { get { return levelName; } }
		public static bool isLoadingLevel { get { return Engine.LoadPending; } }

		public static void LoadLevel(string name) { if (name != null) Engine.QueueLoad(name, false); }
		public static void LoadLevel(int index) { LoadLevel(SceneName(index)); }
		public static void LoadLevelAdditive(string name) { if (name != null) Engine.QueueLoad(name, true); }
		public static void LoadLevelAdditive(int index) { LoadLevelAdditive(SceneName(index)); }

		static string SceneName(int index)
		{
			if (Engine.BuildScenes == null || index < 0 || index >= Engine.BuildScenes.Count)
			{
				Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			return Engine.BuildScenes[index];
		}

		/// <summary>
		/// The URL is only printed to the engine output, and nothing is opened, unlike Unity.
		/// </summary>
		public static void OpenURL(string url) { Engine.Out.WriteLine("[OpenURL] " + url); }
		public static void Quit() { Engine.Quit(); }
	}
}
