/*
 * One step of an enemy formation: which enemy (0 small, 1 large, 2 flying, 3 lava rock), from which
 * side (-1 left, 1 right, 0 either) and how long to wait before the next step (-1 ends the formation).
 */
public class EnemyFormationElement {
	public int enemyType;
	public int spawnPointIndex;
	public float spawnTimeout;

	public EnemyFormationElement(int enemyType, int spawnPointIndex, float spawnTimeout) {
		this.enemyType = enemyType;
		this.spawnPointIndex = spawnPointIndex;
		this.spawnTimeout = spawnTimeout;
	}
}
