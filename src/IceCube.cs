/*
 * Encases an enemy in ice for a set time, following it and then breaking free. FreezeEnemy saves
 * the enemy's rotation, starts FreezeCR and marks flying enemies as airborne. FreezeCR stops the
 * enemy, steps through the frost materials, then shakes both the cube and the enemy with growing
 * strength. At the end it restores the enemy, spawns a cracking effect and hides the cube. Update
 * keeps the cube on the enemy and calls ForceBreak if the enemy dies or is deactivated.
 * FixedUpdate drops airborne enemies until a ground raycast hits, then damages them once.
 */
using UnityEngine;
using System.Collections;

public class IceCube : MonoBehaviour
{
	public enum IceType
	{
		Small,
		Large
	}
	
	/// <summary>
	/// Used both as each shake tween's length and as the wait between shakes, so the shake loop
	/// runs about (freezeLength / 2) / 0.05 times, e.g. 80 times for freezeLength 8.
	/// </summary>
	private const float ONE_SHAKE_LENGTH = 0.05f;
	private const float BREAK_ANIME_LENGTH = 3f;
	private const float ICE_SHAKE_AMOUNT = 10.0f;
	/// <summary>
	/// Opposite sign to ICE_SHAKE_AMOUNT, so the enemy shakes against the cube's direction.
	/// </summary>
	private const float ENEMY_SHAKE_AMOUNT = -10.0f;
	
	public IceType iceType;
	
	public Material[] frostMaterials;
	public AudioClip crackingSound;
	public AudioClip breakSound;
	public AudioClip freezeSound;
	
	public float gravity;
	public float maxFallVelocity;
	public float yOffset;
	
	private int materialIndex;
	private LayerMask ENVIROMENT_MASK = 1 << (int)PhysicsLayer.Ground;
	private EnemyModel freezeTarget;
	private float freezeLength;
	private Transform xForm;
	private MeshRenderer rendererMesh;
	private Vector3 velocity;
	
	private PlayerController owner;
	
	private Quaternion freezeTargetInitialRotation;
	
	private bool inAir;
	
	private Vector3 movement;
	
	public void Awake()
	{
		xForm = transform;
		rendererMesh =  gameObject.GetComponent<MeshRenderer>();
	}
	
	
	void Update()
	{
		if(freezeTarget)
		{
			// Copies the enemy's position every frame, including while FixedUpdate pulls a flying
			// enemy downward.
			xForm.position = freezeTarget.XForm.position;
			
			if(freezeTarget.IsDead || !freezeTarget.gameObject.activeInHierarchy)
			{
				ForceBreak();
			}
		}
	}
	
	
	public void FreezeEnemy(EnemyModel enemy, float freezeL, PlayerController owner)   
	{
		// When a cube that still holds an enemy is reused, that enemy gets its rotation and full
		// speed back before the fields are overwritten.
		if(freezeTarget != null)
		{
			freezeTarget.XForm.localRotation = freezeTargetInitialRotation;
			freezeTarget.Frozen = false;
			freezeTarget.SetEnemySpeedTo(1.0f);
		}
		
		// Saved before any shake so every exit path (end of FreezeCR, ResetFreezelength,
		// ForceBreak) can put the enemy back upright.
		freezeTargetInitialRotation = enemy.XForm.localRotation;
		
		if(freezeSound)
			AudioUtils.PlayClipAtPoint(freezeSound, enemy.XForm.position);
			
		this.owner = owner;
			
		materialIndex = 0;
		freezeTarget = enemy;
		freezeLength = freezeL;
		
		// Stopping by name before starting restarts the whole timeline; the string overload only
		// stops coroutines started by the same name.
		StopCoroutine("FreezeCR");
		StartCoroutine("FreezeCR");
		
		if(enemy as EnemyFlying)
		{
			inAir = true;
			// movement is added to velocity each physics step and velocity is then subtracted from
			// the position, so a positive gravity moves the enemy down.
			movement = new Vector3(0.0f, gravity, 0.0f);
			velocity = Vector3.zero;
		}
		else
		{
			inAir = false;
		}
	}


	void FixedUpdate()
	{
		if(inAir)
		{
			velocity += movement;
			velocity = Vector3.ClampMagnitude(velocity, maxFallVelocity);
				
			// The ray starts yOffset below the cube and its length is gravity times the step, not
			// the current velocity; e.g. gravity 0.5 at a 0.02 step probes 0.01 units.
			if(Physics.Raycast(xForm.position + (yOffset * Vector3.down), Vector3.down, gravity * Time.fixedDeltaTime, ENVIROMENT_MASK))
			{
				inAir = false;
				
				// inAir is cleared first, so landing deals this hit only once.
				freezeTarget.ApplyDamage(new WeaponTable.AttackInfo(100.0f, owner, 1.0f, PlayerType.CharacterType.Yeti));
			}
			else
			{
				// Moves the enemy, not the cube; Update moves the cube onto it.
				freezeTarget.XForm.position -= (velocity * Time.fixedDeltaTime);
			}
		}
	}
	

	
	/// <summary>
	/// Restarts the full freeze from the first material, cancelling any shake in progress and
	/// straightening both objects first.
	/// </summary>
	public void ResetFreezelength()
	{
		StopCoroutine("FreezeCR");
		iTween.StopByName(gameObject, "IceShake");
		iTween.StopByName(freezeTarget.gameObject, "IceShake");
		
		materialIndex = 0;
		
		freezeTarget.XForm.localRotation = freezeTargetInitialRotation;
		xForm.localRotation = Quaternion.identity;
		
		StartCoroutine("FreezeCR");
	}
	
	
	
	IEnumerator FreezeCR()
	{
		if(frostMaterials.Length > 0)
			renderer.material = frostMaterials[0];
		
		freezeTarget.SetEnemySpeedTo(0.0f);
		freezeTarget.Frozen = true;
				
		// With freezeLength 8: two seconds on the first material, two on the second, four seconds
		// of shaking, then the break.
		yield return new WaitForSeconds(freezeLength/4.0f);
		
		if(crackingSound)
			AudioUtils.PlayClipAtPoint(crackingSound, xForm.position);
		SetNextMaterial();
		
		yield return new WaitForSeconds(freezeLength/4.0f);
		
		if(crackingSound)
			AudioUtils.PlayClipAtPoint(crackingSound, xForm.position);
		SetNextMaterial();
		
		float timer = freezeLength/2.0f;
		float time = timer;
		
		while(timer > 0)
		{
			// Grows from 0 on the first pass toward 1, e.g. 0.5 once half the shake time has
			// passed.
			float amount = (time - timer)/time;
			iTweenExtensions.ShakeRotation(gameObject, new Vector3(ICE_SHAKE_AMOUNT * amount, ICE_SHAKE_AMOUNT * amount, 0.0f), ONE_SHAKE_LENGTH, 0.0f, "IceShake");
			iTweenExtensions.ShakeRotation(freezeTarget.gameObject, new Vector3(ENEMY_SHAKE_AMOUNT * amount, ENEMY_SHAKE_AMOUNT * amount, 0.0f), ONE_SHAKE_LENGTH, 0.0f, "IceShake");
			
			
			yield return new WaitForSeconds(ONE_SHAKE_LENGTH);
			
			timer -= ONE_SHAKE_LENGTH;
		}
		
		// Tweens are stopped before rotations are reset so a running shake cannot tilt the objects
		// again.
		iTween.StopByName(gameObject, "IceShake");
		iTween.StopByName(freezeTarget.gameObject, "IceShake");
		
		freezeTarget.Frozen = false;
		
		freezeTarget.SetEnemySpeedTo(1.0f);
		
		if(breakSound)
			AudioUtils.PlayClipAtPoint(breakSound, xForm.position);
		
		
		////////////set back the enemy rotation/////////
		freezeTarget.XForm.localRotation = freezeTargetInitialRotation;
		xForm.localRotation = Quaternion.identity;
		
		
		if(iceType == IceType.Small)
		{
			Instantiator.Instance.SpawnCrackingSmallIceCube(xForm.position);
		}
		else
		{
			Instantiator.Instance.SpawnCrackingLargeIceCube(xForm.position);
		}
		
		// Cleared so a later FreezeEnemy on this reused cube does not restore an enemy it no
		// longer holds.
		freezeTarget = null;
		gameObject.SetActive(false);
	}
	
	
	private void SetNextMaterial()
	{
		// Once the index passes the array end, the last material stays in place.
		materialIndex++;
		
		if(materialIndex < frostMaterials.Length)
			renderer.material = frostMaterials[materialIndex];
	}
	
	
	public void ForceBreak()
	{
		// The guard makes calls on an already hidden cube do nothing.
		if(gameObject.activeInHierarchy)
		{
			StopCoroutine("FreezeCR");
			iTween.StopByName(gameObject, "IceShake");
			xForm.localRotation = Quaternion.identity;
			
			if(breakSound)
				AudioUtils.PlayClipAtPoint(breakSound, xForm.position);
			
			if(freezeTarget)
			{
				iTween.StopByName(freezeTarget.gameObject, "IceShake");
				freezeTarget.XForm.localRotation = freezeTargetInitialRotation;
				freezeTarget.Frozen = false;
				
				freezeTarget.SetEnemySpeedTo(1.0f);
				
				freezeTarget = null;
			}
			
			if(iceType == IceType.Small)
			{
				Instantiator.Instance.SpawnCrackingSmallIceCube(xForm.position);
			}
			else
			{
				Instantiator.Instance.SpawnCrackingLargeIceCube(xForm.position);
			}
			
			gameObject.SetActive(false);
		}
	}
}
