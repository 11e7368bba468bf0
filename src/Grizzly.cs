/*
 * Runs the Grizzly's melee claw attack. Each shot activates claw triggers and particle trails
 * chosen by character level: the left claw at level 0, both claws at level 1 and the spin at level
 * 2. Initialize makes the weapon single-shot with no recoil and gives each trigger its owner.
 * HideMesh switches all triggers and trails off.
 */
using UnityEngine;

public class Grizzly : PlayerType {
	public ParticleEmitter trailL1;
	public ParticleEmitter trailL2Left;
	public ParticleEmitter trailL2Right;
	public ParticleEmitter trailL3;
	
	public GrizzlyClawTrigger triggerL;
	public GrizzlyClawTrigger triggerR;
	public GrizzlyClawTrigger triggerSpin;

	protected override void ShootAmmo () {
		base.ShootAmmo ();
		
		SpawnGrizzlyTrigger();
	}
	
	public override void Initialize(CharacterType aPlayerType, Transform aAmmoSpawnPosition, PlayerController aOwner) {
		base.Initialize(aPlayerType, aAmmoSpawnPosition, aOwner);
		
		currWeaponAutomatic = false;
		currWeaponCameraShake = 1f;
		currWeaponRecoil = 0f;
		
		triggerL.SetOwner(aOwner);
		triggerR.SetOwner(aOwner);
		triggerSpin.SetOwner(aOwner);
	}

	public override void HideMesh ()
	{
		base.HideMesh ();
		
		trailL1.gameObject.SetActive(false);
		trailL2Left.gameObject.SetActive(false);
		trailL2Right.gameObject.SetActive(false);
		trailL3.gameObject.SetActive(false);
		
		triggerL.gameObject.SetActive(false);
		triggerR.gameObject.SetActive(false);
		triggerSpin.gameObject.SetActive(false);

	}

	private void SpawnGrizzlyTrigger() {
		// The +1 maps level 0 to case 1; levels outside 0–2 activate nothing.
		switch(characterLevel+1) {
		case 1:
			triggerL.Activate();
			trailL1.gameObject.SetActive(true);
			trailL1.Emit();
			break;
		case 2:
			triggerL.Activate();
			triggerR.Activate();
			
			trailL2Left.gameObject.SetActive(true);
			trailL2Right.gameObject.SetActive(true);
			trailL2Left.Emit();
			trailL2Right.Emit();
			break;
		case 3:
			triggerSpin.Activate();
			
			trailL3.gameObject.SetActive(true);
			trailL3.Emit();
			break;
		}
	}
}
