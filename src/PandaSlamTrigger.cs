/*
 * The Panda's slam. While the air check is on (the dive), enemies touching the trigger take the dive
 * damage once. Activate (the landing) damages every active enemy within range of the Panda and pushes
 * the survivors away with PANDA_FORCE_PUSHBACK.
 */
using UnityEngine;
using System.Collections.Generic;

public class PandaSlamTrigger : MonoBehaviour {
	private PlayerController owner;
	private bool airCollisionCheck;
	private float airDamage;
	private List<EnemyModel> hitEnemies = new List<EnemyModel>();

	public void SetOwner(PlayerController aOwner) {
		owner = aOwner;
	}

	public void ActivateAirCollisionCheck(bool activate, float dmg = 0f) {
		airCollisionCheck = activate;
		airDamage = dmg;
		hitEnemies.Clear();
	}

	public void Activate(float range, float dmg) {
		Vector3 center = owner.XForm.position;
		foreach(EnemyModel enemy in new List<EnemyModel>(Instantiator.Instance.activeEnemies)) {
			if(enemy && !enemy.IsDead && (enemy.XForm.position - center).magnitude <= range) {
				float direction = Mathf.Sign(enemy.XForm.position.x - center.x);
				enemy.ApplyDamage(new WeaponTable.AttackInfo(dmg, owner, direction, PlayerType.CharacterType.Panda));
				if(!enemy.IsDead) {
					enemy.ForcePushback(new Vector2(WeaponTable.PANDA_FORCE_PUSHBACK, direction));
				}
			}
		}
	}

	void OnTriggerEnter(Collider col) {
		HitEnemy(col);
	}

	void OnTriggerStay(Collider col) {
		HitEnemy(col);
	}

	private void HitEnemy(Collider col) {
		if(!airCollisionCheck || col.gameObject.layer != 9) {
			return;
		}
		EnemyModel enemy = col.GetComponent<EnemyModel>();
		if(enemy && !enemy.IsDead && !hitEnemies.Contains(enemy)) {
			hitEnemies.Add(enemy);
			float direction = Mathf.Sign(enemy.XForm.position.x - owner.XForm.position.x);
			enemy.ApplyDamage(new WeaponTable.AttackInfo(airDamage, owner, direction, PlayerType.CharacterType.Panda));
		}
	}
}
