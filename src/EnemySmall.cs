/*
 * The small walking enemy (enemy type 0): EnemyTable's small-enemy values.
 */
using UnityEngine;

public class EnemySmall : EnemyModel {

	protected override void Awake() {
		maxHealth = EnemyTable.MAXHEALTH_SMALL_ENEMY;
		walkSpeed = EnemyTable.SPEED_SMALL_ENEMY;
		rageSpeed = EnemyTable.RAGE_SPEED_SMALL_ENEMY;
		gravity = EnemyTable.GRAVITY_SMALL_ENEMY;
		damageAnimationTimeout = EnemyTable.DAMAGE_ANIMATION_TIMEOUT_SMALL_ENEMY;
		directionChangeTimeout = EnemyTable.DIRECTION_CHANGE_TIMEOUT_SMALL_ENEMY;
		impactType = Instantiator.ParticleSpawnType.EnemyImpactSmall;
		base.Awake();
	}

	public override int EnemyType() {
		return 0;
	}
}
