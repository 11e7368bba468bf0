/*
 * Gives Mr Rainbow a nuke with limited uses. While NukeReuseCount is above 0, each shot loads
 * ammo, shows it and makes it explode at once, then uses up one count. The setter resizes the
 * rainbow trail to show the uses left.
 */
using UnityEngine;

public class MrRainbow : PlayerType {
	public TrailRenderer rainbowTrailRenderer;	

	private int nukeReuseCount = 1;
	public int NukeReuseCount {
		get {
			return nukeReuseCount;
		}
		set {
			nukeReuseCount = value;
			RefreshRainbowTrailLength();
		}
	}

	public override void StartShooting() {
		if(NukeReuseCount > 0) {
			base.StartShooting();
		}
	}
	
	protected override void ShootAmmo() {
		if(NukeReuseCount > 0) {
			LoadAmmo();
			loadedAmmo.gameObject.SetActive(true);		// show ammo
			loadedAmmo.SendMessage("Explode", SendMessageOptions.DontRequireReceiver);				// tell ammo to explode right away!
			
			NukeReuseCount --;
		}
	}
	
	public override void Initialize(CharacterType aPlayerType, Transform aAmmoSpawnPosition, PlayerController aOwner) {
		base.Initialize(aPlayerType, aAmmoSpawnPosition, aOwner);
		
		currWeaponReloadTime = 2f;
		currWeaponAutomatic = false;
		currWeaponCameraShake = 3f;
		currWeaponRecoil = 0f;
	}

	public override void ShowMesh() {
		base.ShowMesh();
		
		rainbowTrailRenderer.gameObject.SetActive(true);
	}

	private void RefreshRainbowTrailLength() {
		// 0 hides the trail; 1, 2 and 3 set trail times of 0.2, 0.3 and 0.4 s. Any other count
		// leaves the trail as it was.
		switch(nukeReuseCount) {
		case 0:
			rainbowTrailRenderer.gameObject.SetActive(false);
			break;
		case 1:
			rainbowTrailRenderer.time = 0.2f;
			rainbowTrailRenderer.gameObject.SetActive(true);
			break;
		case 2:
			rainbowTrailRenderer.time = 0.3f;
			rainbowTrailRenderer.gameObject.SetActive(true);
			break;
		case 3:
			rainbowTrailRenderer.time = 0.4f;
			rainbowTrailRenderer.gameObject.SetActive(true);
			
			break;
		}
		
	}

	public override void HideMesh() {
		base.HideMesh();
		
		rainbowTrailRenderer.gameObject.SetActive(false);
	}
}
