/*
 * The black-hole burst (Instantiator.SpawnBlackHole sets position, scale and material, then enables
 * it): it grows from nothing to its scale in GROW_SPEED_BLACK_HOLE seconds, shrinks back and hides.
 */
using UnityEngine;
using System.Collections;

public class BlackHole : MonoBehaviour {

	public void SetMaterial(Material newMaterial) {
		if(renderer) {
			renderer.material = newMaterial;
		}
	}

	void OnEnable() {
		StartCoroutine(GrowAndShrink(transform.localScale));
	}

	private IEnumerator GrowAndShrink(Vector3 fullScale) {
		float time = WeaponTable.GROW_SPEED_BLACK_HOLE;
		float timer = 0f;
		while(timer < time) {
			transform.localScale = fullScale * (timer / time);
			timer += Time.deltaTime;
			yield return null;
		}
		while(timer > 0f) {
			transform.localScale = fullScale * (timer / time);
			timer -= Time.deltaTime;
			yield return null;
		}
		transform.localScale = fullScale;
		gameObject.SetActive(false);
	}
}
