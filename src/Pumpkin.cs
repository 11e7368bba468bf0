/*
 * The thrown pumpkin. It leaves in the direction its pose faces, falls with gravity, shakes the camera
 * on landing, then rolls (slowing to a part of its speed), turns at walls through the game mode and
 * explodes a moment after landing, or earlier once the enemies it ran over used up its health. It hurts
 * enemies it touches and those near the explosion; another player it touches is stunned by the game mode.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(CharacterController))]
public class Pumpkin : MonoBehaviour {
	public float gravity = 30f;

	private PlayerController owner;
	private float direction = 1f;
	private float speed;
	private float health;
	private float verticalVelocity;
	private bool landed;
	private float explodeAt;
	private List<EnemyModel> hitEnemies = new List<EnemyModel>();

	public void SetOwner(PlayerController aOwner) {
		owner = aOwner;
	}

	void OnEnable() {
		direction = Mathf.Sign(transform.right.x * transform.lossyScale.x);
		speed = WeaponTable.SPEED_PUMPKIN;
		health = WeaponTable.PUMPKIN_HEALTH;
		verticalVelocity = 0f;
		landed = false;
		hitEnemies.Clear();
	}

	public void ChangeDirectionLocal(float newDirection) {
		direction = Mathf.Sign(newDirection);
	}

	void Update() {
		float dt = Time.deltaTime;
		if(landed) {
			if(Time.time >= explodeAt) {
				Explode();
				return;
			}
			speed = Mathf.MoveTowards(speed, WeaponTable.SPEED_PUMPKIN * WeaponTable.PUMPKIN_ACCEL_TO_PERCENT,
				WeaponTable.SPEED_PUMPKIN * WeaponTable.PUMPKIN_ACCELERATION * dt);
		}
		verticalVelocity -= gravity * dt;
		CollisionFlags flags = GetComponent<CharacterController>().Move(new Vector3(direction * speed, verticalVelocity, 0f) * dt);
		if((flags & CollisionFlags.Below) != 0) {
			verticalVelocity = 0f;
			if(!landed) {
				landed = true;
				explodeAt = Time.time + WeaponTable.PUMPKIN_EXPLODE_DELAY
					+ Random.Range(-WeaponTable.PUMPKIN_EXPLODE_DIFF, WeaponTable.PUMPKIN_EXPLODE_DIFF);
				GamePlayController.Handler.OnShakeCameraVertical(owner,
					new Vector2(WeaponTable.PUMPKIN_LAND_CAMERA_SHAKE, WeaponTable.BIG_WEAPON_CAMERA_SHAKE_TIME));
			}
		}
		if((flags & CollisionFlags.Sides) != 0) {
			GamePlayController.Handler.OnPumpkinHitCollider(this, -direction);
		}
	}

	void OnTriggerEnter(Collider col) {
		if(!gameObject.activeInHierarchy) {
			return;
		}
		if(col.gameObject.layer == 9) {
			EnemyModel enemy = col.GetComponent<EnemyModel>();
			if(enemy && !enemy.IsDead && !hitEnemies.Contains(enemy)) {
				hitEnemies.Add(enemy);
				health -= enemy.InitialHealth;
				enemy.ApplyDamage(new WeaponTable.AttackInfo(WeaponTable.DAMAGE_PUMPKIN, owner, direction, PlayerType.CharacterType.PumpKing));
				if(health <= 0f) {
					Explode();
				}
			}
		} else if(col.gameObject.layer == (int)PhysicsLayer.Player) {
			PlayerController pc = col.GetComponent<PlayerController>();
			if(pc && owner && pc != owner) {
				GamePlayController.Handler.OnPumkinHitPlayer(pc, this);
				Explode();
			}
		}
	}

	private void Explode() {
		Vector3 center = transform.position;
		Instantiator.Instance.SpawnParticleEffect(center, Instantiator.ParticleSpawnType.PumpkinExplosion);
		foreach(EnemyModel enemy in new List<EnemyModel>(Instantiator.Instance.activeEnemies)) {
			if(enemy && !enemy.IsDead && (enemy.XForm.position - center).magnitude <= WeaponTable.PUMPKIN_EXPLOSION_RADIUS) {
				enemy.ApplyDamage(new WeaponTable.AttackInfo(WeaponTable.DAMAGE_PUMPKIN, owner,
					Mathf.Sign(enemy.XForm.position.x - center.x), PlayerType.CharacterType.PumpKing));
			}
		}
		gameObject.SetActive(false);
	}
}
