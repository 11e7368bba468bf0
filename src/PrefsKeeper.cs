using System.Collections.Generic;

// The progress values a level reads all the time, read from prefs once per GamePlay scene. Writers store
// through SetValueCS/SetValueCSPM and then set the cached value (or SetLevelUnlock/SetCharacterUnlock).
public class PrefsKeeper
{
	int muffinCount;
	int playerLevel;
	int levelUpPoints;
	int xp;
	int playerMode;
	int levelHighScore;
	bool levelHighScoreRead;

	// "LevelUnlocked<scene>" and "CharacterUnlocked<name>" flags of this session
	Dictionary<string, bool> unlocks = new Dictionary<string, bool>();

	public PrefsKeeper()
	{
		playerMode = PrefsWriter.GetValueCS<int>("PlayerMode", 0);
		muffinCount = PrefsWriter.GetValueCSPM<int>("TOTAL_COUNT", 0);
		playerLevel = PrefsWriter.GetValueCSPM<int>("PLAYER_LEVEL", 1);
		xp = PrefsWriter.GetValueCSPM<int>("XP", 0);
		levelUpPoints = PrefsWriter.GetValueCS<int>("L.U.P.", 0);
	}

	public int MuffinCount
	{
		get { return muffinCount; }
		set { muffinCount = value; }
	}

	public int PlayerLevel
	{
		get { return playerLevel; }
		set { playerLevel = value; }
	}

	public int LevelUpPoints
	{
		get { return levelUpPoints; }
		set { levelUpPoints = value; }
	}

	public int XP
	{
		get { return xp; }
		set { xp = value; }
	}

	// The prestige mode being played.
	public int PlayerMode
	{
		get { return playerMode; }
	}

	// High score of the level being played.
	public int LevelHighScore
	{
		get
		{
			if (!levelHighScoreRead)
			{
				levelHighScore = PrefsWriter.GetValueCSPM<int>("LevelHighScore_"
					+ GConst.levelInfo[(GConst.Level)GamePlayController.Instance.LEVEL_ACTUALLY_LOADED].sceneName, 0);
				levelHighScoreRead = true;
			}
			return levelHighScore;
		}
		set
		{
			levelHighScore = value;
			levelHighScoreRead = true;
		}
	}

	// Read through, not cached: the tutorial ends by writing "noob at device" during the level.
	public bool FirstTimePlay
	{
		get { return PrefsWriter.GetValueCS<bool>("noob at device", true); }
	}

	public T GetValueCS<T>(string key, T defaultValue)
	{
		return PrefsWriter.GetValueCS(key, defaultValue);
	}

	public void SetValueCS<T>(string key, T value)
	{
		PrefsWriter.SetValueCS(key, value);
	}

	public T GetValueCSPM<T>(string key, T defaultValue)
	{
		return PrefsWriter.GetValueCSPM(key, defaultValue);
	}

	public void SetValueCSPM<T>(string key, T value)
	{
		PrefsWriter.SetValueCSPM(key, value);
	}

	public bool GetLevelUnlock(string key)
	{
		bool unlocked;
		if (!unlocks.TryGetValue(key, out unlocked))
		{
			unlocked = PrefsWriter.GetValueCSPM<bool>(key, false);
			unlocks[key] = unlocked;
		}
		return unlocked;
	}

	public void SetLevelUnlock(string key, bool unlocked)
	{
		unlocks[key] = unlocked;
	}

	public void SetCharacterUnlock(string key, bool unlocked)
	{
		unlocks[key] = unlocked;
	}

	public void WriteAch2Prefs()
	{
		AchievementManager.SaveCachedToPrefs();
	}
}
