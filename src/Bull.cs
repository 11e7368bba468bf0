/*
 * Runs the Bull form's timed rage mode and its charge attack. ShowMesh reads the rage length, sets
 * the blink phase to a third of it and starts RageCR. RageCR may first play the single-player
 * camera effect, then counts the rage bar down and hands over to BlinkBlink, which switches the
 * player back to previousPlayerType. StartShooting starts ChargeCR, which steers the owner for up
 * to 1.7 s, and ApplyPerkBullHit deals charge damage or pushback.
 */
using UnityEngine;
using System.Collections;

public class Bull : PlayerType {
	public ParticleSystemActivator particleSparks;
	
	public AudioClip galopingSound;
	
	private const float BULL_CHARGE_DAMAGE = 500f;

	private float bullRageLength;
	private float bullRageBlinkLength;
	
	// Safety in case people click too fast.
	private bool safetyChargeEnabled = true;
	
	private float bullChargeDirection;
	
	private PlayerType.CharacterType previousPlayerType;
	
	private float cameraCurrentZPosition;
	
	private const float BULL_PUSHBACK_TIMEOUT = 0.01f;
	
	
	/// <summary>
	/// -1 lets the first pushback pass the timeout check; ShowMesh resets it.
	/// </summary>
	private float lastPushbackAt = -1;
	
	public PlayerType.CharacterType PreviousPlayerCharacterType {
		get {return previousPlayerType;}
		set {previousPlayerType = value;}
	}
	
	public float BullRageLength {
		set {bullRageLength = value;}
	}
	public float BullRageBlinkLength {
		set {bullRageBlinkLength = value;}
	}
	
	public IEnumerator SafetyTimeout() {
		safetyChargeEnabled = false;
		yield return new WaitForSeconds(0.05f);
		safetyChargeEnabled = true;
	}
	
	public override void StartShooting() {
		// Time.time does not change within a frame, so the first check rejects a second charge in
		// the same frame as the last one.
		if(Time.time - lastShootTime > 0f && safetyChargeEnabled) {
			if(galopingSound) {
				AudioUtils.PlayLoopingSound(owner.CachedAudioSource, galopingSound);
			}			
			AnimateShoot();	
			shooting = true;
			lastShootTime = Time.time;
			owner.SetPlayerSpeedTrailEnabled(true);
			
			
			// The direction is fixed when the charge starts; ChargeCR writes it to
			// owner.MovementDirection every frame.
			if(LookingLeft()) {
				bullChargeDirection = -1;
			}
			else {
				bullChargeDirection = 1;
			}
			owner.BullCharging = true;
			// Stops any earlier ChargeCR so only one loop steers; stopping by name works because
			// it was started by name.
			StopCoroutine("ChargeCR");
			StartCoroutine("ChargeCR", lastShootTime);
		}
		
		// Set even when the charge was rejected, and ApplyPerkBullHit reads it to choose damage
		// over pushback.
		IsShooting = true;
		
	}
	
	public override void StopShooting() {
		StopCoroutine("ChargeCR");
		owner.StopCoroutine("AccelerateBull");
		owner.StartCoroutine("AccelerateBull", false);
		if(galopingSound) {
			AudioUtils.StopLoopingSound(owner.CachedAudioSource, galopingSound);
		}		
		base.StopShooting();
	}
	
	private IEnumerator ChargeCR(float chargeStartTime) {
		// Ends 1.7 s after chargeStartTime, or as soon as the owner loses control, in which case
		// only BullCharging is cleared.
		while(Time.time - chargeStartTime < 1.7f && owner.controllable) {
			owner.MovementDirection = bullChargeDirection;
			yield return null;
		}
		
		if(owner.controllable) {
			owner.StopCoroutine("AccelerateBull");
			owner.StartCoroutine("AccelerateBull", false);
		}
		else {
			owner.BullCharging = false;
		}
	}
	
	public override void ShowMesh() {
		base.ShowMesh();
		
		bullRageLength = GamePlayController.Instance.GetPropertyValue(PlayerType.CharacterType.Bull, 0);
		// Worked example: a length of 9 gives a blink phase of 3. RageCR moves the bar from 1.0 to
		// 3/9 over 6 s, and RageMeterUpdate moves it from 3/9 to 0.
		bullRageBlinkLength = bullRageLength/3;
		StartCoroutine("RageCR");
		safetyChargeEnabled = true;
		lastPushbackAt = -1;
	}
	
	public override void HideMesh() {
		owner.SetPlayerSpeedTrailEnabled(false);
		// Hiding mid-rage ends every coroutine here, including BlinkBlink's switch back to the
		// previous weapon.
		StopAllCoroutines();
		owner.BullCharging = false;
		base.HideMesh();
	}
	
	public void ForceStopBullJapaneseEffect(bool forceZoomOutCamera) {
		GamePlayController.Instance.currCamera.cameraFader.StopFading(GamePlayController.Instance.MainCamera);
		StopCoroutine("EnterRageModeJapaneseEffect");
		ExitJapaneseEffect(cameraCurrentZPosition);
		
		if(forceZoomOutCamera) {
			GamePlayController.Instance.currCamera.ZoomOutToScreenExtents();
		}
	}
	
	void ExitJapaneseEffect(float cameraZoomOutPosition) {
		particleSparks.gameObject.SetActive(false);
		GamePlayController.Instance.MainCamera.enabled = true;
		GamePlayController.Instance.cameraShowingOnlyPlayer.enabled = false;
		GamePlayController.Instance.playerController.ExitBullJapaneseEffect();
		// A Z of 0 skips the zoom back; the field stays 0 until the effect has stored a camera
		// position.
		if(cameraZoomOutPosition != 0) {
			GamePlayController.Instance.currCamera.ZoomToZPosition(cameraZoomOutPosition, 0.5f);
		}
	}
	
	private IEnumerator EnableChargeTimer(float delay) {
		yield return new WaitForSeconds(delay);
	}
	
	/// <summary>
	/// Cross-fades to the player-only camera and zooms to Z -8. It holds for 1.3 s, then zooms back
	/// to the saved Z. RageCR waits for this before its countdown starts.
	/// </summary>
	IEnumerator EnterRageModeJapaneseEffect() {
		GamePlayController.Handler.ChangeGameSpeed(2f, 0.1f, false, 0);
		
		GamePlayController.Instance.currCamera.cameraFader.CrossFade(GamePlayController.Instance.MainCamera, GamePlayController.Instance.cameraShowingOnlyPlayer, 1);
		particleSparks.gameObject.SetActive(true);
		particleSparks.Activate();
		owner.EnterBullJapaneseEffect();
		cameraCurrentZPosition = GamePlayController.Instance.currCamera.transform.position.z;
		GamePlayController.Instance.currCamera.ZoomToZPosition(-8, 1f);
		
		yield return new WaitForSeconds(0.3f);
		yield return new WaitForSeconds(1f);
		
		
		ExitJapaneseEffect(cameraCurrentZPosition);
		yield return new WaitForSeconds(0.5f);
	}
	
	public IEnumerator RageCR() {
		if(soundAppear) {
			VoiceManager.PlayLadyTaunt(owner.CachedAudioSource, soundAppear);
		}
	
		if(GamePlayController.Handler is SinglePlayer) {
			yield return StartCoroutine("EnterRageModeJapaneseEffect");
		}
	
		// Counts only the part before blinking; adding the blink length back keeps the bar
		// continuous with RageMeterUpdate.
		float timer = bullRageLength-bullRageBlinkLength;
		while(timer > 0) {
			timer -= Time.deltaTime;
			UpdateRageProgressBar((timer+bullRageBlinkLength)/bullRageLength);
			
			yield return null;
		}
		
		StartCoroutine("BlinkBlink");
		
	}
	
	
	
	public IEnumerator BlinkBlink() {
		StartCoroutine("RageMeterUpdate", bullRageBlinkLength);
		
		// The rounds get B/2, B/3 and B/6, which add up to B, the span RageMeterUpdate counts
		// down; B = 3 gives 1.5, 1 and 0.5.
		yield return StartCoroutine("BlinkOneRound", bullRageBlinkLength/2f);
		yield return StartCoroutine("BlinkOneRound", bullRageBlinkLength/3f);
		yield return StartCoroutine("BlinkOneRound", bullRageBlinkLength/6f);
		
		StopCoroutine("RageMeterUpdate");
		
		UpdateRageProgressBar(0);																// Hack, ensure progress bar is 0
		
		ResetCharacterMaterial();
		GamePlayController.Handler.OnPlayerChangeWeapon((int)previousPlayerType, owner.PlayerID);
		GamePlayController.Handler.OnGodModeTimer(owner);
	}
	
	private void UpdateRageProgressBar(float value) {
		GamePlayController.Handler.OnUpdateRageProgressBar(value, this);
	}
	
	
	/// <summary>
	/// Runs three on/off cycles, each half lasting blinkLength/6, so the round takes blinkLength;
	/// 1.2 gives six waits of 0.2. The rage bar is hidden while the tint is on.
	/// </summary>
	public IEnumerator BlinkOneRoundSimple(float blinkLength) {
		for(short i = 0; i < 3; i ++) {
			// blink on
			ChangeCharacterMaterialProperties(new Color(1, 0.60784316f, 0.0f), Color.red);
			GamePlayController.Instance.RageProgressBar.transform.parent.gameObject.SetActive(false);
			
			yield return new WaitForSeconds(blinkLength/6);
			
			// blink off
			ResetCharacterMaterial();
			GamePlayController.Instance.RageProgressBar.transform.parent.gameObject.SetActive(true);
			
			yield return new WaitForSeconds(blinkLength/6);
		}
	}

	
	private IEnumerator BlinkOneRound(float blinkLength) {
		yield return StartCoroutine(GamePlayController.Handler.OnBlinkOneRound(this, blinkLength));
	}
	
	private IEnumerator RageMeterUpdate(float length) {
		float timer = length;
		while(timer > 0) {
			timer -= Time.deltaTime;
			UpdateRageProgressBar(timer/bullRageLength);
			
			yield return null;
		}
		
	}
	
	public void ApplyPerkBullHit(EnemyModel killerEnemy) {
		if(IsShooting) {
			killerEnemy.ApplyDamage(new WeaponTable.AttackInfo(BULL_CHARGE_DAMAGE, owner, owner.Direction, CharacterType.Bull));
		}
		else {
			float pushbackDirection = 0f;
			// Points away from the enemy: an enemy to the right gives -1.
			if(owner.XForm.position.x < killerEnemy.XForm.position.x) {
				pushbackDirection = -1;
			}
			else {
				pushbackDirection = 1;
			}
		
			
			
			// The 0.01 s gap keeps repeated hits from restarting HitBack and the enemy pushback
			// every frame.
			if(owner.controllable && (Time.time - lastPushbackAt) > BULL_PUSHBACK_TIMEOUT) {
				// Kicking the player back will disrupt the shooting
				if(CharacterLevel == 0) {
					owner.StopCoroutine("HitBack");
					owner.StartCoroutine("HitBack", pushbackDirection);
				}
				killerEnemy.ForcePushback(new Vector2(WeaponTable.PUSHBACK[(int)CharacterType.Bull], owner.Direction));
				lastPushbackAt = Time.time;
			}
		}
	}
}
