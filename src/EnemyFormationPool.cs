/*
 * The formations of one difficulty and the pause configured between them. GetNextFormation picks one
 * at random, avoiding the one just used when there is a choice.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyFormationPool {
	private List<EnemyFormation> formations = new List<EnemyFormation>();
	private float timeoutBetweenFormations;
	private int lastIndex = -1;

	public void AddFormation(EnemyFormation formation) {
		formations.Add(formation);
	}

	public void SetTimeoutBetweenFormations(float timeout) {
		timeoutBetweenFormations = timeout;
	}

	public int Count {
		get { return formations.Count; }
	}

	public EnemyFormation GetNextFormation() {
		int index = Random.Range(0, formations.Count);
		if(formations.Count > 1 && index == lastIndex) {
			index = (index + 1) % formations.Count;
		}
		lastIndex = index;
		return formations[index];
	}

	public float AverageEnemies() {
		float sum = 0f;
		foreach(EnemyFormation formation in formations) {
			sum += formation.EnemyCount;
		}
		return formations.Count > 0 ? sum / formations.Count : 0f;
	}

	public float AverageTimeouts() {
		float sum = 0f;
		foreach(EnemyFormation formation in formations) {
			sum += formation.TotalTimeout;
		}
		return (formations.Count > 0 ? sum / formations.Count : 0f) + timeoutBetweenFormations;
	}
}
