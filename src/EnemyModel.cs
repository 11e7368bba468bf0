/*
 * Base of the pooled enemies: health and damage, death with XP through the game mode, walking with
 * gravity through the CharacterController and turning at walls, speed factors (spawn multiplier,
 * global and perk slowdown, freeze), rage, pushback, falling into the fire pit and touching players
 * (its trigger box reports them; its controller passes through them).
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(CharacterController))]
public class EnemyModel : IndexedPoolItem {
	/// <summary>
	/// A negative value asks Awake to derive the XP from health: maxHealth 23 gives 23 / 5 = 4.6,
	/// rounded to 5.
	/// </summary>
	public int xpPoints = -1;
	public AudioClip soundHit;
	public AudioClip soundDie;

	protected float maxHealth;
	protected float walkSpeed;
	protected float rageSpeed;
	protected float gravity;
	protected float damageAnimationTimeout;
	protected float directionChangeTimeout;
	protected Instantiator.ParticleSpawnType impactType = Instantiator.ParticleSpawnType.EnemyImpactSmall;

	private const float PUSHBACK_DAMPING = 10f;
	/// <summary>
	/// DieCR throws the body off in an arc for DEATH_TIME seconds, starting DEATH_PUSH sideways and
	/// DEATH_JUMP upward, before deactivating it.
	/// </summary>
	private const float DEATH_TIME = 1f;
	private const float DEATH_JUMP = 10f;
	private const float DEATH_PUSH = 5f;

	/// <summary>
	/// Fetched lazily by the properties below and cached.
	/// </summary>
	private Transform xForm;
	private Animation anim;
	private CharacterController controller;
	private NetworkView nView;

	protected float health;
	protected bool isDead;
	protected bool frozen;
	protected bool isInRageMode;
	protected int movementDirection = 1;
	protected float initialAnimationSpeed = 1f;
	/// <summary>
	/// Speed share set by SetEnemySpeedTo; SlowDownAndDieCR runs it down to zero.
	/// </summary>
	protected float speedPercent = 1f;
	protected Vector3 velocity;
	protected float pushback;
	/// <summary>
	/// Set well in the past so OnHitSide's turn cooldown (under 10 s) does not block a first turn
	/// before any direction is set.
	/// </summary>
	protected float lastDirectionChange = -10f;
	/// <summary>
	/// Until this time the enemy does not walk; only pushback moves it.
	/// </summary>
	protected float hitPauseUntil;
	private bool slowingDown;

	public Transform XForm {
		get {
			if(xForm == null) {
				xForm = transform;
			}
			return xForm;
		}
	}

	public Animation Anim {
		get {
			if(anim == null) {
				anim = GetComponentInChildren<Animation>();
			}
			return anim;
		}
	}

	public CharacterController CharacterController {
		get {
			if(controller == null) {
				controller = GetComponent<CharacterController>();
			}
			return controller;
		}
	}

	public NetworkView NView {
		get {
			if(nView == null) {
				nView = GetComponent<NetworkView>();
			}
			return nView;
		}
	}

	public Vector2 Position {
		get { return new Vector2(XForm.position.x, XForm.position.y); }
		set { XForm.position = new Vector3(value.x, value.y, XForm.position.z); }
	}

	public bool IsDead {
		get { return isDead; }
	}

	public bool Frozen {
		get { return frozen; }
		set { frozen = value; }
	}

	public bool IsInRageMode {
		get { return isInRageMode; }
		set {
			isInRageMode = value;
			RefreshEnemyAnimationSpeed();
		}
	}

	public float InitialAnimationSpeed {
		get { return initialAnimationSpeed; }
		set { initialAnimationSpeed = value; }
	}

	public float InitialHealth {
		get { return maxHealth; }
	}

	public int XPPoints {
		get { return xpPoints; }
	}

	public int MovementDirectionSign {
		get { return movementDirection; }
		set { movementDirection = value; }
	}

	public virtual int EnemyType() {
		return 0;
	}

	/// <summary>
	/// Product of all slow factors: 1 × 0.5 × 0.8 × 1 gives 0.4 of full speed; freezing is handled
	/// separately by frozen.
	/// </summary>
	protected float SpeedFactor {
		get {
			GamePlayController gc = GamePlayController.Instance;
			return initialAnimationSpeed * speedPercent * gc.GlobalEnemySlowdown * gc.GlobalEnemyPerkSlowdown;
		}
	}

	protected float CurrentSpeed {
		get { return (isInRageMode ? rageSpeed : walkSpeed) * SpeedFactor; }
	}

	protected virtual void Awake() {
		if(xpPoints < 0) {
			xpPoints = Mathf.RoundToInt(maxHealth / 5f);
		}
	}

	/// <summary>
	/// Resets the per-life state for pool reuse; rage mode and movement direction keep their last
	/// values.
	/// </summary>
	protected virtual void OnEnable() {
		health = maxHealth;
		isDead = false;
		frozen = false;
		slowingDown = false;
		initialAnimationSpeed = 1f;
		speedPercent = 1f;
		velocity = Vector3.zero;
		pushback = 0f;
		hitPauseUntil = 0f;
		// The controller passes through players; contact is reported only by the trigger in
		// OnTriggerEnter.
		foreach(PlayerController pc in GamePlayController.Handler.EnemyTargets) {
			if(pc) {
				Physics.IgnoreCollision(CharacterController, pc.GetComponent<CharacterController>());
			}
		}
	}

	public void RefreshEnemyAnimationSpeed() {
		if(Anim) {
			float animSpeed = SpeedFactor;
			// In rage the animation also runs at the rage-to-walk ratio, e.g. walk 2 and rage 3
			// give 1.5 times SpeedFactor; the walkSpeed check avoids dividing by zero.
			if(isInRageMode && walkSpeed > 0f) {
				animSpeed *= rageSpeed / walkSpeed;
			}
			foreach(AnimationState state in Anim) {
				state.speed = animSpeed;
			}
		}
	}

	public void SetEnemySpeedTo(float percent) {
		speedPercent = percent;
		RefreshEnemyAnimationSpeed();
	}

	public void SetInitialMovementDirection(int direction) {
		// Any non-negative value, zero included, becomes 1.
		movementDirection = direction < 0 ? -1 : 1;
		lastDirectionChange = Time.time;
		UpdateLocalScale();
	}

	public void ChangeDirectionLocal(int newDirection) {
		movementDirection = newDirection < 0 ? -1 : 1;
		lastDirectionChange = Time.time;
		UpdateLocalScale();
	}

	public void UpdateLocalScale() {
		Vector3 scale = XForm.localScale;
		// Mirrors the model on x to face the movement direction.
		scale.x = Mathf.Abs(scale.x) * movementDirection;
		XForm.localScale = scale;
	}

	public void ForcePushback(Vector2 pushbackData) {
		// Strength comes from x and direction from the sign of y.
		pushback = pushbackData.x * Mathf.Sign(pushbackData.y);
	}

	public virtual void ApplyDamage(WeaponTable.AttackInfo attackInfo) {
		if(isDead || !gameObject.activeInHierarchy) {
			return;
		}
		health -= attackInfo.damage;
		// Fatal damage goes straight to the game mode, with no hit sound, pushback or hit pause
		// here.
		if(health <= 0f) {
			GamePlayController.Handler.OnEnemyReceivedFatalDamage(this, attackInfo);
			return;
		}
		int weapon = (int)attackInfo.weaponType;
		// Pushback needs a table entry for the weapon and a nonzero direction.
		if(weapon < WeaponTable.PUSHBACK.Length && attackInfo.direction != 0f) {
			ForcePushback(new Vector2(WeaponTable.PUSHBACK[weapon], attackInfo.direction));
		}
		hitPauseUntil = Time.time + damageAnimationTimeout;
		if(soundHit) {
			AudioUtils.PlayClipAtPoint(soundHit, XForm.position);
		}
		Instantiator.Instance.SpawnParticleEffect(XForm.position, impactType);
	}

	public virtual void Die(WeaponTable.AttackInfo attackInfo) {
		if(isDead) {
			return;
		}
		// Set before calling the game mode, so any repeat call to Die returns at the guard.
		isDead = true;
		GamePlayController.Handler.OnEnemyKilled(true, attackInfo.weaponOwner, this);
		if(soundDie) {
			AudioUtils.PlayClipAtPoint(soundDie, XForm.position);
		}
		Instantiator.Instance.SpawnParticleEffect(XForm.position, impactType);
		// Stops any coroutine this component runs, such as SlowDownAndDieCR, before the death arc
		// starts.
		StopAllCoroutines();
		StartCoroutine(DieCR(attackInfo.direction));
	}

	private IEnumerator DieCR(float direction) {
		// Mathf.Sign(0) is 1, so a hit without direction throws the body to the right.
		Vector3 deathVelocity = new Vector3(Mathf.Sign(direction) * DEATH_PUSH, DEATH_JUMP, 0f);
		float timer = DEATH_TIME;
		while(timer > 0f) {
			// Moves the transform directly, not through the controller, so the dying body passes
			// through walls and ground.
			XForm.position += deathVelocity * Time.deltaTime;
			deathVelocity.y -= gravity * Time.deltaTime;
			timer -= Time.deltaTime;
			yield return null;
		}
		GamePlayController.Handler.OnEnemyDeactivated(this);
	}

	public void SimpleDeactivate() {
		StopAllCoroutines();
		gameObject.SetActive(false);
	}

	void SlowDownAndDie() {
		// Guards keep a second call from starting another slowdown.
		if(!isDead && !slowingDown && gameObject.activeInHierarchy) {
			StartCoroutine(SlowDownAndDieCR());
		}
	}

	private IEnumerator SlowDownAndDieCR() {
		slowingDown = true;
		while(speedPercent > 0f) {
			// Drops by one per second of game time, so from full speed the enemy stops and
			// deactivates after about one second.
			SetEnemySpeedTo(Mathf.MoveTowards(speedPercent, 0f, Time.deltaTime));
			yield return null;
		}
		GamePlayController.Handler.OnEnemyDeactivated(this);
	}

	protected virtual void Update() {
		// Dead enemies are moved only by DieCR; the pit check runs before walking and skips Move
		// on the frame it fires.
		if(isDead || CheckFallThroughHole()) {
			return;
		}
		Move(Time.deltaTime);
	}

	protected virtual void Move(float dt) {
		float vx = pushback;
		// A frozen or hit-paused enemy still drifts by pushback and falls with gravity.
		if(!frozen && Time.time >= hitPauseUntil) {
			vx += movementDirection * CurrentSpeed;
		}
		// Decay per frame is about a sixth at 60 fps (10 × 0.0167); Lerp clamps the factor to 1 on
		// long frames.
		pushback = Mathf.Lerp(pushback, 0f, PUSHBACK_DAMPING * dt);
		velocity.y -= gravity * dt;
		MoveController(new Vector3(vx, velocity.y, 0f) * dt);
	}

	protected void MoveController(Vector3 motion) {
		CollisionFlags flags = CharacterController.Move(motion);
		// Vertical speed is cleared only when moving into the surface, so gravity does not keep
		// building while grounded.
		if((flags & CollisionFlags.Below) != 0 && velocity.y < 0f) {
			velocity.y = 0f;
		}
		if((flags & CollisionFlags.Above) != 0 && velocity.y > 0f) {
			velocity.y = 0f;
		}
		if((flags & CollisionFlags.Sides) != 0) {
			OnHitSide(motion.x);
		}
	}

	protected virtual void OnHitSide(float moveX) {
		// Only a wall ahead in the walking direction turns the enemy, after the cooldown, and the
		// game mode performs the turn; a side hit against the movement direction only cancels
		// pushback.
		if(moveX != 0f && Mathf.Sign(moveX) == movementDirection) {
			if(Time.time - lastDirectionChange > directionChangeTimeout) {
				GamePlayController.Handler.OnEnemyHitCollider(this, -movementDirection);
			}
		} else {
			pushback = 0f;
		}
	}

	protected bool CheckFallThroughHole() {
		GamePlayController gc = GamePlayController.Instance;
		ParticleEmitter left = gc.FlamesPitOneShotLeft;
		ParticleEmitter right = gc.FlamesPitOneShotRight;
		if(!left && !right) {
			return false;
		}
		float x = XForm.position.x;
		ParticleEmitter nearest = left;
		// Uses the pit nearest in x; when the left emitter is missing the right one is taken.
		if(!left || (right && Mathf.Abs(right.transform.position.x - x) < Mathf.Abs(left.transform.position.x - x))) {
			nearest = right;
		}
		// Falling below the pit's height counts as falling through the hole.
		if(XForm.position.y >= nearest.transform.position.y) {
			return false;
		}
		nearest.Emit();
		GamePlayController.Handler.OnEnemyFallThroughHole(this);
		return true;
	}

	protected virtual void OnTriggerEnter(Collider col) {
		// Frozen or dead enemies hurt no one.
		if(isDead || frozen || col.gameObject.layer != (int)PhysicsLayer.Player) {
			return;
		}
		PlayerController pc = col.GetComponent<PlayerController>();
		if(pc) {
			GamePlayController.Handler.OnPlayerHitByEnemy(this, pc);
		}
	}
}
