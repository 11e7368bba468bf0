using UnityEngine;

// A shot from a character's projectile pool (PlayerType.LoadAmmo places it at the ammo spawn point,
// turned half around when fired to the left). It flies along transform.right and falls with gravity;
// the first enemy it touches takes the owner's weapon damage (the ice character's shot freezes it),
// ground it reaches stops it (the ice character's shot raises an ice wall there). Explode damages
// every active enemy within explosionRadius at once.
public class Projectile : MonoBehaviour
{
	public float speed = 30f;
	public float gravity = 0f;
	public float lifeTime = 1f;
	public float explosionRadius = 0f;
	
	private PlayerController owner;
	private WeaponTable.AttackInfo attackInfo;
	private int characterLevel;
	private Vector3 velocity;
	private float timer;
	
	public void SetOwner(PlayerController aOwner)
	{
		owner = aOwner;
	}
	
	void OnEnable()
	{
		if (!owner)
		{
			return;
		}
		PlayerType shooter = owner.CurrentPlayerType;
		attackInfo = new WeaponTable.AttackInfo(shooter.WeaponDamage, owner, owner.Direction, shooter.PlayerCharacterType);
		characterLevel = shooter.CharacterLevel;
		velocity = transform.right * speed;
		timer = lifeTime;
	}
	
	void Update()
	{
		float dt = Time.deltaTime;
		velocity.y -= gravity * dt;
		Vector3 move = velocity * dt;
		RaycastHit hit;
		if (Physics.Raycast(transform.position, move, out hit, move.magnitude, 1 << (int)PhysicsLayer.Ground))
		{
			transform.position = hit.point;
			if (attackInfo.weaponType == PlayerType.CharacterType.SnowMan)
			{
				GamePlayController.Handler.OnSpawnIceWall(hit.point, characterLevel, owner);
			}
			Explode();
			return;
		}
		transform.position += move;
		timer -= dt;
		if (timer <= 0f)
		{
			Explode();
		}
	}
	
	void OnTriggerEnter(Collider col)
	{
		EnemyModel enemy = col.GetComponent<EnemyModel>();
		if (!enemy || enemy.IsDead || !gameObject.activeInHierarchy)
		{
			return;
		}
		if (attackInfo.weaponType == PlayerType.CharacterType.SnowMan)
		{
			GamePlayController.Handler.OnFreezeEnemy(enemy, WeaponTable.FROST_LENGTH_YETI[characterLevel], owner);
		}
		enemy.ApplyDamage(attackInfo);
		Explode();
	}
	
	void Explode()
	{
		if (explosionRadius > 0f)
		{
			foreach (EnemyModel enemy in Instantiator.Instance.activeEnemies.ToArray())
			{
				if (enemy && !enemy.IsDead && (enemy.XForm.position - transform.position).magnitude <= explosionRadius)
				{
					enemy.ApplyDamage(attackInfo);
				}
			}
		}
		gameObject.SetActive(false);
	}
}
