/*
 * Flames left on the ground by a fire weapon (Instantiator.SpawnGroundFlame). Activate lights them for
 * lifeTime seconds; each enemy walking into them takes the owner's weapon damage.
 */
using UnityEngine;
using System.Collections;

public class GroundFlames : MonoBehaviour {
	public float lifeTime = 1f;

	private PlayerController owner;
	private float damage;

	public void SetOwner(PlayerController aOwner) {
		owner = aOwner;
	}

	public void Activate() {
		damage = owner.CurrentPlayerType.WeaponDamage;
		StopCoroutine("BurnCR");
		StartCoroutine("BurnCR");
	}

	private IEnumerator BurnCR() {
		ParticleEmitter emitter = GetComponent<ParticleEmitter>();
		if(emitter) {
			emitter.emit = true;
		}
		yield return new WaitForSeconds(lifeTime);
		if(emitter) {
			emitter.emit = false;
		}
		gameObject.SetActive(false);
	}

	void OnTriggerEnter(Collider col) {
		if(col.gameObject.layer != 9) {
			return;
		}
		EnemyModel enemy = col.GetComponent<EnemyModel>();
		if(enemy && !enemy.IsDead) {
			float direction = Mathf.Sign(enemy.XForm.position.x - transform.position.x);
			enemy.ApplyDamage(new WeaponTable.AttackInfo(damage, owner, direction, PlayerType.CharacterType.Dragon));
		}
	}
}
