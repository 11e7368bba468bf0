/*
 * The flying enemy (enemy type 2). It does not walk: once enabled it asks the game mode to start its
 * flight (OnFlyEnabled -> UpdateCR), which flies in its direction, turns at walls, bobs on a sine and
 * drifts toward the height of the closest player.
 */
using UnityEngine;
using System.Collections;

public class EnemyFlying : EnemyModel {
	/// <summary>
	/// Player whose height the flyer drifts toward; Fly replaces it with the closest player
	/// whenever it is null or its object is inactive in the hierarchy.
	/// </summary>
	public PlayerController target;

	/// <summary>
	/// Seconds flown since the last enable, used as the phase of the sine bob; OnEnable zeroes it
	/// so each reuse from the pool starts at the same phase.
	/// </summary>
	private float flyTime;

	protected override void Awake() {
		maxHealth = EnemyTable.MAXHEALTH_FLYING_ENEMY;
		walkSpeed = EnemyTable.SPEED_FLYING_ENEMY;
		rageSpeed = EnemyTable.RAGE_SPEED_FLYING_ENEMY;
		gravity = EnemyTable.GRAVITY_FLYING_ENEMY;
		damageAnimationTimeout = EnemyTable.DAMAGE_ANIMATION_TIMEOUT_FLYING_ENEMY;
		directionChangeTimeout = EnemyTable.DIRECTION_CHANGE_TIMEOUT_FLYING_ENEMY;
		impactType = Instantiator.ParticleSpawnType.EnemyImpactSmall;
		base.Awake();
	}

	public override int EnemyType() {
		return 2;
	}

	protected override void OnEnable() {
		base.OnEnable();
		flyTime = 0f;
		GamePlayController.Handler.OnFlyEnabled(this);
	}

	/// <summary>
	/// Left empty so the base Update applies no walking or gravity; all flight comes from UpdateCR.
	/// </summary>
	protected override void Move(float dt) {
	}

	/// <summary>
	/// Compares squared distances and skips null or inactive players; returns null when none
	/// qualifies.
	/// </summary>
	public static PlayerController ClosestPlayerTo(Vector3 position) {
		PlayerController closest = null;
		float closestDistance = float.MaxValue;
		foreach(PlayerController pc in GamePlayController.Handler.EnemyTargets) {
			if(pc && pc.gameObject.activeInHierarchy) {
				float distance = (pc.XForm.position - position).sqrMagnitude;
				if(distance < closestDistance) {
					closestDistance = distance;
					closest = pc;
				}
			}
		}
		return closest;
	}

	public IEnumerator UpdateCR() {
		yield return null;
		while(true) {
			// While dead or frozen the loop idles rather than ending, so flight resumes once
			// frozen clears.
			if(!isDead && !frozen) {
				Fly(Time.deltaTime);
			}
			yield return null;
		}
	}

	private void Fly(float dt) {
		if(!target || !target.gameObject.activeInHierarchy) {
			target = ClosestPlayerTo(XForm.position);
		}
		flyTime += dt;
		float speed = CurrentSpeed;
		float vx = pushback;
		if(Time.time >= hitPauseUntil) {
			vx += movementDirection * speed;
		}
		pushback = Mathf.Lerp(pushback, 0f, 10f * dt);
		// Cosine speed is the derivative of amplitude times sin(pulsation times flyTime), so the
		// height bobs by that amplitude, scaled down with any slowdown.
		float vy = EnemyTable.FLYING_SIN_MOVE_AMPLITUDE * EnemyTable.FLYING_SIN_MOVE_PULSATION
			* Mathf.Cos(flyTime * EnemyTable.FLYING_SIN_MOVE_PULSATION) * SpeedFactor;
		if(target) {
			// The gap is clamped to ±1, so a target 3 units above pulls no harder than one 1 unit
			// above.
			vy += Mathf.Clamp(target.XForm.position.y - XForm.position.y, -1f, 1f) * EnemyTable.FLYING_FOLLOW_ELEMENT_MAX * speed;
		}
		// Kept at zero so no gravity builds up between frames.
		velocity.y = 0f;
		MoveController(new Vector3(vx, vy, 0f) * dt);
	}
}
