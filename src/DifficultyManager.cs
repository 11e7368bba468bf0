using UnityEngine;

// How hard a run is: the difficulty grows with the muffins gathered in the run and starts higher in the
// prestige modes; it picks the formation pool and the enemy cap (GConst.MAX_ENEMIES_ON_SCREEN_PER_DIFFICULTY).
public class DifficultyManager
{
	// Muffins in the run from which each difficulty starts.
	static readonly int[] DIFFICULTY_AT_MUFFINS = { 0, 5, 10, 20, 30, 45 };

	// Seconds between formations at difficulty 0 when a formation fills the screen; shorter when harder.
	const float TIME_BETWEEN_FORMATIONS = 6f;
	const float TIME_BETWEEN_FORMATIONS_STEP = 0.5f;
	const float MIN_TIME_BETWEEN_FORMATIONS = 0.5f;

	// A player whose last run ended with fewer muffins gets this much extra time, shrinking to 0 at the same count.
	const int HANDICAP_MUFFINS = 10;
	const float HANDICAP_TIME = 2f;

	// Slowed enemies start at half speed and reach full speed after 10 muffins.
	const float MIN_ENEMY_SPEED = 0.5f;
	const float ENEMY_SPEED_PER_MUFFIN = 0.05f;

	// Level high score for 1 .. 5 stars; on the Beanstalk the score is the height reached.
	static readonly int[] STARS_AT_HIGHSCORE = { 1, 10, 20, 35, 50 };
	static readonly int[] STARS_AT_HEIGHT = { 10, 50, 100, 200, 300 };

	// XP of a player level: XP_PER_LEVEL_BASE + XP_PER_LEVEL_STEP * level.
	const int XP_PER_LEVEL_BASE = 100;
	const int XP_PER_LEVEL_STEP = 50;

	public const float FORMATION_INITIAL_TIMEOUT = 0.5f;

	public static int LastRunMuffinsCollected = 0;

	public static int GetCurrentDifficulty(int muffinsGathered)
	{
		int difficulty = 0;
		for (int i = 0; i < DIFFICULTY_AT_MUFFINS.Length; i++)
		{
			if (muffinsGathered >= DIFFICULTY_AT_MUFFINS[i])
			{
				difficulty = i;
			}
		}
		if (PrefsWriter.PlayMode == PlayMode.SinglePlayer || PrefsWriter.PlayMode == PlayMode.NotSet)
		{
			difficulty += PrefsWriter.GetValueCS<int>("PlayerMode", 0);
		}
		return Mathf.Min(difficulty, DIFFICULTY_AT_MUFFINS.Length - 1);
	}

	public static float TimeBetweenFormations(float maxEnemiesOnScreen, int difficulty, float averageEnemiesPerFormation, float averageTimeoutsPerFormation)
	{
		float fillRatio = maxEnemiesOnScreen > 0 ? averageEnemiesPerFormation / maxEnemiesOnScreen : 1f;
		float time = (TIME_BETWEEN_FORMATIONS - TIME_BETWEEN_FORMATIONS_STEP * difficulty) * fillRatio - averageTimeoutsPerFormation;
		return Mathf.Max(MIN_TIME_BETWEEN_FORMATIONS, time);
	}

	public static float HandicapTimeBetweenFormations(int muffinsGathered)
	{
		if (LastRunMuffinsCollected >= HANDICAP_MUFFINS || muffinsGathered >= HANDICAP_MUFFINS)
		{
			return 0f;
		}
		return HANDICAP_TIME * (HANDICAP_MUFFINS - muffinsGathered) / HANDICAP_MUFFINS;
	}

	public static float EnemySpeedMultiplier(int muffinsGathered)
	{
		return Mathf.Clamp(MIN_ENEMY_SPEED + ENEMY_SPEED_PER_MUFFIN * muffinsGathered, MIN_ENEMY_SPEED, 1f);
	}

	// Muffins to gather in one run on the level before (checked after each muffin, so 0 never unlocks).
	public static int MuffinsRequiredToUnlockLevel(int level)
	{
		return GConst.levelInfo[(GConst.Level)level].levelUnlockAtMuffin;
	}

	// int.MaxValue for a level that no player level unlocks.
	public static int PlayerLevelRequiredToUnlockLevel(int level)
	{
		int playerLevel = GConst.levelInfo[(GConst.Level)level].levelUnlockAtPlayerLevel;
		return playerLevel > 0 ? playerLevel : int.MaxValue;
	}

	// XP needed to go from this player level to the next.
	public static int PlayerLevelUpAt(int playerLevel)
	{
		return XP_PER_LEVEL_BASE + XP_PER_LEVEL_STEP * playerLevel;
	}

	public static int StarsToShowBasedOnLevelHighscore(int level, int highscore)
	{
		int[] starsAt = level == (int)GConst.Level.BEANSTALK ? STARS_AT_HEIGHT : STARS_AT_HIGHSCORE;
		int stars = 0;
		while (stars < starsAt.Length && highscore >= starsAt[stars])
		{
			stars++;
		}
		return stars;
	}
}
