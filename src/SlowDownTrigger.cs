/*
 * Asks objects on layer 9 that enter the sphere trigger to run SlowDownAndDie if they have it. In
 * the editor, the trigger's radius is drawn as a cyan wire sphere.
 */
using UnityEngine;

public class SlowDownTrigger : MonoBehaviour {

	void OnTriggerEnter(Collider col) {
		if (col.gameObject.layer==9) {
			col.gameObject.SendMessage("SlowDownAndDie", SendMessageOptions.DontRequireReceiver); 
		}
	}
	
	void OnDrawGizmos() {
		Gizmos.color = Color.cyan;
		Gizmos.DrawWireSphere(transform.position, ((SphereCollider)collider).radius);
	}
}
