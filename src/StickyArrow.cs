/*
 * An arrow (or shuriken) stuck in an enemy: SpawnArrow takes the pose of the projectile at impact and
 * its material, then follows the enemy (flipping with it) until the enemy is gone.
 */
using UnityEngine;
using System.Collections;

public class StickyArrow : MonoBehaviour {
	private Transform targetEnemy;
	private Vector3 localOffset;

	public void SpawnArrow(Transform aTargetEnemy, Transform fullArrowBeforeImpact, Material arrowMaterial) {
		targetEnemy = aTargetEnemy;
		gameObject.SetActive(true);
		transform.position = fullArrowBeforeImpact.position;
		transform.rotation = fullArrowBeforeImpact.rotation;
		localOffset = targetEnemy.InverseTransformPoint(fullArrowBeforeImpact.position);
		if(renderer) {
			renderer.material = arrowMaterial;
		}
		StopAllCoroutines();
		StartCoroutine(StickToEnemy());
	}

	private IEnumerator StickToEnemy() {
		while(targetEnemy && targetEnemy.gameObject.activeInHierarchy) {
			transform.position = targetEnemy.TransformPoint(localOffset);
			yield return null;
		}
		gameObject.SetActive(false);
	}
}
