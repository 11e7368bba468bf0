/*
 * Scales a particle emitter's emission by device tier once at startup. Every second after that, it
 * lowers emission further while more enemies are active than a threshold, and restores it
 * otherwise. Awake stores the tier-scaled rates as the baseline that the polling coroutine
 * multiplies, so the two reductions stack. OnEnable stops the coroutine before starting it, so
 * only one loop runs.
 */
using UnityEngine;
using System.Collections;

public class ParticlesLOD : MonoBehaviour {
	
	public bool reduceParticleCountWhenTooManyEnemies = true;
	public int reduceParticleCountWhenEnemiesAreMoreThen = 4;
	public float particleCountPercentOnLowEnd = 0.4f;
	public float particleCountPercentOnMidEnd = 0.7f;
	
	private float originalMinEmission = 1;
	private float originalMaxEmission = 1;
	private float reduceWhenManyEnemiesMultiplier = 1f;
	
	void Awake() {
		ParticleEmitter pEmitter = GetComponent<ParticleEmitter>();
		
		if (pEmitter) {
			
			switch(ConditionalCompile.DeviceRange) {
			case DevicePerformance.Low:
				pEmitter.minEmission *= particleCountPercentOnLowEnd;
				pEmitter.maxEmission *= particleCountPercentOnLowEnd;
				
				// On low-end devices a zero multiplier means no particles at all while the enemy
				// count is over the threshold.
				reduceWhenManyEnemiesMultiplier = 0;
				break;
			case DevicePerformance.Mid:
				pEmitter.minEmission *= particleCountPercentOnMidEnd;
				pEmitter.maxEmission *= particleCountPercentOnMidEnd;
				reduceWhenManyEnemiesMultiplier = 0.2f;
				break;
			default:
				reduceWhenManyEnemiesMultiplier = 0.5f;
				break;
			}
			
			// Captured after tier scaling. For example, a mid device turns maxEmission 10 into 7,
			// and with many enemies it becomes 7 * 0.2 = 1.4.
			originalMinEmission = pEmitter.minEmission;
			originalMaxEmission = pEmitter.maxEmission;
		}
		
	}
	
	void OnEnable() {
		if (reduceParticleCountWhenTooManyEnemies) {
			StopCoroutine("CheckMaxEnemiesOnScreen");
			StartCoroutine("CheckMaxEnemiesOnScreen");
		}
	}
	
	IEnumerator CheckMaxEnemiesOnScreen() {
		while(true) {
			// The test is strictly greater than, so with the default threshold of 4 it takes five
			// active enemies to cut emission.
			if (Instantiator.Instance.activeEnemies.Count > reduceParticleCountWhenEnemiesAreMoreThen) {
				particleEmitter.minEmission = originalMinEmission * reduceWhenManyEnemiesMultiplier;
				particleEmitter.maxEmission = originalMaxEmission * reduceWhenManyEnemiesMultiplier;
			}else{
				particleEmitter.minEmission = originalMinEmission;
				particleEmitter.maxEmission = originalMaxEmission;
			}
			
			yield return new WaitForSeconds(1f);
		}
	}
}
