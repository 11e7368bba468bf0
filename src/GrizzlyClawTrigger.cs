/*
 * A Grizzly claw swipe: Activate shows the trigger for GRIZZLY_TRIGGER_DEACTIVATE_TIMEOUT seconds and
 * every enemy (layer 9) it touches meanwhile takes the owner's weapon damage once, pushed away from him.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GrizzlyClawTrigger : MonoBehaviour {
	private PlayerController owner;
	private List<EnemyModel> hitEnemies = new List<EnemyModel>();
	private bool armed;

	public void SetOwner(PlayerController aOwner) {
		owner = aOwner;
	}

	public void Activate() {
		hitEnemies.Clear();
		armed = true;
		gameObject.SetActive(true);
		StopCoroutine("DeactivateCR");
		StartCoroutine("DeactivateCR");
	}

	private IEnumerator DeactivateCR() {
		yield return new WaitForSeconds(WeaponTable.GRIZZLY_TRIGGER_DEACTIVATE_TIMEOUT);
		armed = false;
		gameObject.SetActive(false);
	}

	void OnTriggerEnter(Collider col) {
		HitEnemy(col);
	}

	void OnTriggerStay(Collider col) {
		HitEnemy(col);
	}

	private void HitEnemy(Collider col) {
		if(!armed || col.gameObject.layer != 9) {
			return;
		}
		EnemyModel enemy = col.GetComponent<EnemyModel>();
		if(enemy && !enemy.IsDead && !hitEnemies.Contains(enemy)) {
			hitEnemies.Add(enemy);
			float direction = Mathf.Sign(enemy.XForm.position.x - owner.XForm.position.x);
			enemy.ApplyDamage(new WeaponTable.AttackInfo(owner.CurrentPlayerType.WeaponDamage, owner, direction,
				PlayerType.CharacterType.Grizzly));
		}
	}
}
