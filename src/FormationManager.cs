/*
 * Formation pools by difficulty (Instantiator builds it from its serialized formationsTree). A
 * difficulty without formations uses the closest lower one that has some, else the closest higher one.
 */
using System.Collections.Generic;

public class FormationManager {
	private Dictionary<int, EnemyFormationPool> pools = new Dictionary<int, EnemyFormationPool>();

	public void AddPool(EnemyFormationPool pool, int difficulty) {
		// A second pool for the same difficulty replaces the first.
		pools[difficulty] = pool;
	}

	/// <summary>
	/// Among non-empty pools, prefers the highest difficulty at or below the requested one, else
	/// the lowest above it: with pools at 1, 3 and 5, difficulty 4 gets 3 and difficulty 0 gets 1.
	/// Returns null when no pool has formations.
	/// </summary>
	private EnemyFormationPool PoolFor(int difficulty) {
		EnemyFormationPool best = null;
		int bestDifficulty = 0;
		foreach(KeyValuePair<int, EnemyFormationPool> pair in pools) {
			if(pair.Value.Count == 0) {
				continue;
			}
			bool better;
			if(best == null) {
				better = true;
			} else if(pair.Key <= difficulty) {
				// A key at or below the target beats a best above it, or a lower best.
				better = bestDifficulty > difficulty || pair.Key > bestDifficulty;
			} else {
				// A key above the target wins only over a best that is also above but higher.
				better = bestDifficulty > difficulty && pair.Key < bestDifficulty;
			}
			if(better) {
				best = pair.Value;
				bestDifficulty = pair.Key;
			}
		}
		if(best == null) {
			DebugMuffin.LogError("no enemy formations configured");
		}
		return best;
	}

	public EnemyFormation GetNextFormation(int difficulty) {
		return PoolFor(difficulty).GetNextFormation();
	}

	public float GetAverageEnemiesPerDifficultyFormations(int difficulty) {
		EnemyFormationPool pool = PoolFor(difficulty);
		// Without any formations the averages fall back to 0.
		return pool != null ? pool.AverageEnemies() : 0f;
	}

	public float GetAverageTimeoutsPerDifficultyFormations(int difficulty) {
		EnemyFormationPool pool = PoolFor(difficulty);
		return pool != null ? pool.AverageTimeouts() : 0f;
	}
}
