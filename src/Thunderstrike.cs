/*
 * Produces a lightning flash. StartLightShow replays the "Lightning" animation from the start
 * along with the thunder sound. ShowLightningEffect darkens one set of shared materials and
 * lightens another over several frames, then eases them back. Awake and ResetLightningMaterials
 * restore the fixed starting colours that the effect works from. Low-end devices skip both the
 * effect and the reset.
 */
using UnityEngine;
using System.Collections;

public class Thunderstrike : MonoBehaviour {
	
	public AudioClip soundThunder;
	public Material[] materials2Darken;
	public Material[] materials2Lighten;
	public Color targetDarkColor;
	public Color targetLightColor;
	
	private Color[] originalColorsD;
	private Color[] originalColorsL;
	
	/// <summary>
	/// Starting colours: the lighten set begins grey and the darken set begins white.
	/// </summary>
	private Color INITIAL_LIGHT_COLOR = new Color(0.43137254901960784313725490196078f, 0.43137254901960784313725490196078f, 0.43137254901960784313725490196078f);
	private Color INITIAL_DARK_COLOR = new Color(1, 1, 1);
	
	void Awake() {
		for(int i=0; i<materials2Darken.Length; ++i) {
			materials2Darken[i].color = INITIAL_DARK_COLOR;
		}
		
		for(int i=0; i<materials2Lighten.Length; ++i) {
			materials2Lighten[i].color = INITIAL_LIGHT_COLOR;
		}
	}
	
	public void StartLightShow() {
		animation["Lightning"].time = 0;
		animation.Play("Lightning");
		AudioUtils.PlayClipAtPoint(soundThunder, Vector3.zero);
	}
	
	public void ShowLightningEffect() {

		if (ConditionalCompile.DeviceRange!=DevicePerformance.Low) {
			StopCoroutine("LightningEffect");			
			StartCoroutine("LightningEffect");
		}
	}
	
	public void ResetLightningMaterials() {
		if (ConditionalCompile.DeviceRange!=DevicePerformance.Low) {
			for(int i=0; i<materials2Darken.Length; ++i) {
				materials2Darken[i].color = INITIAL_DARK_COLOR;
			}
			
			for(int i=0; i<materials2Lighten.Length; ++i) {	
				materials2Lighten[i].color = INITIAL_LIGHT_COLOR;
			}
		}
	}
	
	IEnumerator LightningEffect() {
		// Step sizes come only from the blue channel of each set's first material, so both arrays
		// must be non-empty. The distance is measured from that material's current colour.
		float diffDark = Mathf.Abs(targetDarkColor.b - materials2Darken[0].color.b);
		float diffLight = Mathf.Abs(targetLightColor.b - materials2Lighten[0].color.b);
		
		// Frame i moves i/N of the difference, so the final frame reaches (N-1)/N; with N=10 that
		// is 0.9.
		for(int i=0; i<GConst.LIGHTING_HALF_FRAME_COUNT; ++i) {
			for(int j=0; j<materials2Darken.Length; ++j) {
				materials2Darken[j].color = INITIAL_DARK_COLOR - i*diffDark/GConst.LIGHTING_HALF_FRAME_COUNT*new Color(1, 1, 1);
			}
			
			for(int j=0; j<materials2Lighten.Length; ++j) {
				materials2Lighten[j].color = INITIAL_LIGHT_COLOR + i*diffLight/GConst.LIGHTING_HALF_FRAME_COUNT*new Color(1, 1, 1);
			}
			
			yield return null;
			
		}	
		
		yield return new WaitForSeconds(0.1f);
		
		// The return pass jumps to about a quarter and eases to the start colour: with N=10, i
		// runs 4..0, giving 0.2, 0.15, 0.1, 0.05 and 0 of the difference.
		for(int i=GConst.LIGHTING_HALF_FRAME_COUNT/2-1; i>=0; --i) {
			for(int j=0; j<materials2Darken.Length; ++j) {
				materials2Darken[j].color = INITIAL_DARK_COLOR - i*diffDark/GConst.LIGHTING_HALF_FRAME_COUNT/2.0f*new Color(1, 1, 1);
			}
			
			for(int j=0; j<materials2Lighten.Length; ++j) {
				materials2Lighten[j].color = INITIAL_LIGHT_COLOR + i*diffLight/GConst.LIGHTING_HALF_FRAME_COUNT/2.0f*new Color(1, 1, 1);
			}
			
			yield return null;
		}
	}
}
