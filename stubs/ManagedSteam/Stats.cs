// Stand-in for ManagedSteam's Stats interface: achievements, stats and leaderboard scores kept in memory and printed (Engine.Out) when set.
using System.Collections.Generic;
using ManagedSteam.SteamTypes;
using UnityEngine;
using CB = ManagedSteam.CallbackStructures;

namespace ManagedSteam
{
	public sealed class Stats
	{
		readonly Steam steam;
		readonly HashSet<string> achievements = new HashSet<string>();
		readonly Dictionary<string, int> stats = new Dictionary<string, int>();
		readonly List<string> boards = new List<string>();
		readonly Dictionary<string, int> best = new Dictionary<string, int>();

		internal Stats(Steam steam) { this.steam = steam; }

		public event ResultEvent<CB.LeaderboardFindResult> LeaderboardFindResult;

		public bool SetAchievement(string name)
		{
			if (achievements.Add(name))
			{
				Engine.Out.WriteLine("[Steam] achievement " + name + " set");
			}
			return true;
		}

		public bool SetStat(string name, int value)
		{
			int old;
			if (!stats.TryGetValue(name, out old) || old != value)
			{
				stats[name] = value;
				Engine.Out.WriteLine("[Steam] stat " + name + " = " + value);
			}
			return true;
		}

		public bool StoreStats() { return true; }

		public void FindLeaderboard(string name)
		{
			if (!boards.Contains(name))
			{
				boards.Add(name);
			}
			// Any name is found, and a new one is added; handles are list positions plus one.
			// Steam's FindLeaderboard reports an unknown name as not found.
			CB.LeaderboardFindResult result = new CB.LeaderboardFindResult { Leaderboard = new SteamLeaderboard { handle = (ulong)boards.IndexOf(name) + 1 } };
			steam.Post(() => { if (LeaderboardFindResult != null) LeaderboardFindResult(result, false); });
		}

		public void UploadLeaderboardScore(SteamLeaderboard leaderboard, LeaderboardUploadScoreMethod method, int score, int[] details)
		{
			string name = boards[(int)leaderboard.handle - 1];
			int old;
			best[name] = best.TryGetValue(name, out old) ? Mathf.Max(old, score) : score;
			Engine.Out.WriteLine("[Steam] leaderboard " + name + " score " + score + " (best " + best[name] + ")");
		}
	}
}
