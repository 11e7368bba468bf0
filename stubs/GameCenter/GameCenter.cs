// Stand-in for the GameCenter plug-in: keeps the achievements and best scores reported to it and prints them when a board is shown.
using System.Collections.Generic;
using UnityEngine;

public class GameCenterScore
{
	public string category;
	public long value;
}

public static class GameCenterBinding
{
	static readonly SortedDictionary<string, float> achievements = new SortedDictionary<string, float>();
	static readonly SortedDictionary<string, GameCenterScore> scores = new SortedDictionary<string, GameCenterScore>();

	public static void reportAchievement(string achievementId, float percentComplete)
	{
		float old;
		achievements[achievementId] = achievements.TryGetValue(achievementId, out old) ? Mathf.Max(old, percentComplete) : percentComplete;
	}

	public static void reportScore(long score, string leaderboardId)
	{
		GameCenterScore s;
		if (!scores.TryGetValue(leaderboardId, out s))
		{
			s = scores[leaderboardId] = new GameCenterScore { category = leaderboardId, value = score };
		}
		s.value = System.Math.Max(s.value, score);
	}

	public static void showAchievements()
	{
		Engine.Out.WriteLine("[GameCenter] achievements:" + (achievements.Count == 0 ? " none" : ""));
		foreach (KeyValuePair<string, float> a in achievements)
		{
			Engine.Out.WriteLine("[GameCenter]   " + a.Key + " " + a.Value + "%");
		}
	}

	public static void showLeaderboards()
	{
		Engine.Out.WriteLine("[GameCenter] leaderboards:" + (scores.Count == 0 ? " none" : ""));
		foreach (GameCenterScore s in scores.Values)
		{
			Engine.Out.WriteLine("[GameCenter]   " + s.category + " " + s.value);
		}
	}
}
