/*
 * The boss of the Demon Gates level (GamePlayController.Diablo). It laughs when a player is hit and
 * throws a lava rock each time a muffin is picked; every rock that falls into the pit lands on its
 * head. After ballHitsToKill hits it dies and the game mode ends the run (OnLavaBossKilled).
 */
using UnityEngine;
using System.Collections;

public class LavaBoss : MonoBehaviour {
	public int ballHitsToKill = 10;
	public AudioClip soundLaugh;
	public AudioClip soundHit;
	public AudioClip soundDie;

	private int hitsTaken;
	private bool dead;

	public void Restart() {
		hitsTaken = 0;
		dead = false;
		GamePlayController.Instance.UpdateBossHealthBar(1f);
	}

	public void StartLaughing() {
		PlayAnimation("laugh");
		if(soundLaugh) {
			AudioUtils.PlayClipAtPoint(soundLaugh, transform.position);
		}
	}

	public void OneMuffinWasPicked() {
		if(!dead) {
			PlayAnimation("throw");
			Instantiator.Instance.SpawnLavaBall();
		}
	}

	public void ThrowABallOnBossHead() {
		if(dead) {
			return;
		}
		hitsTaken++;
		PlayAnimation("hit");
		if(soundHit) {
			AudioUtils.PlayClipAtPoint(soundHit, transform.position);
		}
		GamePlayController.Instance.UpdateBossHealthBar(1f - (float)hitsTaken / ballHitsToKill);
		if(hitsTaken >= ballHitsToKill) {
			dead = true;
			StartCoroutine(DieCR());
		}
	}

	private IEnumerator DieCR() {
		PlayAnimation("die");
		if(soundDie) {
			AudioUtils.PlayClipAtPoint(soundDie, transform.position);
		}
		yield return new WaitForSeconds(1f);
		GamePlayController.Handler.OnLavaBossKilled();
	}

	private void PlayAnimation(string clipName) {
		Animation anim = GetComponentInChildren<Animation>();
		if(anim && anim[clipName] != null) {
			anim[clipName].time = 0f;
			anim.Play(clipName);
		}
	}
}
