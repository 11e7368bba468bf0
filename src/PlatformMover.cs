/*
 * Swings the platform between targetA and targetB with a cosine ease, starting at targetA. Speed
 * is in cycles per second, so 0.1 gives one round trip every 10 seconds.
 */
using UnityEngine; 

public class PlatformMover : MonoBehaviour {

	public Transform targetA;
	public Transform targetB;
	public float speed=0.1f;

	void FixedUpdate () {
	
		float lerp = Mathf.Cos(Time.time*speed*Mathf.PI*2)*0.5f + 0.5f;

		transform.position = targetA.position*(lerp) + targetB.position*(1-lerp);
	}
}
