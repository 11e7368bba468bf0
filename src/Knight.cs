/*
 * Adds a charged arrow barrage to the Knight at levels above 0. StartShooting starts
 * HeavyShootTimerCR, which plays the heavy animation and fires after heavyChargeTime (0.8 s)
 * unless StopShooting has set heavyShootingInterupted. Level 1 fires two arrows at ±0.2 in Y,
 * level 2 three at +0.4, 0 and −0.4. Heavy arrows come from their own pool, whose materials follow
 * the character level.
 */
using UnityEngine;
using System.Collections;

public class Knight : PlayerType {
	public Transform heavyProjectilePool;
	public AudioClip heavyShootSound;
	
	private ObjectPool<Transform> heavyProjectiles;
	private float heavyCameraShake;
	private float heavyChargeTime;
	private bool heavyShootingInterupted;
	
	public override void StartShooting() {
		base.StartShooting();
		
		if(characterLevel > 0) {
			if(anim[animHeavyShoot]) {
				anim.Stop(animHeavyShoot);
			}
			StopCoroutine("HeavyShootTimerCR");
			// The flag is cleared before each new timer, so an earlier stop cannot cancel this
			// charge.
			heavyShootingInterupted = false;
			StartCoroutine("HeavyShootTimerCR");
		}
	}
	
	public override void Initialize(CharacterType aPlayerType, Transform aAmmoSpawnPosition, PlayerController aOwner) {
		heavyProjectiles = new ObjectPool<Transform>(heavyProjectilePool, aOwner);
		
		heavyCameraShake = 0.9f;
		heavyChargeTime = 0.8f;
		
		base.Initialize(aPlayerType, aAmmoSpawnPosition, aOwner);
	}
	
	private IEnumerator HeavyShootTimerCR() {
		if(anim[animHeavyShoot]) {
			anim.CrossFade(animHeavyShoot, 0.1f);
		}
		yield return new WaitForSeconds(heavyChargeTime);
		
		if(heavyShootingInterupted == false) {
			ShootArrowBarrage();
		}
	}

	protected override void AnimationsInit ()
	{
		base.AnimationsInit ();
		
		if(anim) {
			if(shootUpperMixingTransform && anim[animHeavyShoot]) {
				// Restricts the heavy-shot animation to this transform and its children, on layer
				// 3.
				anim[animHeavyShoot].AddMixingTransform(shootUpperMixingTransform, true);
			}
			
			if(anim[animHeavyShoot]) {
				anim[animHeavyShoot].layer = 3;
			}
		}
	}
	
	public override void StopShooting() {
		if(anim[animHeavyShoot]) {
			anim.Stop(animHeavyShoot);
		}
		heavyShootingInterupted = true;
		StopCoroutine("HeavyShootTimerCR");
		base.StopShooting();
	}
	
	private void LoadHeavyArrow() {
		loadedAmmo = heavyProjectiles.GetNextObject();
		// Kept hidden until it has been positioned, so it does not appear at its previous spot.
		loadedAmmo.gameObject.SetActive(false);
		
		FlipProjectileHorizontally(LookingLeft());
	}
	
	private void ShootArrowBarrage() {
		switch(characterLevel) {
		case 1:
			LoadHeavyArrow ();
			loadedAmmo.position = ammoSpawnPosition.position + new Vector3(0f, 0.2f, 0f);
			loadedAmmo.gameObject.SetActive(true);
			
			LoadHeavyArrow ();
			loadedAmmo.position = ammoSpawnPosition.position + new Vector3(0f, -0.2f, 0f);
			loadedAmmo.gameObject.SetActive(true);
			
			VisualAudioEffects();
			break;
		case 2:
			LoadHeavyArrow ();
			loadedAmmo.position = ammoSpawnPosition.position + new Vector3(0f, 0.4f, 0f);
			loadedAmmo.gameObject.SetActive(true);
						
			LoadHeavyArrow ();
			loadedAmmo.position = ammoSpawnPosition.position;
			loadedAmmo.gameObject.SetActive(true);
			
			LoadHeavyArrow ();
			loadedAmmo.position = ammoSpawnPosition.position + new Vector3(0f, -0.4f, 0f);
			loadedAmmo.gameObject.SetActive(true);
			
			VisualAudioEffects();
			break;
		}
		
	}
	
	private void VisualAudioEffects() {
		if(heavyShootSound) {
			AudioUtils.PlaySoundClip(owner.CachedAudioSource, heavyShootSound);
		}
		// With the current values this gives a shake of (0.9, 0.4).
		Vector2 shakeDetails = new Vector2(heavyCameraShake, heavyChargeTime/2f);
		GamePlayController.Handler.OnPlayerShootHeavyWeapon(owner, shakeDetails);

	}

	protected override void UpdateWeaponsBasedOnCharacterLevel (int lvl)
	{
		foreach(Transform heavyProj in heavyProjectiles.Items) {
			// Each heavy arrow takes the level's material on its first child's renderer.
			if(heavyProj.GetChild(0).renderer) {
				heavyProj.GetChild(0).renderer.material = ammoMaterials[lvl];
			}
		}
		
		base.UpdateWeaponsBasedOnCharacterLevel (lvl);
	}
	
}
