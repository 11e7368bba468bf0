/*
 * Awake caches components, collects every PlayerType child and announces the player to the game
 * mode handler. InitCharacters must run before ShowAndSpawn, because spawning reads
 * currentPlayerType. ShowAndSpawn resets all per-life state and grants one second of god mode.
 * FixedUpdate moves the player only while alive. Enemy touches and fire falls either spend an
 * extra life or call Die, which reports to the handler after deathScreenDelay. Immunity, stun and
 * Bull acceleration are started by name after stopping any earlier run, so a repeat restarts the
 * timer instead of stacking it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// The player: runs and jumps through its CharacterController, shows one of its PlayerType children
// (children in CharacterType order) and shoots with it. InputController writes the input fields.
// Lives, immunity, stun, fire pits and death are decided here and reported to the game mode handler.
[RequireComponent(typeof(CharacterController))]
[RequireComponent(typeof(AudioSource))]
public class PlayerController : MonoBehaviour
{
	// Indices of ActivePerk; 0 means no perk.
	public enum PerkNameType
	{
		Perk3GlobalSlow = 3
	}
	
	public float runSpeed = 6f;
	/// <summary>
	/// Initial upward speed of a jump; with gravity 35 a jump peaks about 13²/(2·35) ≈ 2.4 units
	/// up.
	/// </summary>
	public float jumpSpeed = 13f;
	public float gravity = 35f;
	public float maxFallSpeed = 30f;
	/// <summary>
	/// Gravity is multiplied by this while rising with movementVector.y at 0; at 2, a rise from 13
	/// peaks at 169/140 ≈ 1.2 units instead of 2.4.
	/// </summary>
	public float jumpReleaseGravityMultiplier = 2f;
	/// <summary>
	/// AccelerateBull eases speedMultiplier from its current value to this over
	/// bullAccelerationTime seconds.
	/// </summary>
	public float bullChargeSpeedMultiplier = 2.5f;
	public float bullAccelerationTime = 0.3f;
	public float hitBackSpeed = 10f;
	/// <summary>
	/// Decay rate of pushVelocity; see the worked step in FixedUpdate.
	/// </summary>
	public float pushDamping = 8f;
	public float injuryImmunityTime = 2f;
	/// <summary>
	/// Seconds between Die and the handler's OnPlayerDied.
	/// </summary>
	public float deathScreenDelay = 1.5f;
	
	public Transform ammoSpawnPosition;
	public TrailRenderer speedTrail;
	public GameObject santaSack;
	public AudioClip transformSound;
	
	// input, written by InputController (or the network sync scripts)
	public Vector2 movementVector;
	public bool jumpStartButton;
	public bool shootButton;
	
	public bool controllable = true;
	
	/// <summary>
	/// Index i is character (CharacterType)i; InitCharacters and ChangeWeaponLocal both rely on
	/// this order.
	/// </summary>
	public PlayerType[] characters;
	/// <summary>
	/// InitCharacters starts on a random entry of this list, or on Knight when it is empty.
	/// </summary>
	public List<PlayerType.CharacterType> unlockedCharacters = new List<PlayerType.CharacterType>();
	/// <summary>
	/// Six flags indexed by PerkNameType values; an index outside 0–5 throws in SetPerkActive.
	/// </summary>
	public bool[] ActivePerk = new bool[6];
	
	private Transform xForm;
	private CharacterController characterController;
	private UnityEngine.AudioSource audioSource;
	private PlayerType currentPlayerType;
	
	/// <summary>
	/// False until ShowAndSpawn; it gates FixedUpdate, starting to shoot and all damage.
	/// </summary>
	private bool alive = false;
	private bool godMode = false;
	private bool stunned = false;
	private bool touchingGround = false;
	private bool shouldApplyGravity = true;
	private bool bullCharging = false;
	private bool inBullJapaneseEffect = false;
	private float verticalVelocity = 0f;
	private float pushVelocity = 0f;
	private float speedMultiplier = 1f;
	private float direction = 1f;
	/// <summary>
	/// Reset on each spawn to the Health character level; each spent life is one survived enemy
	/// touch or fire fall.
	/// </summary>
	private int extraLifesAvailable = 0;
	private int playerID = 0;
	private int prestigeModeLevel = 0;
	/// <summary>
	/// Unsigned x offset of the spawn point; TurnTo multiplies it by the facing sign.
	/// </summary>
	private float ammoSpawnLocalX;
	
	#region properties
	public Transform XForm
	{
		get { return xForm; }
	}
	
	public Vector2 Position
	{
		get { return new Vector2(xForm.position.x, xForm.position.y); }
		// The z coordinate is kept, so movement stays in the existing plane.
		set { xForm.position = new Vector3(value.x, value.y, xForm.position.z); }
	}
	
	public UnityEngine.AudioSource CachedAudioSource
	{
		get { return audioSource; }
	}
	
	public UnityEngine.AudioSource AudioSource
	{
		get { return audioSource; }
	}
	
	public PlayerType CurrentPlayerType
	{
		get { return currentPlayerType; }
	}
	
	public PlayerType.CharacterType CurrentPlayerCharacterType
	{
		get { return currentPlayerType.PlayerCharacterType; }
	}
	
	public bool ShootButton
	{
		get { return shootButton; }
		set
		{
			// Only a press edge (false to true) starts shooting, and only for a living,
			// controllable player.
			if (value && !shootButton && controllable && alive)
			{
				currentPlayerType.StartShooting();
			}
			else if (!value && shootButton && currentPlayerType)
			{
				// A release edge stops shooting whether or not the player is alive or
				// controllable.
				currentPlayerType.StopShooting();
				
				if (currentPlayerType is Bull)
				{
					currentPlayerType.StartCoroutine(((Bull)currentPlayerType).SafetyTimeout());
				}
			}
			// The field is written after the edge checks, because those compare against the
			// previous value.
			shootButton = value;
		}
	}
	
	public bool Alive
	{
		get { return alive; }
	}
	
	public bool GodMode
	{
		get { return godMode; }
		set { godMode = value; }
	}
	
	public bool Stunned
	{
		get { return stunned; }
	}
	
	public bool TouchingGround
	{
		get { return touchingGround; }
	}
	
	public bool ShouldApplyGravity
	{
		get { return shouldApplyGravity; }
		set { shouldApplyGravity = value; }
	}
	
	public float VerticalVelocity
	{
		get { return verticalVelocity; }
		set { verticalVelocity = value; }
	}
	
	// Height of the feet above the ground below (0 when there is no ground below).
	public float Distance2Ground
	{
		get
		{
			RaycastHit hit;
			Vector3 origin = xForm.position + characterController.center;
			// The ray starts at the capsule centre, only hits the Ground layer (mask 1 << 8) and
			// reaches at most 1000 units.
			if (Physics.Raycast(origin, Vector3.down, out hit, 1000f, 1 << (int)PhysicsLayer.Ground))
			{
				// Subtracting half the height turns centre distance into foot height: a hit at 1.5
				// with height 2 gives 0.5, and Max keeps overlaps at 0.
				return Mathf.Max(0f, hit.distance - characterController.height * 0.5f);
			}
			return 0f;
		}
	}
	
	// Facing: 1 right, -1 left.
	public float Direction
	{
		get { return direction; }
	}
	
	public float MovementDirection
	{
		get { return movementVector.x; }
		set { movementVector.x = value; }
	}
	
	public bool BullCharging
	{
		get { return bullCharging; }
		set
		{
			bullCharging = value;
			
			if (value)
			{
				// Stopping first keeps only one acceleration running when the charge is set again.
				StopCoroutine("AccelerateBull");
				StartCoroutine("AccelerateBull", true);
			}
			else
			{
				// Ending the charge here snaps the multiplier back to 1 with no easing.
				speedMultiplier = 1f;
			}
		}
	}
	
	public int ExtraLifesAvailable
	{
		get { return extraLifesAvailable; }
		set { extraLifesAvailable = value; }
	}
	
	public int PlayerID
	{
		get { return playerID; }
		set { playerID = value; }
	}
	
	public int PrestigeModeLevel
	{
		get { return prestigeModeLevel; }
		set { prestigeModeLevel = value; }
	}
	#endregion
	
	void Awake()
	{
		xForm = transform;
		characterController = GetComponent<CharacterController>();
		audioSource = GetComponent<UnityEngine.AudioSource>();
		// Passing true includes inactive children, so hidden characters are found too.
		characters = GetComponentsInChildren<PlayerType>(true);
		
		if (ammoSpawnPosition)
		{
			ammoSpawnLocalX = Mathf.Abs(ammoSpawnPosition.localPosition.x);
		}
		
		// The handler hears of the player once components are cached; characters are not
		// initialized yet.
		GamePlayController.Handler.OnPlayerHasAwaken(this);
	}
	
	#region characters
	public void InitCharacters()
	{
		for (int i = 0; i < characters.Length; i++)
		{
			// Each child gets its CharacterType from its array position and is hidden, so no mesh
			// shows until ChangeWeaponLocal picks one.
			characters[i].Initialize((PlayerType.CharacterType)i, ammoSpawnPosition, this);
			characters[i].HideMesh();
		}
		
		// The prestige level comes from the player mode preference before the levels are read.
		prestigeModeLevel = GamePlayController.Instance.PrefKeeper.PlayerMode;
		UpdateCharacterLevelsLocal();
		
		if (unlockedCharacters.Count > 0)
		{
			// Random.Range with int bounds excludes the maximum, so Count 3 yields index 0, 1 or
			// 2.
			ChangeWeaponLocal(unlockedCharacters[Random.Range(0, unlockedCharacters.Count)]);
		}
		else
		{
			ChangeWeaponLocal(PlayerType.CharacterType.Knight);
		}
	}
	
	public void UpdateCharacterLevelsLocal()
	{
		for (int i = 0; i < characters.Length; i++)
		{
			characters[i].CharacterLevel = GamePlayController.Instance.GetCharacterLevel((PlayerType.CharacterType)i);
		}
	}
	
	public void ChangeWeaponLocal(PlayerType.CharacterType newType)
	{
		// On the first call nothing is current yet, so there is nothing to stop or hide.
		if (currentPlayerType)
		{
			currentPlayerType.StopShooting();
			currentPlayerType.HideMesh();
		}
		
		// newType is used directly as an array index and must be below characters.Length.
		currentPlayerType = characters[(int)newType];
		
		if (currentPlayerType is MrRainbow)
		{
			((MrRainbow)currentPlayerType).NukeReuseCount = currentPlayerType.CharacterLevel + 1;
		}
		
		currentPlayerType.ShowMesh();
		// Reapplies the current facing so the new mesh and the spawn point agree with it.
		TurnTo(direction);
	}
	
	private void TurnTo(float newDirection)
	{
		direction = newDirection;
		
		// Facing left is a 180° yaw of the character's transform.
		currentPlayerType.transform.localRotation = Quaternion.Euler(0f, direction < 0f ? 180f : 0f, 0f);
		
		if (ammoSpawnPosition)
		{
			Vector3 p = ammoSpawnPosition.localPosition;
			// A stored 0.8 with direction -1 puts the spawn point at x = -0.8.
			p.x = ammoSpawnLocalX * direction;
			ammoSpawnPosition.localPosition = p;
		}
	}
	
	public void SetPerkActive(int perkIndex, bool active)
	{
		ActivePerk[perkIndex] = active;
	}
	#endregion

	// The chimney (the "Finish"-tagged trigger a gift is delivered to) takes the player in too.
	void OnTriggerEnter(Collider col)
	{
		if (col.CompareTag("Finish") && GamePlayController.Handler != null)
		{
			GamePlayController.Handler.OnPlayerEnterChimney(this);
		}
	}
	
	#region movement
	void FixedUpdate()
	{
		if (!alive)
		{
			return;
		}
		
		float deltaTime = Time.fixedDeltaTime;
		// Without control, horizontal input counts as zero, but pushVelocity below still moves the
		// player.
		float horizontal = controllable ? movementVector.x : 0f;
		
		// The player turns only on a sign change, so zero input keeps the last facing.
		if (horizontal != 0f && Mathf.Sign(horizontal) != direction)
		{
			TurnTo(Mathf.Sign(horizontal));
		}
		
		// The press is cleared only when it starts a jump; a press in mid-air stays set until the
		// player is grounded, unless something else clears it.
		if (controllable && jumpStartButton && touchingGround)
		{
			jumpStartButton = false;
			verticalVelocity = jumpSpeed;
		}
		
		if (shouldApplyGravity)
		{
			float g = gravity;
			if (verticalVelocity > 0f && movementVector.y == 0f)
			{
				g *= jumpReleaseGravityMultiplier;
			}
			// At gravity 35 and a 0.02 step this removes 0.7 per step, or 1.4 with the release
			// multiplier at 2; falling speed stops at -30.
			verticalVelocity = Mathf.Max(verticalVelocity - g * deltaTime, -maxFallSpeed);
		}
		
		// Horizontal speed is input × runSpeed × speedMultiplier plus the shove; z motion is
		// always 0.
		Vector3 motion = new Vector3((horizontal * runSpeed * speedMultiplier + pushVelocity) * deltaTime, verticalVelocity * deltaTime, 0f);
		CollisionFlags flags = characterController.Move(motion);
		
		touchingGround = characterController.isGrounded;
		// Landing and hitting a ceiling each zero only the velocity heading into that contact.
		if (touchingGround && verticalVelocity < 0f)
		{
			verticalVelocity = 0f;
		}
		if ((flags & CollisionFlags.Above) != 0 && verticalVelocity > 0f)
		{
			verticalVelocity = 0f;
		}
		
		// The shove shrinks by a share of its size plus a constant, so it reaches exactly 0; at 10
		// with damping 8 and a 0.02 step it drops by 1.62 to 8.38.
		pushVelocity = Mathf.MoveTowards(pushVelocity, 0f, Mathf.Abs(pushVelocity) * pushDamping * deltaTime + deltaTime);
		
		// Checked after the move, against the new position.
		CheckFireFall();
	}
	
	// The pit's flame emitters mark the fire line; falling below it burns the player.
	private void CheckFireFall()
	{
		GamePlayController gc = GamePlayController.Instance;
		
		// Only the left emitter's height marks the line, and with no left emitter there is no
		// check. While alive and below the line, the handler is called on every physics step.
		if (gc.FlamesPitOneShotLeft && xForm.position.y < gc.FlamesPitOneShotLeft.transform.position.y)
		{
			GamePlayController.Handler.OnPlayerFallThroughHole(this, gc.GetRndSpawnPosition());
		}
	}
	
	// A horizontal shove (recoil, hit back) that dies away.
	public void Push(float velocityX)
	{
		// Replaces, rather than adds to, any shove still under way.
		pushVelocity = velocityX;
	}
	
	IEnumerator HitBack(float pushbackDirection)
	{
		Push(pushbackDirection * hitBackSpeed);
		yield return null;
	}
	
	IEnumerator AccelerateBull(bool accelerate)
	{
		float startMultiplier = speedMultiplier;
		float targetMultiplier = accelerate ? bullChargeSpeedMultiplier : 1f;
		float timer = 0f;
		
		while (timer < bullAccelerationTime)
		{
			// Advances by frame time, not by physics steps; easing from 1 to 2.5 over 0.3 s gives
			// 1.75 at 0.15 s.
			timer += Time.deltaTime;
			speedMultiplier = Mathf.Lerp(startMultiplier, targetMultiplier, timer / bullAccelerationTime);
			yield return null;
		}
		
		speedMultiplier = targetMultiplier;
		
		// Only the slow-down path ends the charge, clears horizontal input and hides the trail.
		if (!accelerate)
		{
			bullCharging = false;
			movementVector.x = 0f;
			SetPlayerSpeedTrailEnabled(false);
		}
	}
	#endregion
	
	#region effects
	public void SetPlayerSpeedTrailEnabled(bool enabledTrail)
	{
		if (speedTrail)
		{
			speedTrail.gameObject.SetActive(enabledTrail);
		}
	}
	
	public void ShowSantaSack(bool show)
	{
		if (santaSack)
		{
			santaSack.SetActive(show);
		}
	}
	
	public void ClearParticles()
	{
		// Includes emitters on inactive children.
		foreach (ParticleEmitter emitter in GetComponentsInChildren<ParticleEmitter>(true))
		{
			emitter.ClearParticles();
		}
	}
	
	// The Bull's entrance: the player holds still while the camera shows it alone.
	public void EnterBullJapaneseEffect()
	{
		inBullJapaneseEffect = true;
		controllable = false;
	}
	
	public void ExitBullJapaneseEffect()
	{
		if (inBullJapaneseEffect)
		{
			inBullJapaneseEffect = false;
			
			// Control returns only if the effect was on and the player is alive and unstunned, so
			// leaving the effect cannot undo a stun or a death.
			if (alive && !stunned)
			{
				controllable = true;
			}
		}
	}
	
	public void ForceExitJapaneseEffect(bool forceZoomOutCamera)
	{
		if (currentPlayerType is Bull)
		{
			((Bull)currentPlayerType).ForceStopBullJapaneseEffect(forceZoomOutCamera);
		}
	}
	
	public void DetonateMine(int poolIndex)
	{
		PlayerType unicorn = characters[(int)PlayerType.CharacterType.Unicorn];
		// The mine is child poolIndex of the Unicorn's projectilePool; a child without Explode is
		// ignored.
		unicorn.projectilePool.GetChild(poolIndex).SendMessage("Explode", SendMessageOptions.DontRequireReceiver);
	}
	#endregion
	
	#region damage
	public void TouchedByEnemy(EnemyModel enemy)
	{
		// Touches are ignored while dead or in god mode, which covers the spawn second and
		// immunity.
		if (!alive || godMode)
		{
			return;
		}
		
		// A Bull neither loses a life nor dies from contact here; its perk hit deals with the
		// enemy instead.
		if (currentPlayerType is Bull)
		{
			((Bull)currentPlayerType).ApplyPerkBullHit(enemy);
			return;
		}
		
		if (LoseExtraLife())
		{
			// The handler is asked for injuryImmunityTime of immunity for this playerID.
			GamePlayController.Handler.OnPlayerTurnEdgesRedForImmunity(injuryImmunityTime, playerID);
		}
		else
		{
			Die();
		}
	}
	
	public void FallInFire(Vector3 respawnPosition)
	{
		if (!alive)
		{
			return;
		}
		
		GamePlayController gc = GamePlayController.Instance;
		ParticleEmitter flames = gc.FlamesPitOneShotLeft;
		// The right emitter is used only when it exists and is horizontally nearer; a player at x
		// 2 with left at -5 and right at 6 gets the right one (4 < 7).
		if (gc.FlamesPitOneShotRight && Mathf.Abs(gc.FlamesPitOneShotRight.transform.position.x - xForm.position.x) 
			< Mathf.Abs(flames.transform.position.x - xForm.position.x))
		{
			flames = gc.FlamesPitOneShotRight;
		}
		flames.Emit();
		
		if (LoseExtraLife())
		{
			// Falling speed is cleared before the handler receives respawnPosition.
			verticalVelocity = 0f;
			GamePlayController.Handler.OnPlayerControllerSurvivedFire(this, respawnPosition);
		}
		else
		{
			Die();
		}
	}
	
	private bool LoseExtraLife()
	{
		// No life can be spent in the handler's sudden-death zone, so any hit there kills.
		if (extraLifesAvailable > 0 && !GamePlayController.Handler.IsPlayerInSuddenDeathZone())
		{
			extraLifesAvailable--;
			GamePlayController.Instance.UpdateExtraLivesUI(extraLifesAvailable);
			return true;
		}
		return false;
	}
	
	public void TurnEdgesRedForImmunity(float immunityTime)
	{
		StopCoroutine("ImmunityCR");
		// Restarting by name resets the blink timer on a repeat hit.
		StartCoroutine("ImmunityCR", immunityTime);
	}
	
	IEnumerator ImmunityCR(float immunityTime)
	{
		godMode = true;
		
		float timer = immunityTime;
		bool red = false;
		while (timer > 0f)
		{
			// Toggles every 0.1 s, about 20 times for 2 s.
			red = !red;
			currentPlayerType.BlinkRed(red);
			yield return new WaitForSeconds(0.1f);
			timer -= 0.1f;
		}
		
		// Forces the normal colour whatever the last toggle was.
		currentPlayerType.BlinkRed(false);
		godMode = false;
	}
	
	IEnumerator GodModeTimer(float time)
	{
		godMode = true;
		yield return new WaitForSeconds(time);
		godMode = false;
	}
	
	public void Stun()
	{
		if (alive)
		{
			StopCoroutine("StunCR");
			StartCoroutine("StunCR");
		}
	}
	
	IEnumerator StunCR()
	{
		stunned = true;
		// A stun removes control and stops shooting; when it expires, control returns only if the
		// player is still alive.
		controllable = false;
		currentPlayerType.StopShooting();
		
		yield return new WaitForSeconds(WeaponTable.BANANA_STUN_PERIOD);
		
		stunned = false;
		if (alive)
		{
			controllable = true;
		}
	}
	
	private void Die()
	{
		alive = false;
		controllable = false;
		godMode = false;
		// Stun and immunity are stopped so neither can hand control or god mode back to a dead
		// player.
		StopCoroutine("StunCR");
		StopCoroutine("ImmunityCR");
		
		currentPlayerType.StopShooting();
		currentPlayerType.AnimateDie();
		
		// Runs on GamePlayController, so Deactivate's StopAllCoroutines does not cancel it.
		GamePlayController.Instance.StartCoroutine(GamePlayController.Instance.PlayerAchievementChecks(currentPlayerType));
		// DieCR runs on this object, so calling Deactivate before the delay ends stops
		// OnPlayerDied from firing.
		StartCoroutine(DieCR());
	}
	
	IEnumerator DieCR()
	{
		yield return new WaitForSeconds(deathScreenDelay);
		GamePlayController.Handler.OnPlayerDied(this);
	}
	#endregion
	
	#region spawn
	public void ShowAndSpawn()
	{
		// Activated first, because Unity cannot start coroutines, such as GodModeTimer below, on
		// an inactive object.
		gameObject.SetActive(true);
		
		alive = true;
		controllable = true;
		stunned = false;
		godMode = false;
		inBullJapaneseEffect = false;
		bullCharging = false;
		speedMultiplier = 1f;
		verticalVelocity = 0f;
		pushVelocity = 0f;
		shouldApplyGravity = true;
		movementVector = Vector2.zero;
		jumpStartButton = false;
		// Written to the field directly, so neither StartShooting nor StopShooting fires.
		shootButton = false;
		
		// The Health character's level sets the number of extra lives.
		extraLifesAvailable = GamePlayController.Instance.GetCharacterLevel(PlayerType.CharacterType.Health);
		
		PlayerType.CharacterType type = CurrentPlayerCharacterType;
		if (currentPlayerType is Bull)
		{
			// A Bull respawns as the character it came from.
			type = ((Bull)currentPlayerType).PreviousPlayerCharacterType;
		}
		ChangeWeaponLocal(type);
		
		// One second of spawn protection.
		StartCoroutine("GodModeTimer", 1f);
	}
	
	public void Deactivate()
	{
		// Stops every coroutine on this object, including a pending DieCR.
		StopAllCoroutines();
		
		if (currentPlayerType)
		{
			currentPlayerType.HideMesh();
		}
		SetPlayerSpeedTrailEnabled(false);
		
		alive = false;
		gameObject.SetActive(false);
	}
	#endregion
}
