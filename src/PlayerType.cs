/*
 * Holds one character's weapon stats and shooting loop, and drives its legacy Animation and
 * outline colors. Initialize must run first. It picks reload, automatic fire, camera shake and
 * recoil from WeaponTable by character type, builds the projectile pool, records the mesh colors
 * and then applies the character level, which sets ammo material, damage and range. StartShooting
 * fires at once when the reload time has passed and, for automatic weapons, keeps a coroutine
 * firing whenever the reload allows until StopShooting or HideMesh. Each shot restarts the shoot
 * animation, takes a pooled projectile to the spawn point facing the owner's direction, and
 * applies sound, camera shake and recoil.
 */
using UnityEngine;
using System.Collections;

// One playable character (a child of the player): its mesh, animations and weapon.
// The base weapon fires the next projectile of projectilePool from the owner's ammo spawn position.
public class PlayerType : MonoBehaviour
{
	// Values are indices: card order, WeaponTable arrays, PlayerController.characters.
	public enum CharacterType
	{
		Knight,
		Gnome,
		Mage,
		Archer,
		Cyclops,
		NinjaKitty,
		Dragon,
		Monkey,
		Unicorn,
		Zombie,
		Grizzly,
		Bird,
		Frog,
		RainbowMan,
		Bull,
		PumpKing,
		Panda,
		Yeti,
		/// <summary>
		/// An alias, so SnowMan and Yeti share 17 and the members after it continue from there:
		/// Health is 18, PerkSlots 19, Unknown 20.
		/// </summary>
		SnowMan = Yeti,
		Health,
		PerkSlots,
		Unknown
	}
	
	/// <summary>
	/// Values are Animation layer numbers, and a higher layer takes precedence, so Shoot (2) plays
	/// over Primary (1) and Base (0).
	/// </summary>
	public enum AnimationLayer
	{
		Base,
		Primary,
		Shoot
	}
	
	public Transform playerMesh;
	public Animation anim;
	public Transform shootUpperMixingTransform;
	public string animShoot = "Shoot";
	public string animHeavyShoot = "HeavyShoot";
	public string animDie = "Die";
	
	public Transform projectilePool;
	public Material[] ammoMaterials;
	
	public AudioClip shootSound;
	public AudioClip soundAppear;
	
	public int STATS_KILL_COUNT;
	
	protected PlayerController owner;
	protected Transform ammoSpawnPosition;
	protected Transform loadedAmmo;
	protected ObjectPool<Transform> projectiles;
	
	protected int characterLevel;
	protected bool shooting;
	/// <summary>
	/// Far in the past, so the reload check never holds back the first shot.
	/// </summary>
	protected float lastShootTime = -1000f;
	
	protected float currWeaponReloadTime;
	protected bool currWeaponAutomatic;
	protected float currWeaponCameraShake;
	protected float currWeaponRecoil;
	protected float currWeaponRange;
	protected float currWeaponDamage;
	
	private CharacterType playerCharacterType;
	private bool initialized = false;
	private Color initialColor = Color.white;
	private Color initialOutlineColor = Color.black;
	
	public CharacterType PlayerCharacterType
	{
		get { return playerCharacterType; }
	}
	
	public int CharacterLevel
	{
		get { return characterLevel; }
		// Before Initialize the level is only stored; Initialize applies it once the type and pool
		// are set.
		set
		{
			characterLevel = value;
			
			if (initialized)
			{
				UpdateWeaponsBasedOnCharacterLevel(characterLevel);
			}
		}
	}
	
	public bool IsShooting
	{
		get { return shooting; }
		set { shooting = value; }
	}
	
	public float WeaponDamage
	{
		get { return currWeaponDamage; }
	}
	
	public float WeaponCameraShake
	{
		get { return currWeaponCameraShake; }
	}
	
	public float WeaponReloadTime
	{
		get { return currWeaponReloadTime; }
	}
	
	public virtual void Initialize(CharacterType aPlayerType, Transform aAmmoSpawnPosition, PlayerController aOwner)
	{
		playerCharacterType = aPlayerType;
		ammoSpawnPosition = aAmmoSpawnPosition;
		owner = aOwner;
		
		SetWeaponFromTable(aPlayerType);
		
		// A pool is built only when the pool transform has children; without one, shots still play
		// sound, shake and recoil but launch no projectile.
		if (projectilePool && projectilePool.childCount > 0)
		{
			projectiles = new ObjectPool<Transform>(projectilePool, aOwner);
			// Fired projectiles keep flying while another character is shown.
			projectilePool.parent = null;
		}
		
		// Colors are read before any blink changes them, so ResetCharacterMaterial returns to
		// these; without a mesh renderer the defaults white and black stay.
		if (playerMesh && playerMesh.renderer)
		{
			initialColor = playerMesh.renderer.material.GetColor("_Color");
			initialOutlineColor = playerMesh.renderer.material.GetColor("_OutlineColor");
		}
		
		AnimationsInit();
		
		// Set before the level is applied, so later CharacterLevel changes also update the weapon.
		initialized = true;
		UpdateWeaponsBasedOnCharacterLevel(characterLevel);
	}
	
	private void SetWeaponFromTable(CharacterType aPlayerType)
	{
		switch (aPlayerType)
		{
		case CharacterType.Gnome:
			SetWeapon(WeaponTable.RELOAD_SHOTGUN, WeaponTable.AUTOMATIC_SHOTGUN, WeaponTable.CAMERASHAKE_SHOTGUN, WeaponTable.RECOIL_SHOTGUN);
			break;
		case CharacterType.Mage:
			SetWeapon(WeaponTable.RELOAD_BLACK_HOLE, WeaponTable.AUTOMATIC_BLACK_HOLE, WeaponTable.CAMERASHAKE_BLACK_HOLE, WeaponTable.RECOIL_BLACK_HOLE);
			break;
		case CharacterType.Archer:
			SetWeapon(WeaponTable.RELOAD_DOUBLE_ARROW, WeaponTable.AUTOMATIC_DOUBLE_ARROW, WeaponTable.CAMERASHAKE_DOUBLE_ARROW, WeaponTable.RECOIL_DOUBLE_ARROW);
			break;
		case CharacterType.Cyclops:
			SetWeapon(WeaponTable.RELOAD_LASER, WeaponTable.AUTOMATIC_LASER, WeaponTable.CAMERASHAKE_LASER, WeaponTable.RECOIL_LASER);
			break;
		case CharacterType.NinjaKitty:
			SetWeapon(WeaponTable.RELOAD_SHURIKEN, WeaponTable.AUTOMATIC_SHURIKEN, WeaponTable.CAMERASHAKE_SHURIKEN, WeaponTable.RECOIL_SHURIKEN);
			break;
		case CharacterType.Dragon:
			SetWeapon(WeaponTable.RELOAD_FLAME_THROWER, WeaponTable.AUTOMATIC_FLAME_THROWER, WeaponTable.CAMERASHAKE_FLAME_THROWER, WeaponTable.RECOIL_FLAME_THROWER);
			break;
		case CharacterType.Monkey:
			SetWeapon(WeaponTable.RELOAD_ARROW, WeaponTable.AUTOMATIC_BOOMERANG, WeaponTable.CAMERASHAKE_BOOMERANG, WeaponTable.RECOIL_BOOMERANG);
			break;
		case CharacterType.Unicorn:
			SetWeapon(WeaponTable.RELOAD_MINE, WeaponTable.AUTOMATIC_MINE, WeaponTable.CAMERASHAKE_MINE, WeaponTable.RECOIL_MINE);
			break;
		case CharacterType.Zombie:
			SetWeapon(WeaponTable.RELOAD_ZOMBIE_PUKE, WeaponTable.AUTOMATIC_ZOMBIE_PUKE, WeaponTable.CAMERASHAKE_ZOMBIE_PUKE, WeaponTable.RECOIL_ZOMBIE_PUKE);
			break;
		case CharacterType.Grizzly:
			SetWeapon(WeaponTable.GRIZZLY_TRIGGER_DEACTIVATE_TIMEOUT, WeaponTable.AUTOMATIC_CATANA, WeaponTable.CAMERASHAKE_CATANA, WeaponTable.RECOIL_CATANA);
			break;
		case CharacterType.Bird:
			SetWeapon(WeaponTable.RELOAD_EGG, WeaponTable.AUTOMATIC_EGG, WeaponTable.CAMERASHAKE_EGG, WeaponTable.RECOIL_EGG);
			break;
		case CharacterType.RainbowMan:
			SetWeapon(WeaponTable.RELOAD_NUKE, WeaponTable.AUTOMATIC_NUKE, WeaponTable.CAMERASHAKE_NUKE, WeaponTable.RECOIL_NUKE);
			break;
		case CharacterType.PumpKing:
			SetWeapon(WeaponTable.RELOAD_PUMPKIN, WeaponTable.AUTOMATIC_PUMPKIN, WeaponTable.CAMERASHAKE_PUMPKIN, WeaponTable.RECOIL_PUMPKIN);
			break;
		case CharacterType.Panda:
			SetWeapon(WeaponTable.RELOAD_PANDA, WeaponTable.AUTOMATIC_PANDA, WeaponTable.CAMERASHAKE_PANDA, WeaponTable.RECOIL_PANDA);
			break;
		case CharacterType.Yeti:
			SetWeapon(WeaponTable.RELOAD_SNOWMAN, WeaponTable.AUTOMATIC_SNOWMAN, WeaponTable.CAMERASHAKE_SNOWMAN, WeaponTable.RECOIL_SNOWMAN);
			break;
		// Knight, Frog, Bull and every other type without a case get the arrow values.
		default:
			SetWeapon(WeaponTable.RELOAD_ARROW, WeaponTable.AUTOMATIC_ARROW, WeaponTable.CAMERASHAKE_ARROW, WeaponTable.RECOIL_ARROW);
			break;
		}
	}
	
	private void SetWeapon(float reloadTime, bool automatic, float cameraShake, float recoil)
	{
		currWeaponReloadTime = reloadTime;
		currWeaponAutomatic = automatic;
		currWeaponCameraShake = cameraShake;
		currWeaponRecoil = recoil;
	}
	
	// Damage and range follow the upgrade card of this character: property 0 and, when the card has it, property 1.
	protected virtual void UpdateWeaponsBasedOnCharacterLevel(int lvl)
	{
		// Each level picks one ammo material: level 2 with three materials uses ammoMaterials[2],
		// while at level 3 the check fails and projectiles keep their last material. Only the
		// first child of each projectile is recolored.
		if (projectiles != null && lvl < ammoMaterials.Length)
		{
			foreach (Transform projectile in projectiles.Items)
			{
				if (projectile.childCount > 0 && projectile.GetChild(0).renderer)
				{
					projectile.GetChild(0).renderer.material = ammoMaterials[lvl];
				}
			}
		}
		
		// The card's count of property values decides what is set: a card with one value updates
		// damage only, and range keeps its last value.
		CharacterCard card = GamePlayController.Instance.pauseMenuController.characterUpgradeMenus[(int)playerCharacterType];
		if (card.propertyValues.Length > 0)
		{
			currWeaponDamage = GamePlayController.Instance.GetPropertyValue(playerCharacterType, 0, lvl);
		}
		if (card.propertyValues.Length > 1)
		{
			currWeaponRange = GamePlayController.Instance.GetPropertyValue(playerCharacterType, 1, lvl);
		}
	}
	
	protected virtual void AnimationsInit()
	{
		if (anim)
		{
			if (anim[animShoot])
			{
				anim[animShoot].layer = (int)AnimationLayer.Shoot;
				
				if (shootUpperMixingTransform)
				{
					// Recursive mixing limits the shoot clip to this transform and everything
					// under it, so the rest of the body keeps the lower layer's motion.
					anim[animShoot].AddMixingTransform(shootUpperMixingTransform, true);
				}
			}
			
			if (anim[animDie])
			{
				anim[animDie].layer = (int)AnimationLayer.Primary;
			}
		}
	}
	
	public virtual void StartShooting()
	{
		shooting = true;
		
		// Example: with a 0.5 s reload, a last shot at 10.0 and a press at 10.3, nothing fires
		// now. An automatic weapon then fires from the coroutine on the first frame at or after
		// 10.5; a non-automatic one needs another press.
		if (Time.time - lastShootTime >= currWeaponReloadTime)
		{
			Shoot();
		}
		
		if (currWeaponAutomatic)
		{
			// Stopped before starting, so repeated presses never run two firing loops.
			StopCoroutine("AutomaticShootCR");
			StartCoroutine("AutomaticShootCR");
		}
	}
	
	public virtual void StopShooting()
	{
		StopCoroutine("AutomaticShootCR");
		shooting = false;
	}
	
	private IEnumerator AutomaticShootCR()
	{
		while (shooting)
		{
			// Yields before each check, so the loop fires at most once per frame. The flag is
			// tested again because IsShooting can clear it without stopping the coroutine.
			yield return null;
			
			if (shooting && Time.time - lastShootTime >= currWeaponReloadTime)
			{
				Shoot();
			}
		}
	}
	
	private void Shoot()
	{
		// Stamped before the shot, so the reload time counts from this frame.
		lastShootTime = Time.time;
		AnimateShoot();
		ShootAmmo();
	}
	
	protected virtual void ShootAmmo()
	{
		if (projectiles != null)
		{
			LoadAmmo();
			// LoadAmmo leaves the projectile inactive; it is switched on only after it has been
			// placed and turned.
			loadedAmmo.gameObject.SetActive(true);
		}
		
		if (shootSound)
		{
			AudioUtils.PlaySoundClip(owner.CachedAudioSource, shootSound);
		}
		
		if (currWeaponCameraShake > 0f)
		{
			// The vector carries the shake strength and the fixed shake time.
			GamePlayController.Handler.OnPlayerShootHeavyWeapon(owner, new Vector2(currWeaponCameraShake, WeaponTable.BIG_WEAPON_CAMERA_SHAKE_TIME));
		}
		
		if (currWeaponRecoil > 0f)
		{
			// Recoil pushes against the facing: Direction 1 with recoil 2 gives a push of -2.
			owner.Push(-owner.Direction * currWeaponRecoil);
		}
	}
	
	protected void LoadAmmo()
	{
		loadedAmmo = projectiles.GetNextObject();
		// The next pooled projectile may still be in flight, so it is switched off before being
		// moved and turned.
		loadedAmmo.gameObject.SetActive(false);
		loadedAmmo.position = ammoSpawnPosition.position;
		
		FlipProjectileHorizontally(LookingLeft());
	}
	
	// A projectile flies along its transform.right: turned half around for the left.
	protected void FlipProjectileHorizontally(bool left)
	{
		// Only the yaw is set, so any earlier tilt of the projectile is dropped.
		loadedAmmo.rotation = Quaternion.Euler(0f, left ? 180f : 0f, 0f);
	}
	
	protected bool LookingLeft()
	{
		return owner.Direction < 0f;
	}
	
	protected void AnimateShoot()
	{
		if (anim && anim[animShoot])
		{
			// Rewinding to 0 restarts the clip even when a shot is already playing.
			anim[animShoot].time = 0f;
			anim.Play(animShoot);
		}
	}
	
	public void AnimateDie()
	{
		if (anim && anim[animDie])
		{
			anim[animDie].time = 0f;
			anim.Play(animDie);
		}
	}
	
	public void StopAnimDie()
	{
		if (anim && anim[animDie])
		{
			anim.Stop(animDie);
		}
	}
	
	public virtual void ShowMesh()
	{
		gameObject.SetActive(true);
	}
	
	public virtual void HideMesh()
	{
		// Stops automatic fire and clears the flag, so the character does not come back with a
		// held trigger.
		StopCoroutine("AutomaticShootCR");
		shooting = false;
		gameObject.SetActive(false);
	}
	
	protected void ChangeCharacterMaterialProperties(Color color, Color outlineColor)
	{
		if (playerMesh && playerMesh.renderer)
		{
			playerMesh.renderer.material.SetColor("_Color", color);
			playerMesh.renderer.material.SetColor("_OutlineColor", outlineColor);
		}
	}
	
	protected void ResetCharacterMaterial()
	{
		ChangeCharacterMaterialProperties(initialColor, initialOutlineColor);
	}
	
	public void BlinkRed(bool red)
	{
		if (red)
		{
			// Only the outline turns red and the body keeps its initial color; false restores
			// both.
			ChangeCharacterMaterialProperties(initialColor, Color.red);
		}
		else
		{
			ResetCharacterMaterial();
		}
	}
}
