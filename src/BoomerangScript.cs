/*
 * The thrown banana boomerang. It spins (looping spinSound) out in the direction its pose faces,
 * slows, turns and flies back to its owner, where it is caught. Enemies it passes take the owner's
 * weapon damage once per way; another player it touches is stunned by the game mode.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class BoomerangScript : MonoBehaviour {
	public AudioClip spinSound;
	public float flightTime = 0.6f;

	private PlayerController owner;
	private float direction = 1f;
	private float speed;
	private bool returning;
	private float timer;
	private List<EnemyModel> hitEnemies = new List<EnemyModel>();

	public void SetOwner(PlayerController aOwner) {
		owner = aOwner;
	}

	void OnEnable() {
		direction = Mathf.Sign(transform.right.x * transform.lossyScale.x);
		speed = WeaponTable.SPEED_BOOMERANG;
		returning = false;
		timer = 0f;
		hitEnemies.Clear();
		AudioUtils.PlayLoopingSound(audio, spinSound);
	}

	void Update() {
		float dt = Time.deltaTime;
		timer += dt;
		if(!returning) {
			speed -= WeaponTable.SPEED_BOOMERANG / flightTime * dt;
			transform.position += new Vector3(direction * speed * dt, 0f, 0f);
			if(speed <= 0f) {
				returning = true;
				hitEnemies.Clear();
			}
			return;
		}
		if(!owner || timer > flightTime * 4f) {
			Catch();
			return;
		}
		speed = Mathf.Min(speed + WeaponTable.SPEED_BOOMERANG / flightTime * dt, WeaponTable.SPEED_BOOMERANG);
		Vector3 toOwner = owner.XForm.position + Vector3.up - transform.position;
		toOwner.z = 0f;
		if(toOwner.magnitude <= speed * dt + 0.5f) {
			Catch();
		} else {
			transform.position += toOwner.normalized * speed * dt;
		}
	}

	private void Catch() {
		AudioUtils.StopLoopingSound(audio, spinSound);
		gameObject.SetActive(false);
	}

	void OnTriggerEnter(Collider col) {
		if(col.gameObject.layer == 9) {
			EnemyModel enemy = col.GetComponent<EnemyModel>();
			if(enemy && !enemy.IsDead && !hitEnemies.Contains(enemy) && owner) {
				hitEnemies.Add(enemy);
				enemy.ApplyDamage(new WeaponTable.AttackInfo(owner.CurrentPlayerType.WeaponDamage, owner,
					Mathf.Sign(enemy.XForm.position.x - transform.position.x), PlayerType.CharacterType.Monkey));
			}
		} else if(col.gameObject.layer == (int)PhysicsLayer.Player) {
			PlayerController pc = col.GetComponent<PlayerController>();
			if(pc && owner && pc != owner) {
				GamePlayController.Handler.OnBananaHitPlayer(pc, this);
				gameObject.SetActive(false);
			}
		}
	}
}
