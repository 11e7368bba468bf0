/*
 * The Halloween level's Dracula. It registers with GamePlayController; ShowDracula (every fifth muffin)
 * shows him with lightning and his laugh and sends a horde of bats (the Instantiator's flying-horde
 * spawner); if the player dies meanwhile the show stops.
 */
using UnityEngine;
using System.Collections;

public class Dracula : MonoBehaviour {
	public GameObject draculaBody;
	public Thunderstrike thunderstrike;
	public AudioClip soundLaugh;
	public int batsInHorde = 5;
	public float showTime = 2f;

	void Awake() {
		GamePlayController.Instance.RegisterDracula(this);
		if(draculaBody) {
			draculaBody.SetActive(false);
		}
	}

	public void ShowDracula() {
		StopCoroutine("ShowDraculaCR");
		StartCoroutine("ShowDraculaCR");
	}

	private IEnumerator ShowDraculaCR() {
		if(draculaBody) {
			draculaBody.SetActive(true);
			if(draculaBody.animation) {
				draculaBody.animation.Play();
			}
		}
		if(thunderstrike && thunderstrike.animation && thunderstrike.animation["Lightning"] != null) {
			thunderstrike.StartLightShow();
		}
		if(soundLaugh) {
			AudioUtils.PlayClipAtPoint(soundLaugh, transform.position);
		}
		yield return new WaitForSeconds(showTime / 2f);
		Instantiator.Instance.StartCoroutine("SpawnFlyingHorde", batsInHorde);
		yield return new WaitForSeconds(showTime / 2f);
		if(draculaBody) {
			draculaBody.SetActive(false);
		}
	}

	public void PlayerDiedWhileAnimating() {
		StopCoroutine("ShowDraculaCR");
		if(draculaBody) {
			draculaBody.SetActive(false);
		}
	}
}
