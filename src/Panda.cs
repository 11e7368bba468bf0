/*
 * Runs a slam attack for a playable character on top of PlayerType. StartShooting chooses a ground
 * or air routine based on owner.TouchingGround and starts it as a named coroutine. Both routines
 * make the owner invulnerable and wait for landing. They then spawn dust and apply area damage and
 * camera shake, all scaled by the distance to ground measured before the drop. The shooting flag
 * blocks new attacks until a routine clears it. HideMesh cancels a running routine and resets
 * every owner flag the routines touch.
 */
using UnityEngine;
using System.Collections;

public class Panda : PlayerType {

	private const string ANIM_GROUND_LAYDOWN = "LayDown";
	private const string ANIM_GROUND_STANDUP = "StandUp";
	private const string ANIM_AIR_ROTATE = "AirRotate";
	private const string ANIM_LAND_PUNCKSCALE = "LandPunchscale";

	/// <summary>
	/// Serves several roles: the base smoke magnitude, the damage growth per unit of ground
	/// distance, and the delay in seconds for hiding the trail and fading in the outline.
	/// </summary>
	private const float HEIGHT_MULTIPLIER = 0.2f;

#region editor variables
	
	public TrailRenderer	slamTrailRenderer;
	public PandaSlamTrigger slamTriggerComponent;
	
	public AudioClip	groundAttackSound;
	public AudioClip	airAttackSound;
	public AudioClip	airSpinSound;

	public Color[]		dustColors;

#endregion

	/// <summary>
	/// The y component keeps WeaponReloadTime from Initialize, and x is overwritten by each
	/// ShakeTheCamera call before the pair is sent to the shake handler.
	/// </summary>
	private Vector2	cameraShakeData;

	private string currentAnim = ANIM_GROUND_LAYDOWN;

	public override void ShowMesh ()
	{
		base.ShowMesh ();
	}

	public override void HideMesh ()
	{
		// Cleanup runs only while an attack is active, because stopping the coroutines by name
		// skips their own reset steps. Control is restored only if the owner is not stunned.
		if (shooting) {
			StopCoroutine("AirAttack");
			StopCoroutine("GroundAttack");
			if(airSpinSound != null) {
				AudioUtils.StopLoopingSound(owner.CachedAudioSource, airSpinSound);
			}

			shooting = false;
			owner.ShouldApplyGravity = true;
			anim.Stop(ANIM_AIR_ROTATE);
			anim.Stop(ANIM_GROUND_LAYDOWN);
			if (!owner.Stunned) {
				owner.controllable = true;
			}
			owner.GodMode = false;
			slamTriggerComponent.ActivateAirCollisionCheck(false);
			slamTrailRenderer.gameObject.SetActive(false);

			ResetCharacterMaterial();
		}
		base.HideMesh ();
	}

	public override void StartShooting ()
	{
		// Calls made during an attack are ignored. Stopping the routine before starting it keeps
		// at most one instance of it running.
		if(!shooting) {
			shooting = true;

			if(owner.TouchingGround) {
				currentAnim = ANIM_GROUND_LAYDOWN;

				StopCoroutine("GroundAttack");
				StartCoroutine("GroundAttack");
			}else{
				currentAnim = ANIM_AIR_ROTATE;

				StopCoroutine("AirAttack");
				StartCoroutine("AirAttack");
			}

			// Rewinding to 0 replays the clip from its start even if it is already playing.
			anim[currentAnim].time = 0.0f;
			anim.Play(currentAnim);
		}
	}

	public override void StopShooting ()
	{

	}

	private IEnumerator AirAttack()
	{
		float distance2Ground = 0.0f;
		
		// Gravity is turned off and vertical speed is clamped to 0..100 for the half-second spin.
		// For example, a falling speed of -5 becomes 0, so the character hovers.
		owner.ShouldApplyGravity = false;
		owner.VerticalVelocity = Mathf.Clamp(owner.VerticalVelocity, 0.0f, 100.0f);

		if(airSpinSound != null) {
			AudioUtils.PlayLoopingSound(owner.CachedAudioSource, airSpinSound);
		}

		Imunify(true);
		yield return new WaitForSeconds(0.5f);

		if(airSpinSound != null) {
			AudioUtils.StopLoopingSound(owner.CachedAudioSource, airSpinSound);
		}
		
		// Height is read after the spin and before the drop, and it later scales the smoke, shake,
		// range and damage.
		distance2Ground = owner.Distance2Ground;

		owner.ShouldApplyGravity = true;
		owner.VerticalVelocity = -20;

		GamePlayController.Instance.currCamera.GetComponent<Camera2D>().StartCoroutine("MoveFastForNow2", GConst.PANDA_SLAM_FRAMECOUNT);

		slamTrailRenderer.gameObject.SetActive(true);
		// The fall hitbox deals WeaponDamage only while descending and is switched off as soon as
		// the owner lands.
		slamTriggerComponent.ActivateAirCollisionCheck(true, WeaponDamage);

		// Polls once per frame with no timeout, so the routine stays here until the owner touches
		// ground.
		while(!owner.TouchingGround) {
			yield return null;
		}
		slamTriggerComponent.ActivateAirCollisionCheck(false);

		if(airAttackSound != null) {
			AudioUtils.PlaySoundClip(owner.CachedAudioSource, airAttackSound);
		}

		// Restarting the routine hides the trail HEIGHT_MULTIPLIER seconds after this landing,
		// even if an earlier countdown was pending.
		StopCoroutine("DeactivateTrail");
		StartCoroutine("DeactivateTrail");

		SpawnSmoke(characterLevel, true, distance2Ground);
		anim[ANIM_LAND_PUNCKSCALE].time = 0.0f;
		anim.Play(ANIM_LAND_PUNCKSCALE);
		// Control is withheld during the 0.5 s landing pause.
		owner.controllable = false;
		ActivateSlamTrigger(distance2Ground);

		yield return new WaitForSeconds(0.5f);

		if(!owner.Stunned) {
			owner.controllable = true;
		}

		Imunify(false);
		shooting = false;
	}

	private IEnumerator GroundAttack()
	{
		Imunify(true);
		// Waits 7/15 s, about 0.467 s, before reading the height.
		yield return new WaitForSeconds(7.0f/15.0f);

		float distance2ground = owner.Distance2Ground;
		
		// If the owner left the ground during the wait, it is pushed down at the same speed the
		// air slam uses.
		if(!owner.TouchingGround) {
			owner.VerticalVelocity = -20;
		}

		while(!owner.TouchingGround) {
			yield return null;
		}

		if(groundAttackSound != null) {
			AudioUtils.PlaySoundClip(owner.CachedAudioSource, groundAttackSound);
		}

		SpawnSmoke(characterLevel, false, distance2ground);
		anim[ANIM_GROUND_STANDUP].time = 0.0f;
		anim.Play(ANIM_GROUND_STANDUP);
		owner.controllable = false;
		ActivateSlamTrigger(distance2ground);

		yield return new WaitForSeconds(0.6f);
		
		// A second, unscaled shake follows the height-scaled shake fired on impact.
		ShakeTheCamera(currWeaponCameraShake);
		Imunify(false);
		
		if(!owner.Stunned) {
			owner.controllable = true;
		}
		shooting = false;
	}

	//==========================================================================
	private void SpawnSmoke(int characterLevel, bool airAttack, float distance2Ground)
	{
		// These defaults match ground level 0. heightOffset adds 0.02 per unit of distance, so a
		// drop of 10 adds 0.2 to the magnitude.
		float	emission = 40;
		float	magnitude = HEIGHT_MULTIPLIER;
		float	minSize = 0.3f;
		float	maxSize = 0.6f;
		Color	smokeColor = dustColors[0];
		float	heightOffset = 0.02f*distance2Ground;

		// Level 1 reads dustColors[1] and level 2 reads dustColors[2], while other levels keep
		// dustColors[0] and use a fixed magnitude that ignores height.
		if(airAttack) {
			switch(characterLevel) {
			case 0: // normal
				emission = 40;
				magnitude = HEIGHT_MULTIPLIER+heightOffset;
				minSize = 0.5f;
				maxSize = 1.3f;
				break;
				
			case 1: // weapon max level
				emission = 55;
				magnitude = 0.3f+heightOffset;
				minSize = 1.0f;
				maxSize = 1.3f;
				smokeColor = dustColors[1];
				break;

			case 2: // character max level
				emission =  50;
				magnitude = 0.4f+heightOffset;
				minSize = 0.3f;
				maxSize = 0.9f;
				smokeColor = dustColors[2];
				break;

			default:
				emission = 50;
				magnitude = 0.3f;
				minSize = 0.5f;
				maxSize = 0.8f;
				break;
			}
		}else {
			switch(characterLevel) {
			case 0: // normal
				emission = 40;
				magnitude = HEIGHT_MULTIPLIER+heightOffset;
				minSize = 0.3f;
				maxSize = 0.6f;
				break;
				
			case 1: // weapon max level
				emission = 45;
				magnitude = HEIGHT_MULTIPLIER+heightOffset;
				minSize = 0.5f;
				maxSize = 0.8f;
				smokeColor = dustColors[1];
				break;
				
			case 2: // character max level
				emission =  50;
				magnitude = 0.4f+heightOffset;
				minSize = 0.5f;
				maxSize = 0.8f;
				smokeColor = dustColors[2];
				break;
				
			default:
				emission = 50;
				magnitude = 0.5f;
				minSize = 0.5f;
				maxSize = 1.3f;
				break;
			}
		}

		Instantiator.Instance.SpawnPandaSlamSmoke(owner.XForm.position, emission, magnitude, minSize, maxSize, smokeColor);
	}	//==========================================================================

	private void ActivateSlamTrigger(float distance2Ground)
	{
		// A distance of 5 multiplies shake by 2.5, range by 1.5 and damage by 2.0. A distance of 0
		// leaves all three at their base values.
		float extraShake = currWeaponCameraShake * (1+0.3f*distance2Ground);
		ShakeTheCamera(extraShake);

		float range = currWeaponRange * (1+0.1f*distance2Ground);
		float dmg = WeaponDamage * (1+HEIGHT_MULTIPLIER*distance2Ground);

		slamTriggerComponent.Activate(range, dmg);
	}

	private IEnumerator DeactivateTrail()
	{
		yield return new WaitForSeconds(HEIGHT_MULTIPLIER);
		slamTrailRenderer.gameObject.SetActive(false);
	}

	#region Overrides
	protected override void AnimationsInit ()
	{
		// All four attack clips are assigned to the Primary layer before the base setup runs.
		anim[ANIM_GROUND_LAYDOWN].layer = (int)AnimationLayer.Primary;
		anim[ANIM_GROUND_STANDUP].layer = (int)AnimationLayer.Primary;
		anim[ANIM_AIR_ROTATE].layer = (int)AnimationLayer.Primary;
		anim[ANIM_LAND_PUNCKSCALE].layer = (int)AnimationLayer.Primary;

		base.AnimationsInit ();
	}

	public override void Initialize(CharacterType aPlayerType, Transform aAmmoSpawnPosition, PlayerController aOwner)
	{
		slamTriggerComponent.SetOwner(aOwner);

		// Captures the weapon values available at this point, before base.Initialize runs.
		cameraShakeData = new Vector2(WeaponCameraShake, WeaponReloadTime);

		base.Initialize(aPlayerType, aAmmoSpawnPosition, aOwner);
	}

	public void ShakeTheCamera(float shakeAmount)
	{
		cameraShakeData.x = shakeAmount;

		GamePlayController.Handler.OnShakeCameraVertical(owner, cameraShakeData);
	}
	#endregion

	#region Coroutines
	IEnumerator FallCollisionCheck(float distance2Ground)
	{
		while(shooting) {

			yield return null;
		}
	}

	/// <summary>
	/// GodMode is switched on only for a live owner. Any other call turns it off and fades the
	/// outline back. The opposite fade is stopped first so the two never fight over the colour.
	/// </summary>
	private void Imunify(bool activate)
	{
		if (activate && owner.Alive) {
			owner.GodMode = true;

			StopCoroutine ("ChangeOutColor");
			StopCoroutine ("ChangeInColor");
			StartCoroutine ("ChangeInColor", HEIGHT_MULTIPLIER);
		}else{
			owner.GodMode = false;

			StopCoroutine ("ChangeInColor");
			StopCoroutine ("ChangeOutColor");
			StartCoroutine ("ChangeOutColor", 0.1f);
		}
	}

	IEnumerator ChangeInColor(float time)
	{
		// Blends from the current outline colour toward yellow by (time-timer)/time, which rises
		// from 0 toward 1. The final set makes the colour exact. With time 0 the loop is skipped
		// entirely.
		float timer = time;
		Color mainColor = playerMesh.renderer.material.GetColor("_OutlineColor");

		while(timer > 0.0f) {
			playerMesh.renderer.material.SetColor("_OutlineColor", Color.Lerp(mainColor, Color.yellow, (time-timer)/time));
			timer -= Time.deltaTime;
			yield return null;
		}
		playerMesh.renderer.material.SetColor("_OutlineColor", Color.yellow);
	}

	IEnumerator ChangeOutColor(float time)
	{
		// Mirrors ChangeInColor but fades the outline to black.
		float timer = time;
		Color mainColor = playerMesh.renderer.material.GetColor("_OutlineColor");
		
		while(timer > 0.0f) {
			playerMesh.renderer.material.SetColor("_OutlineColor", Color.Lerp(mainColor, Color.black, (time-timer)/time));
			timer -= Time.deltaTime;
			yield return null;
		}
		playerMesh.renderer.material.SetColor("_OutlineColor", Color.black);
	}
	#endregion
}
