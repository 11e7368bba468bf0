/*
 * The large walking enemy (enemy type 1): EnemyTable's big-enemy values.
 */
using UnityEngine;

public class EnemyLarge : EnemyModel {

	protected override void Awake() {
		maxHealth = EnemyTable.MAXHEALTH_BIG_ENEMY;
		walkSpeed = EnemyTable.SPEED_BIG_ENEMY;
		rageSpeed = EnemyTable.RAGE_SPEED_BIG_ENEMY;
		gravity = EnemyTable.GRAVITY_BIG_ENEMY;
		damageAnimationTimeout = EnemyTable.DAMAGE_ANIMATION_TIMEOUT_BIG_ENEMY;
		directionChangeTimeout = EnemyTable.DIRECTION_CHANGE_TIMEOUT_BIG_ENEMY;
		impactType = Instantiator.ParticleSpawnType.EnemyImpactLarge;
		// base.Awake must come last: its XP default reads maxHealth, which is still zero before
		// the assignments above.
		base.Awake();
	}

	public override int EnemyType() {
		return 1;
	}
}
