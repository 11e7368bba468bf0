/*
 * Scrolls the main texture offset along one axis at scrollSpeed per second, wrapping with modulo
 * 1. Start disables the component, so it updates only while the renderer is visible.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UVoffset : MonoBehaviour {

	public bool verticalOffset = false;
	public float scrollSpeed = 0.5f;
	
	void Start () {
		enabled = false;
	}

	void Update ()  {
	
		float offset = Time.time * scrollSpeed;
		
		if (verticalOffset) {
			renderer.material.SetTextureOffset("_MainTex", new Vector2(0, offset%1));
		}
		else {
			renderer.material.SetTextureOffset("_MainTex", new Vector2(offset%1, 0));
		}
	}

	void OnBecameVisible() {
		enabled = true;
	}
	
	void OnBecameInvisible() {
		enabled = false;
	}
}
