/*
 * Runs an ice wall that enemies cannot pass. GrowOutOfPlatform places the wall and takes its
 * health for a given level. The wall then falls until a ground raycast hits. Each live enemy that
 * enters the trigger is sent back the way it came. The wall loses health equal to that enemy's
 * InitialHealth and either cracks further or breaks apart.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(AudioSource))]
public class IceWall : MonoBehaviour 
{
	public AudioClip appearSound;
	public AudioClip crackingSound;
	public AudioClip breakSound;
	
	public Material[] crackMaerials;
	
	private float maxHealth;
	public float gravity;
	public float yOffset;
	public float maxFallSpeed;
	
	private LayerMask enviroment_mask = 1 << (int)PhysicsLayer.Ground;
	
	private int matIndex;
	
	private float actualHealth;
	
	private Vector3 velocity;
	
	private Renderer renderer;
	private Transform xForm;
	private AudioSource audioSource;
	private BoxCollider bCollider;
	
	private bool growing;
	
	private bool inAir;
	
	private RaycastHit hit;
	
	private Vector3 movement;
	
	void Awake()
	{
		xForm = transform;
		audioSource = gameObject.GetComponent<AudioSource>();
		renderer = gameObject.GetComponent<Renderer>();
		bCollider = gameObject.GetComponent<BoxCollider>();
		 
		// As a trigger the wall does not physically block enemies; OnTriggerEnter turns them
		// around instead.
		bCollider.isTrigger = true;
	}
	
	public void GrowOutOfPlatform(Vector3 position, int lvl)
	{
		// lvl indexes the health table directly, so it must be a valid index.
		maxHealth = WeaponTable.ICE_WALL_HEALTH_YETI[lvl];
		matIndex = 0;
	
		inAir = true;
		
		actualHealth = maxHealth;
		
		renderer.enabled = false;
		
		growing = true;
		
		if(appearSound) 
			AudioUtils.PlaySoundClip(audioSource, appearSound);
		
		xForm.position = position;
		
		renderer.enabled = true;
		
		movement = new Vector3(0.0f, gravity, 0.0f);
		
		growing = false;
		
		
		if(matIndex < crackMaerials.Length)
			renderer.material = crackMaerials[matIndex];
	}
	

	void OnTriggerEnter(Collider col)
	{
		if(!growing && col.gameObject.layer == 9)
		{
			EnemyModel enemy = col.gameObject.GetComponent<EnemyModel>();
			
			if(enemy && !enemy.IsDead)
 			{
				// Passes the opposite of the enemy's movement sign so the handler can turn it
				// back.
				GamePlayController.Handler.OnEnemyHitCollider(enemy, -enemy.MovementDirectionSign);
				
				BreakIfNeeded(enemy);
			}
		}
	}
	
	private void BreakIfNeeded(EnemyModel enemy)
	{
		// E.g. maxHealth 30 and enemies of InitialHealth 10: the first two hits crack the wall,
		// the third breaks it.
		actualHealth -= enemy.InitialHealth;
		
		if(actualHealth <= 0.0f)
		{
			BreakApart();
		}
		else
		{
			CrackSomeMore();
		}
	}
	
	public void BreakApart()
	{
		if(breakSound)
			AudioUtils.PlayClipAtPoint(breakSound, xForm.position);
		
		iTween.StopByName(gameObject, "WallShake");	
		
		Instantiator.Instance.SpawnCrackingIceWall(xForm.position);
		gameObject.SetActive(false);
	}
	

	private void CrackSomeMore()
	{	
		matIndex++;
		
		// Hits beyond the number of crack materials keep the last one.
		if(matIndex < crackMaerials.Length)
			renderer.material = crackMaerials[matIndex];
		
		if(crackingSound)
			AudioUtils.PlaySoundClip(audioSource, crackingSound);
		
		ShakeALittle();
	}
	
	private void ShakeALittle()
	{
		// Stopping the previous shake first keeps repeated hits from stacking tweens.
		iTween.StopByName(gameObject, "WallShake");	
		
		iTweenExtensions.ShakeRotation(gameObject, new Vector3(5.0f, 5.0f, 5.0f), 0.2f, 0, "WallShake");
	}
	
	void FixedUpdate()
	{
		if(inAir)
		{
			velocity += movement;
			velocity = Vector3.ClampMagnitude(velocity, maxFallSpeed);
				
			// The ray length follows velocity.y, which grows positive because movement adds
			// gravity; the wall moves down by subtracting velocity.
			if(Physics.Raycast(xForm.position + (yOffset * Vector3.down), Vector3.down, velocity.y * Time.fixedDeltaTime,
				enviroment_mask))
			{
				inAir = false;
			}
			
			// The position is still advanced on the step that lands.
			xForm.position -= (velocity * Time.fixedDeltaTime);
		}
	}
}
