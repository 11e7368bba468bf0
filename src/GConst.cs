using System.Collections.Generic;
using UnityEngine;

// Game constants and the build configuration. The build flags are static fields so that a build
// (or the host, --gconst Name=Value) can set them before the first scene; the defaults are the
// desktop Steam build of the full game.
public class GConst
{
	#region build flags
	public static bool SteamBuild = true;
	public static bool DemoBuild = false;
	public static bool OuyaBuild = false;
	public static bool GameStickBuild = false;
	public static bool AmazonStreamingBox = false;
	public static bool SamsungBuild = false;
	public static bool KoreanOnlyBuild = false;
	public static bool UseTheAppsInKoreanBuild = false;
	public static bool ChinaMobile = false;
	public static bool UseChineseLmMob = false;
	public static bool UseAmazonIAP = false;
	public static bool Use3rdPartyAppStores = false;
	public static bool UseNearMe = false;
	public static bool UseOBB = false;
	public static bool UseFacebookIntegration = false;
	public static bool UseCoopMultiplayer = true;
	public static bool HideYoutubeFacebookTwitter = false;

	// The demo limits stay until the full game (or all levels / all characters) has been bought.
	public static bool DemoModeLevels
	{
		get { return DemoBuild && PrefsWriter.GetValue<bool>("DEMO_MODE_LVLS", true); }
	}

	public static bool DemoModeCharacters
	{
		get { return DemoBuild && PrefsWriter.GetValue<bool>("DEMO_MODE_CHARACTERS", true); }
	}
	#endregion

	#region numbers
	public const float CAMERA_STEAM_SIZE = 10f;
	public const int TIP_START_INDEX = 0;
	public const int PANDA_SLAM_FRAMECOUNT = 30;
	public const int LIGHTING_HALF_FRAME_COUNT = 10;
	public const float PORTAL_DEACTIVATION_TIMEOUT = 3f;
	public const int DEMO_MAX_UNLOCKED_CHARACTER_ORDER_INDEX = 8;

	// Indexed by DifficultyManager.GetCurrentDifficulty.
	public static readonly int[] MAX_ENEMIES_ON_SCREEN_PER_DIFFICULTY = { 3, 4, 5, 6, 7, 8 };

	// XP multiplier of the prestige modes Prince .. Emperor (PrestigeModeLevel 1 .. 4).
	public static readonly float[] PRESTIGE_MODE_MULTIPLIER = { 1.25f, 1.5f, 1.75f, 2f };

	public static readonly Vector3 GUI_MIN_COL_SIZE = new Vector3(1f, 1f, 1f);
	public static readonly Vector3 GUI_DEFAULT_COL_SIZE_SMALL = new Vector3(1.5f, 1.5f, 1f);
	public static readonly Vector3 GUI_DEFAULT_COL_SIZE_LARGE = new Vector3(1.25f, 1.25f, 1f);
	#endregion

	#region enums
	// Level numbers are the values of "LevelToLoad"; 0 and 1 are the two menu scenes.
	public enum Level
	{
		SplashScreen = 0,
		MainMenu = 1,
		Level_Meadow = 2,
		Level_Forest = 3,
		Level_Graveyard = 4,
		Level_Windmill = 5,
		Level_Outback = 6,
		Level_Castle = 7,
		Level_GhostTown = 8,
		Level_Christmas = 9,
		Level_DemonGates = 10,
		Level_Beanstalk = 11,

		// other names of the same levels
		Level_Bridge = Level_Meadow,
		FOREST = Level_Meadow,		// the tutorial level; the forest it unlocks is FOREST + 1
		HALLOWEEN = Level_Graveyard,
		CHRISTMAS = Level_Christmas,
		DEMON_GATES = Level_DemonGates,
		BEANSTALK = Level_Beanstalk
	}

	public const int Level_Count = 12;

	public enum PlayerMode
	{
		RegularKnight,
		Prince,
		King,
		KingOfDarkness,
		Emperor
	}

	public enum PRESTIGE_MODE_TYPES
	{
		BOY,
		PRINCE,
		KING,
		DARK_LORD,
		EMPEROR
	}

	// Tutorial messages; the number is also the "TutMsgShown<n>" key.
	public enum TUT_MSG
	{
		WELCOME_MUFFINS_GONE,
		CREATURES_CANT_KILL_ME,
		FALLING_INTO_LAVA,
		ANGRY_WALK_MUFFINS,
		LET_CHARACTER_LVL_UP,
		POINT_TO_CHARACTER_LVL_UP,
		KNOW_YOUR_CHARACTERS,
		POINT_TO_CHARACTER_LVL_UP_LOWKEY,
		UNLOCK_CHARACTER
	}
	#endregion

	#region levels
	public class LevelInfo
	{
		public string sceneName;
		public string levelNameKey;
		public int levelUnlockCost;				// level-up points to unlock it at once
		public int levelUnlockAtMuffin;			// muffins in one run on the level before; 0: not this way
		public int levelUnlockAtPlayerLevel;	// player level that unlocks it; 0: not this way
		public float difficultyXPMultiplier;
		public int monsterCountOnLevel;			// monsters (MonsterType) this level brings in

		public LevelInfo(string aSceneName, string aLevelNameKey, int aUnlockCost, int aUnlockAtMuffin,
			int aUnlockAtPlayerLevel, float aXPMultiplier, int aMonsterCount)
		{
			sceneName = aSceneName;
			levelNameKey = aLevelNameKey;
			levelUnlockCost = aUnlockCost;
			levelUnlockAtMuffin = aUnlockAtMuffin;
			levelUnlockAtPlayerLevel = aUnlockAtPlayerLevel;
			difficultyXPMultiplier = aXPMultiplier;
			monsterCountOnLevel = aMonsterCount;
		}
	}

	// The Beanstalk is unlocked by unlocking every other level of the prestige mode.
	public static readonly Dictionary<Level, LevelInfo> levelInfo = new Dictionary<Level, LevelInfo>
	{
		{ Level.SplashScreen, new LevelInfo("SplashScreen", string.Empty, 0, 0, 0, 1f, 0) },
		{ Level.MainMenu, new LevelInfo("MainMenu", string.Empty, 0, 0, 0, 1f, 0) },
		{ Level.Level_Meadow, new LevelInfo("Level_Meadow", "LEVEL_NAME_MEADOW", 0, 0, 1, 1f, 3) },
		{ Level.Level_Forest, new LevelInfo("Level_Forest", "LEVEL_NAME_FOREST", 5, 10, 3, 1.1f, 3) },
		{ Level.Level_Graveyard, new LevelInfo("Level_Graveyard", "LEVEL_NAME_GRAVEYARD", 10, 15, 6, 1.2f, 3) },
		{ Level.Level_Windmill, new LevelInfo("Level_Windmill", "LEVEL_NAME_WINDMILL", 15, 20, 9, 1.3f, 3) },
		{ Level.Level_Outback, new LevelInfo("Level_Outback", "LEVEL_NAME_OUTBACK", 20, 25, 12, 1.4f, 3) },
		{ Level.Level_Castle, new LevelInfo("Level_Castle", "LEVEL_NAME_CASTLE", 25, 30, 15, 1.5f, 3) },
		{ Level.Level_GhostTown, new LevelInfo("Level_GhostTown", "LEVEL_NAME_GHOST_TOWN", 30, 35, 18, 1.6f, 3) },
		{ Level.Level_Christmas, new LevelInfo("Level_Christmas", "LEVEL_NAME_CHRISTMAS", 35, 40, 21, 1.7f, 3) },
		{ Level.Level_DemonGates, new LevelInfo("Level_DemonGates", "LEVEL_NAME_DEMON_GATES", 40, 45, 25, 2f, 4) },
		{ Level.Level_Beanstalk, new LevelInfo("Level_Beanstalk", "LEVEL_NAME_BEANSTALK", 50, 0, 0, 1.5f, 3) }
	};

	public static string LevelByNumber(int levelNumber)
	{
		return levelInfo[(Level)levelNumber].sceneName;
	}

	// The highest level unlocked in the chosen slot and prestige mode; the first level is always open.
	public static int GetLastUnlockedLevelIndex()
	{
		for (int i = levelInfo.Count - 1; i > (int)Level.Level_Meadow; i--)
		{
			if (PrefsWriter.GetValueCSPM<bool>("LevelUnlocked" + levelInfo[(Level)i].sceneName, false))
			{
				return i;
			}
		}
		return (int)Level.Level_Meadow;
	}
	#endregion

	#region characters
	// Order in which the character cards unlock by lifetime muffins; the first four are there from the start.
	public static readonly PlayerType.CharacterType[] UNLOCK_ORDER =
	{
		PlayerType.CharacterType.Knight,
		PlayerType.CharacterType.Gnome,
		PlayerType.CharacterType.Mage,
		PlayerType.CharacterType.Archer,
		PlayerType.CharacterType.PerkSlots,
		PlayerType.CharacterType.Cyclops,
		PlayerType.CharacterType.NinjaKitty,
		PlayerType.CharacterType.Health,
		PlayerType.CharacterType.Dragon,
		PlayerType.CharacterType.Monkey,
		PlayerType.CharacterType.Unicorn,
		PlayerType.CharacterType.Zombie,
		PlayerType.CharacterType.Grizzly,
		PlayerType.CharacterType.Bird,
		PlayerType.CharacterType.Frog,
		PlayerType.CharacterType.RainbowMan,
		PlayerType.CharacterType.PumpKing,
		PlayerType.CharacterType.Panda,
		PlayerType.CharacterType.Yeti,
		PlayerType.CharacterType.Bull
	};

	// CHARACTER_NAMES[i] is the name of character type i, as in the "CharacterUnlocked<name>" keys.
	public static readonly string[] CHARACTER_NAMES = CharacterNames();

	static string[] CharacterNames()
	{
		string[] names = new string[(int)PlayerType.CharacterType.Unknown + 1];
		for (int i = 0; i < names.Length; i++)
		{
			names[i] = ((PlayerType.CharacterType)i).ToString();
		}
		return names;
	}

	public static void SetRequiredText(TextMesh requiredText, TextMesh muffinCountText, int muffinsLeft)
	{
		requiredText.SetText(Language.Instance.GetText("REQUIRED") + " : ", true);
		muffinCountText.SetText(muffinsLeft.ToString(), true);
	}

	public static void SetRequiredTextLarge(TextMesh nextUnlockText, TextMesh requiredText, int muffinsLeft)
	{
		nextUnlockText.SetText(Language.Instance.GetText("NEXT_UNLOCK") + " : ", true);
		requiredText.SetText(Language.LevelNumberLanguageOrder(muffinsLeft.ToString(), " ", Language.Instance.GetText("MUFFINS")), true);
	}
	#endregion

	#region language and stores
	public static SystemLanguage DefaultLanguage()
	{
		return (SystemLanguage)EPP.GetInt(Language.LANGUAGE_PREF, (int)Application.systemLanguage);
	}

	// Puts the texts of the owner's hierarchy that are language keys under the language updates.
	public static void AddLanguageListeners(MonoBehaviour owner)
	{
		foreach (TextMesh textMesh in owner.gameObject.GetComponentsInChildren<TextMesh>(true))
		{
			string key = textMesh.CleanName();
			if (Language.Instance.textTable.ContainsKey(key) && !Language.Instance.allTextMeshesInThaHouse.Contains(textMesh))
			{
				Language.Instance.allTextMeshesInThaHouse.Add(textMesh);
				textMesh.SetText(key, true);
			}
		}
	}

	// Store product that lifts the demo limits.
	public static string GetRemoveAdsParamString()
	{
		return "removeads";
	}

	// The Korean store sells the full version from its own button and has no restore.
	public static void HandleRestorePurchasesAndFullVersionButtonKorean(MainMenuView menu)
	{
		if (menu.buttonPurchaseFullVersionKorean)
		{
			menu.buttonPurchaseFullVersionKorean.gameObject.SetActive(KoreanOnlyBuild && DemoBuild);
		}
		if (KoreanOnlyBuild && menu.buttonRestorePurchases)
		{
			menu.buttonRestorePurchases.gameObject.SetActive(false);
		}
	}

	// Korean builds offer only the full version: the unlock-all button goes, the full-version button moves to x.
	public static void PrepForKorean(Transform fullVersionButton, GameObject unlockAllButton, float x)
	{
		if (KoreanOnlyBuild)
		{
			unlockAllButton.SetActive(false);
			Vector3 position = fullVersionButton.localPosition;
			position.x = x;
			fullVersionButton.localPosition = position;
		}
	}
	#endregion
}
