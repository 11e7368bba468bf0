/*
 * Pins a marker to the screen border toward a target while the target is outside the camera view.
 * The marker is hidden when the target is on screen or inactive. Call Initialize after target and
 * theCamera are set; its coroutine then polls every frame until the target object is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RadarDot : MonoBehaviour {

	public Transform target;
	public Camera theCamera;
	public Vector3 bottomLeftCornerLocalPos;
	
	GameObject targetGO;
	Transform xForm;
	Renderer thisRenderer;
	Vector3 screenPos = new Vector3();
	
	public void Initialize() {
		
		xForm = transform;
		targetGO = target.gameObject;
		bottomLeftCornerLocalPos = xForm.localPosition;
		thisRenderer = renderer;
		StartCoroutine(DisplayDot());
	}
	
	IEnumerator DisplayDot() {
		
		while(targetGO!=null) {
			
			if (targetGO.activeInHierarchy) { 
				
				// The tested point is half a unit above the target's pivot, and it counts as off
				// screen outside 0..1 on either viewport axis.
				screenPos = theCamera.WorldToViewportPoint(target.position + Vector3.up*0.5f);
				 
				if (screenPos.x>1 || screenPos.y>1 || screenPos.x<0 || screenPos.y<0) {
					if (!thisRenderer.enabled) {						
						thisRenderer.enabled = true;
					}
					
					// Clamping to 0.1–0.9 insets the dot by a tenth of the screen. For example, a
					// target at viewport x 1.4 draws the dot at 0.9.
					screenPos.x = Mathf.Clamp(screenPos.x, 0.1f, 0.9f);          
        			screenPos.y = Mathf.Clamp(screenPos.y, 0.1f, 0.9f);  
					
					// Projected at depth 8.7, but only x and y are kept, so the dot retains its
					// own z.
					Vector3 newPos = theCamera.ViewportToWorldPoint(new Vector3(screenPos.x, screenPos.y, 8.7f));
					
					xForm.position = new Vector3(newPos.x, newPos.y, xForm.position.z);
				}
				else {
					if(thisRenderer.enabled){
						thisRenderer.enabled = false;
					}
				}
			}
			else {
					if (thisRenderer.enabled) {
						thisRenderer.enabled = false;
					}
			}
			
			yield return null;
		}
		thisRenderer.enabled = false;
	}
	
}
