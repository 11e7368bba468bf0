/*
 * The lava rock of the lava-boss level (enemy type 3): it rolls like a walker; touching a player
 * hurts and explodes it into its fragments. Rolled into the pit it falls on the boss's head
 * (see the game mode's OnEnemyFallThroughHole).
 */
using UnityEngine;

public class EnemyLavaBall : EnemyModel {
	public FragmentsBouncer fragmentsBouncer;

	protected override void Awake() {
		maxHealth = EnemyTable.MAXHEALTH_LAVA_BALL;
		walkSpeed = EnemyTable.SPEED_BIG_ENEMY;
		rageSpeed = EnemyTable.RAGE_SPEED_BIG_ENEMY;
		gravity = EnemyTable.GRAVITY_BIG_ENEMY;
		damageAnimationTimeout = EnemyTable.DAMAGE_ANIMATION_TIMEOUT_BIG_ENEMY;
		directionChangeTimeout = EnemyTable.DIRECTION_CHANGE_TIMEOUT_BIG_ENEMY;
		impactType = Instantiator.ParticleSpawnType.EnemyImpactLarge;
		base.Awake();
	}

	public override int EnemyType() {
		return 3;
	}

	protected override void OnTriggerEnter(Collider col) {
		if(isDead || frozen || col.gameObject.layer != (int)PhysicsLayer.Player || !col.GetComponent<PlayerController>()) {
			return;
		}
		GamePlayController.Handler.OnLavaBallExplode(this);
		base.OnTriggerEnter(col);
		if(gameObject.activeInHierarchy) {
			GamePlayController.Handler.OnEnemyDeactivated(this);
		}
	}
}
