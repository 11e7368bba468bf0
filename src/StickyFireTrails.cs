/*
 * Fire effect that, once SpawnFireEffect is called, clears old particles and follows an enemy at a
 * fixed offset every frame. It deactivates itself when the enemy becomes inactive.
 */
using UnityEngine;
using System.Collections;
 
public class StickyFireTrails : MonoBehaviour {

	Transform xForm;
	Transform targetEnemy;

	public Vector3 spawnOffset = new Vector3(0f, 1.140669f, -1.248128f);
		
	void Awake () {
		xForm = transform;
	}
	
	public void SpawnFireEffect(Transform enemyTargetToFollow) {
		targetEnemy = enemyTargetToFollow;
		StartCoroutine(StickToEnemy());
	}
	
	IEnumerator StickToEnemy() {
		
		GetComponent<ParticleEmitter>().ClearParticles();
		
		// An enemy that is already inactive gets one frame of grace before the loop checks it
		// again.
		if (!targetEnemy.gameObject.activeInHierarchy) {
			yield return null;
		}
		
		while (targetEnemy.gameObject.activeInHierarchy) {
			xForm.position = targetEnemy.position + spawnOffset;
			yield return null;
		}
		
		gameObject.SetActive(false);
	}

}
