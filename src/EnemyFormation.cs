/*
 * An ordered list of formation elements. GetNextGroup hands them out in order; the last one always
 * comes with spawnTimeout -1 (the end mark the spawner waits for) and the formation rewinds for reuse.
 */
using System.Collections.Generic;

public class EnemyFormation {
	private List<EnemyFormationElement> items = new List<EnemyFormationElement>();
	private int nextIndex;

	public List<EnemyFormationElement> Items {
		get { return items; }
	}

	public void AddGroup(EnemyFormationElement element) {
		items.Add(element);
	}

	public EnemyFormationElement GetNextGroup() {
		EnemyFormationElement element = items[nextIndex];
		nextIndex++;
		if(nextIndex >= items.Count) {
			nextIndex = 0;
			if(element.spawnTimeout != -1) {
				element = new EnemyFormationElement(element.enemyType, element.spawnPointIndex, -1);
			}
		} else if(element.spawnTimeout == -1) {
			nextIndex = 0;
		}
		return element;
	}

	public int EnemyCount {
		get { return items.Count; }
	}

	public float TotalTimeout {
		get {
			float total = 0f;
			foreach(EnemyFormationElement element in items) {
				if(element.spawnTimeout > 0f) {
					total += element.spawnTimeout;
				}
			}
			return total;
		}
	}
}
