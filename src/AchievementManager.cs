/*
 * Keeps one integer count per achievement ID in a static cache, which the first call that needs it
 * fills from PrefsWriter, and updates those counts from game events. Kill counts are added on,
 * while muffin totals, level high scores, character level and the top-level percentage only ever
 * raise a count. Any count that actually changes joins a changed set; SendCachedAchivements posts
 * just those with their share of the target and then empties the set, while SaveCachedToPrefs
 * writes every cached count back. The loading-screen statistics skip the cache and add straight
 * into PrefsWriter's CSPM values.
 */
using System.Collections.Generic;
using UnityEngine;

// Counts achievement progress, keeps the counts in a cache that is saved to prefs (key: the achievement ID)
// and posts changed progress through Achievements. Also counts the character and monster statistics
// that the loading screen shows.
public class AchievementManager
{
	// Count at which an achievement is complete.
	static readonly Dictionary<string, int> targets = new Dictionary<string, int>
	{
		{ Achievements.ID_KILL_NR_KNIGHT, 100 }, { Achievements.ID_KILL_NR_GNOME, 100 },
		{ Achievements.ID_KILL_NR_MAGE, 100 }, { Achievements.ID_KILL_NR_ARCHER, 100 },
		{ Achievements.ID_KILL_NR_CYCLOPS, 100 }, { Achievements.ID_KILL_NR_NINJAKITTY, 100 },
		{ Achievements.ID_KILL_NR_DRAGON, 100 }, { Achievements.ID_KILL_NR_MONKEY, 100 },
		{ Achievements.ID_KILL_NR_UNICORN, 100 }, { Achievements.ID_KILL_NR_ZOMBIE, 100 },
		{ Achievements.ID_KILL_NR_GRIZZLY, 100 }, { Achievements.ID_KILL_NR_BIRD, 100 },
		{ Achievements.ID_KILL_NR_FROG, 100 }, { Achievements.ID_KILL_NR_RAINBOWMAN, 100 },
		{ Achievements.ID_KILL_NR_BULL, 100 }, { Achievements.ID_KILL_NR_PUMPKING, 100 },
		{ Achievements.ID_KILL_NR_PANDA, 100 }, { Achievements.ID_FREEZE_NR_YETI, 100 },
		{ Achievements.ID_KILL_NR_MONSTERS_TOTAL_L1, 500 },
		{ Achievements.ID_KILL_NR_MONSTERS_TOTAL_L2, 2500 },
		{ Achievements.ID_KILL_NR_MONSTERS_TOTAL_L3, 10000 },
		{ Achievements.ID_COLLECT_NR_MUFFINS_TOTAL_L1, 500 },
		{ Achievements.ID_COLLECT_NR_MUFFINS_TOTAL_L2, 2500 },
		{ Achievements.ID_COLLECT_NR_MUFFINS_TOTAL_L3, 10000 },
		{ Achievements.ID_COLLECT_NR_MUFFIN_FOREST, 50 }, { Achievements.ID_COLLECT_NR_MUFFIN_GRAVEYARD, 50 },
		{ Achievements.ID_COLLECT_NR_MUFFIN_WINDMILL, 50 }, { Achievements.ID_COLLECT_NR_MUFFIN_CASTLE, 50 },
		{ Achievements.ID_COLLECT_NR_MUFFIN_GHOSTTOWN, 50 }, { Achievements.ID_COLLECT_NR_MUFFIN_CHRISTMAS, 50 },
		{ Achievements.ID_REACH_NIGHTSKY_HEIGHT_BEANSTALK, 100 },
		{ Achievements.ID_REACH_CHARACTERLEVEL_NR, 50 },
		{ Achievements.ID_UPGRADE_ALL_CHARACTERS, 100 }	// percent of the characters at their top level
	};

	/// <summary>
	/// KillAchievement builds this on first use; a character type that is absent from it has no
	/// per-character achievement.
	/// </summary>
	static Dictionary<PlayerType.CharacterType, string> killAchievements;

	/// <summary>
	/// After Load this holds one entry per key of targets, so a lookup by any target ID finds an
	/// entry; the indexer throws for an ID outside targets.
	/// </summary>
	static Dictionary<string, int> cached = new Dictionary<string, int>();
	/// <summary>
	/// Holds the IDs changed since the last send or repost; as a set, many changes to one ID still
	/// post it only once.
	/// </summary>
	static HashSet<string> changed = new HashSet<string>();
	/// <summary>
	/// This is set only after every target has been read, so later calls to Load return at once and
	/// prefs are read once per session.
	/// </summary>
	static bool loaded;

	static void Load()
	{
		if (loaded)
		{
			return;
		}
		// Each saved count defaults to 0 when prefs hold nothing for that ID.
		foreach (string id in targets.Keys)
		{
			cached[id] = PrefsWriter.GetValue<int>(id, 0);
		}
		loaded = true;
	}

	static void SetCount(string id, int count)
	{
		Load();
		// Only a real change marks the ID for posting, so setting the same count twice posts
		// nothing new.
		if (cached[id] != count)
		{
			cached[id] = count;
			changed.Add(id);
		}
	}

	static void AddCount(string id, int amount)
	{
		Load();
		// Load has to run before cached[id] is read; the second call inside SetCount then returns
		// at once.
		SetCount(id, cached[id] + amount);
	}

	static void RaiseCount(string id, int count)
	{
		Load();
		// A lower value is ignored, so a best-so-far input never lowers a count; with 40 cached, a
		// count of 30 keeps 40.
		if (count > cached[id])
		{
			SetCount(id, count);
		}
	}

	static float Percent(string id)
	{
		// The division uses float math, so 1 of 500 gives 0.2 rather than 0. A count above the
		// target is clamped: 150 of 100 gives 150, which is posted as 100.
		return Mathf.Clamp(cached[id] * 100f / targets[id], 0f, 100f);
	}

	static string KillAchievement(PlayerType.CharacterType type)
	{
		if (killAchievements == null)
		{
			killAchievements = new Dictionary<PlayerType.CharacterType, string>();
			killAchievements[PlayerType.CharacterType.Knight] = Achievements.ID_KILL_NR_KNIGHT;
			killAchievements[PlayerType.CharacterType.Gnome] = Achievements.ID_KILL_NR_GNOME;
			killAchievements[PlayerType.CharacterType.Mage] = Achievements.ID_KILL_NR_MAGE;
			killAchievements[PlayerType.CharacterType.Archer] = Achievements.ID_KILL_NR_ARCHER;
			killAchievements[PlayerType.CharacterType.Cyclops] = Achievements.ID_KILL_NR_CYCLOPS;
			killAchievements[PlayerType.CharacterType.NinjaKitty] = Achievements.ID_KILL_NR_NINJAKITTY;
			killAchievements[PlayerType.CharacterType.Dragon] = Achievements.ID_KILL_NR_DRAGON;
			killAchievements[PlayerType.CharacterType.Monkey] = Achievements.ID_KILL_NR_MONKEY;
			killAchievements[PlayerType.CharacterType.Unicorn] = Achievements.ID_KILL_NR_UNICORN;
			killAchievements[PlayerType.CharacterType.Zombie] = Achievements.ID_KILL_NR_ZOMBIE;
			killAchievements[PlayerType.CharacterType.Grizzly] = Achievements.ID_KILL_NR_GRIZZLY;
			killAchievements[PlayerType.CharacterType.Bird] = Achievements.ID_KILL_NR_BIRD;
			killAchievements[PlayerType.CharacterType.Frog] = Achievements.ID_KILL_NR_FROG;
			killAchievements[PlayerType.CharacterType.RainbowMan] = Achievements.ID_KILL_NR_RAINBOWMAN;
			killAchievements[PlayerType.CharacterType.Bull] = Achievements.ID_KILL_NR_BULL;
			killAchievements[PlayerType.CharacterType.PumpKing] = Achievements.ID_KILL_NR_PUMPKING;
			killAchievements[PlayerType.CharacterType.Panda] = Achievements.ID_KILL_NR_PANDA;
			// Yeti is mapped to the freeze achievement, not to a kill one.
			killAchievements[PlayerType.CharacterType.Yeti] = Achievements.ID_FREEZE_NR_YETI;
		}
		string id;
		// For an unmapped type, TryGetValue leaves id null, and AchCharacterKillCheck then skips
		// the per-character count.
		killAchievements.TryGetValue(type, out id);
		return id;
	}

	// Loads the saved progress (once a session) and hooks up the leaderboard posting.
	public static void InitAchManager()
	{
		Load();
		Achievements.SocialNetworkInitialize();
	}

	public static void SaveCachedToPrefs()
	{
		Load();
		foreach (KeyValuePair<string, int> progress in cached)
		{
			PrefsWriter.SetValue<int>(progress.Key, progress.Value);
		}
	}

	public static void SendCachedAchivements()
	{
		Load();
		// Each changed ID posts its clamped percent with its raw count, and the set is cleared
		// only after the loop because it cannot change while being iterated.
		foreach (string id in changed)
		{
			Achievements.PostAchievement(id, Percent(id), cached[id]);
		}
		changed.Clear();
	}

	public static void ForceRepostAllAchievemnts()
	{
		Load();
		foreach (KeyValuePair<string, int> progress in cached)
		{
			// Zero counts are not posted, and the changed set is emptied because every nonzero
			// count has just been sent.
			if (progress.Value > 0)
			{
				Achievements.PostAchievement(progress.Key, Percent(progress.Key), progress.Value);
			}
		}
		changed.Clear();
	}

	// Kills of this character since its last check (STATS_KILL_COUNT).
	public static void AchCharacterKillCheck(PlayerType character)
	{
		// The full value of STATS_KILL_COUNT is added on each call; a zero or negative value adds
		// nothing.
		int kills = character.STATS_KILL_COUNT;
		if (kills <= 0)
		{
			return;
		}
		string id = KillAchievement(character.PlayerCharacterType);
		if (id != null)
		{
			AddCount(id, kills);
		}
		// Kills by any character, mapped or not, go into all three total tiers, which hold the
		// same count against targets of 500, 2500 and 10000.
		AddCount(Achievements.ID_KILL_NR_MONSTERS_TOTAL_L1, kills);
		AddCount(Achievements.ID_KILL_NR_MONSTERS_TOTAL_L2, kills);
		AddCount(Achievements.ID_KILL_NR_MONSTERS_TOTAL_L3, kills);
	}

	public static void AchTotalMuffinsCollected(int totalMuffins)
	{
		// The caller passes a running total, so each tier only rises to it; a total of 700 gives
		// 100% (clamped from 140), 28% and 7%.
		RaiseCount(Achievements.ID_COLLECT_NR_MUFFINS_TOTAL_L1, totalMuffins);
		RaiseCount(Achievements.ID_COLLECT_NR_MUFFINS_TOTAL_L2, totalMuffins);
		RaiseCount(Achievements.ID_COLLECT_NR_MUFFINS_TOTAL_L3, totalMuffins);
	}

	// A new high score of a level counts for that level's achievement.
	public static void AchLevelHighscoreCheck(int level, int highscore)
	{
		string id = null;
		// A level without a case, such as Meadow, leaves id null and counts toward nothing.
		switch ((GConst.Level)level)
		{
		case GConst.Level.Level_Forest:
			id = Achievements.ID_COLLECT_NR_MUFFIN_FOREST;
			break;
		case GConst.Level.Level_Graveyard:
			id = Achievements.ID_COLLECT_NR_MUFFIN_GRAVEYARD;
			break;
		case GConst.Level.Level_Windmill:
			id = Achievements.ID_COLLECT_NR_MUFFIN_WINDMILL;
			break;
		case GConst.Level.Level_Castle:
			id = Achievements.ID_COLLECT_NR_MUFFIN_CASTLE;
			break;
		case GConst.Level.Level_GhostTown:
			id = Achievements.ID_COLLECT_NR_MUFFIN_GHOSTTOWN;
			break;
		case GConst.Level.Level_Christmas:
			id = Achievements.ID_COLLECT_NR_MUFFIN_CHRISTMAS;
			break;
		case GConst.Level.Level_Beanstalk:
			id = Achievements.ID_REACH_NIGHTSKY_HEIGHT_BEANSTALK;
			break;
		}
		if (id != null)
		{
			RaiseCount(id, highscore);
		}
	}

	public static void AchPlayerLvlNrCheck(int playerLevel)
	{
		RaiseCount(Achievements.ID_REACH_CHARACTERLEVEL_NR, playerLevel);
	}

	// Percentage of the characters (the cards before Health) that are at their top level.
	public static void AchCheckFullHouse(ObjectPool<CharacterCard> cards)
	{
		int characters = 0;
		int atTopLevel = 0;
		foreach (CharacterCard card in cards.Items)
		{
			// This test relies on the enum order: values below Health count as characters and the
			// rest are skipped.
			if (card.playerType < PlayerType.CharacterType.Health)
			{
				characters++;
				if (card.CurrentLevel >= card.MaxLevel)
				{
					atTopLevel++;
				}
			}
		}
		if (characters > 0)
		{
			// The integer division rounds down, so 7 of 8 at top level gives 87 against the target
			// of 100. With no characters there is no update, which avoids dividing by zero.
			RaiseCount(Achievements.ID_UPGRADE_ALL_CHARACTERS, atTopLevel * 100 / characters);
		}
	}

	#region loading screen statistics
	static void AddStat(string key, int amount)
	{
		// The CSPM store is read and written directly, so these stats never pass through cached or
		// changed.
		PrefsWriter.SetValueCSPM<int>(key, PrefsWriter.GetValueCSPM<int>(key, 0) + amount);
	}

	public static void PlayerUsedLoadingTipsUpdate(PlayerType character)
	{
		// Concatenation adds the enum's name to the key, which gives keys such as UserUsed_Knight.
		AddStat("UserUsed_" + character.PlayerCharacterType, 1);
	}

	public static void PlayerKillLoadingTipsUpdate(PlayerType character)
	{
		AddStat("KillerOnTheRoad_" + character.PlayerCharacterType, character.STATS_KILL_COUNT);
	}

	public static void PlayerDeadLoadingTipsUpdate(PlayerType character)
	{
		AddStat("deadManWalking_" + character.PlayerCharacterType, 1);
	}

	// At the player's death: the monster nearest to him killed him ("KilledBy_"), angry or not
	// ("DyingWithAnger_"), and before the first muffin of the run ("OwnedIt_").
	public static void EnemyLoadingTipsUpdate()
	{
		GamePlayController gc = GamePlayController.Instance;
		// A missing controller, player or enemy list makes the method return with no stats instead
		// of throwing.
		if (gc == null || gc.playerController == null || Instantiator.Instance == null
			|| Instantiator.Instance.activeEnemies == null)
		{
			return;
		}
		Vector3 playerPosition = gc.playerController.XForm.position;
		EnemyModel killer = null;
		float nearest = float.MaxValue;
		foreach (EnemyModel enemy in Instantiator.Instance.activeEnemies)
		{
			// Squared distance is enough for comparing enemies and saves a square root.
			float distance = (enemy.XForm.position - playerPosition).sqrMagnitude;
			if (distance < nearest)
			{
				nearest = distance;
				killer = enemy;
			}
		}
		// An empty enemy list leaves killer null, so nothing is recorded.
		if (killer == null)
		{
			return;
		}
		string monster = MonsterOnLevel(gc.LEVEL_ACTUALLY_LOADED, killer.EnemyType()).ToString();
		AddStat("KilledBy_" + monster, 1);
		if (killer.IsInRageMode)
		{
			AddStat("DyingWithAnger_" + monster, 1);
		}
		if (DifficultyManager.LastRunMuffinsCollected == 0)
		{
			AddStat("OwnedIt_" + monster, 1);
		}
	}

	// The monsters of a level follow those of the levels before it, one per enemy type.
	static MonsterType MonsterOnLevel(int level, int enemyType)
	{
		int first = 0;
		// Summing the monster counts of the levels from Meadow up to, but not including, this one
		// gives the first MonsterType index for this level. For example, counts of 3 and 4 before
		// it give 7.
		for (int i = (int)GConst.Level.Level_Meadow; i < level; i++)
		{
			first += GConst.levelInfo[(GConst.Level)i].monsterCountOnLevel;
		}
		int count = GConst.levelInfo[(GConst.Level)level].monsterCountOnLevel;
		// An enemy type outside the level's range is clamped to its first or last monster. With
		// first 7 and a count of 4, enemy type 5 becomes 3, which gives MonsterType 10.
		return (MonsterType)(first + Mathf.Clamp(enemyType, 0, count - 1));
	}
	#endregion
}
