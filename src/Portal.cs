/*
 * Trigger volume that reports players on layer 10 to the game controller's portal handler. It also
 * runs a deactivation timer that hides the portal's animation object and brings it back after a
 * timeout. Each portal registers itself with the controller in Awake, so the controller must exist
 * first. While activ is true, both entering and staying in the trigger report the player on every
 * physics step. StartDeactivationTimer clears activ until the "appear" animation finishes.
 */
using UnityEngine;
using System.Collections;

public class Portal : MonoBehaviour {
	
	public Animation portalAnimation;
	public AudioClip soundPlayerEnterPortal;
	public Portal destinationPortal;
	public bool activ = true;
	
	private void Awake() {
		GamePlayController.Instance.RegisterPortals(this);
	}
	
	void OnTriggerEnter(Collider col) {
		
		if (activ) {
			if (col.gameObject.layer == (int)PhysicsLayer.Player) {
		
				PlayerController pc = col.gameObject.GetComponent<PlayerController>();
				AudioUtils.PlayClipAtPoint(soundPlayerEnterPortal, col.transform.position);
				GamePlayController.Handler.OnPlayerEnterPortal(pc, this);
				
				// Only the locally controlled player starts the camera's fast-follow coroutine,
				// which is passed a frame count.
				if (GamePlayController.Instance.playerController==pc) {
					GamePlayController.Instance.currCamera.GetComponent<Camera2D>().StartCoroutine("MoveFastForNow", GConst.PANDA_SLAM_FRAMECOUNT);
				}
			}
		}
	}
	
	void OnTriggerStay(Collider col) {
		
		if (activ) {
			if (col.gameObject.layer == (int)PhysicsLayer.Player) {
				
				AudioUtils.PlayClipAtPoint(soundPlayerEnterPortal, col.transform.position);
				GamePlayController.Handler.OnPlayerEnterPortal(col.gameObject.GetComponent<PlayerController>(), this);
				
			}
		}
		
	}

	public void StartDeactivationTimer() {
		activ = false;
		
		StopCoroutine("DeactivationTimer");
		StartCoroutine("DeactivationTimer");
	}
	
	IEnumerator DeactivationTimer() {
		
		portalAnimation.Play("disappear");
		bool animStarted = false;
		
		float timer = GConst.PORTAL_DEACTIVATION_TIMEOUT;
		

		// The object is hidden right after "disappear" starts and shown again when less than 0.1
		// seconds remain.
		portalAnimation.gameObject.SetActive(false);
		while (timer>0) {
			yield return null;
			timer-=Time.deltaTime;

			if (timer<0.1f && !animStarted) {
				portalAnimation.gameObject.SetActive(true);
				portalAnimation.Play("appear");
				animStarted=true;
			}
		}
	
		// activ turns true only after "appear" stops playing, so the portal stays closed for the
		// timeout plus that animation's length.
		while(portalAnimation.isPlaying) {
			yield return null;
		}
			
		activ = true;
		portalAnimation.Play("spin");
		
		
	}

	void ForceReactivate() {
		StopCoroutine("DeactivationTimer");
		portalAnimation.gameObject.SetActive(true);
		activ = true;
	}
}
