/*
 * The lava rock's fragments (EnemyLavaBall.fragmentsBouncer): ExplodeFragments throws each child off
 * with the rock's velocity plus a random spread; they fall with gravity and bounce on the ground
 * (layer 8), then the whole object hides and the children go back to their places.
 */
using UnityEngine;
using System.Collections;

public class FragmentsBouncer : MonoBehaviour {
	public float gravity = 30f;
	public float spread = 8f;
	public float bounciness = 0.5f;
	public float lifeTime = 1.5f;

	private LayerMask groundMask = 1 << (int)PhysicsLayer.Ground;

	public void ExplodeFragments(Vector3 velocity) {
		StopAllCoroutines();
		StartCoroutine(BounceCR(velocity));
	}

	private IEnumerator BounceCR(Vector3 velocity) {
		int count = transform.childCount;
		Transform[] fragments = new Transform[count];
		Vector3[] startPositions = new Vector3[count];
		Vector3[] velocities = new Vector3[count];
		for(int i = 0; i < count; i++) {
			fragments[i] = transform.GetChild(i);
			startPositions[i] = fragments[i].localPosition;
			velocities[i] = velocity * 0.5f + new Vector3(Random.Range(-spread, spread), Random.Range(0f, spread), 0f);
		}
		float timer = lifeTime;
		while(timer > 0f) {
			float dt = Time.deltaTime;
			for(int i = 0; i < count; i++) {
				velocities[i].y -= gravity * dt;
				Vector3 step = velocities[i] * dt;
				if(step.y < 0f && Physics.Raycast(fragments[i].position, Vector3.down, -step.y, groundMask)) {
					velocities[i].y = -velocities[i].y * bounciness;
					step.y = 0f;
				}
				fragments[i].position += step;
			}
			timer -= dt;
			yield return null;
		}
		for(int i = 0; i < count; i++) {
			fragments[i].localPosition = startPositions[i];
		}
		gameObject.SetActive(false);
	}
}
