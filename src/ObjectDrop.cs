/*
 * Drops an object under gravity and raycasts each physics step against collisionMask. On a hit it
 * punches its scale and disables itself. If anything listens to onFallOnPlayer and a Player-layer
 * collider is within 0.6 units, that event fires with the collider as sender. onLand then fires
 * with this component as sender. Re-enabling restarts the fall from the current transform
 * position.
 */
using UnityEngine;

public class ObjectDrop : MonoBehaviour 
{
	public LayerMask collisionMask;
	private readonly LayerMask layerMaskPlayer = 1 << (int)PhysicsLayer.Player;
	
	public System.EventHandler onLand;
	
	public System.EventHandler onFallOnPlayer;
	
	
	private Vector3 position;
	private Vector3 moveThisFrame;
	private float distanceThisFrame;
	
	public Collider hitCollider;		//debug
	
	public float gravity = 10.0f;
	public float groundOffset = 0.15f;

	private Vector3 velocity = Vector3.zero;
	
	public float bounceScaleOnImpact = -2.0f;
	public Vector3 BounceForce
	{
		set
		{
			velocity = value;
		}
	}

	void OnEnable()
	{
		position = transform.position;
	}
	
	private void PushBounce()
	{
		if(bounceScaleOnImpact != 0.0f)
			iTweenExtensions.PunchScale(gameObject, Vector3.up * bounceScaleOnImpact, 1.0f);
	}
	
	void FixedUpdate()
	{
		velocity.y -= gravity * Time.fixedDeltaTime;
		
		moveThisFrame = velocity * Time.fixedDeltaTime;
		
		distanceThisFrame = moveThisFrame.magnitude;
		
		RaycastHit hit;
		if(Physics.Raycast(position, moveThisFrame, out hit, distanceThisFrame, collisionMask))
		{
			
			// Keeps the last collider hit.
			hitCollider = hit.collider;		//debug
			
			PushBounce();
			enabled = false;
			
			if(onFallOnPlayer != null)
			{
				// The sphere is centred on the tracked point, which is groundOffset below the
				// transform.
				Collider[] cols = Physics.OverlapSphere(position, 0.6f, layerMaskPlayer);
				
				if(cols.Length > 0)
				{
					enabled = false;
					// The sender is the player's Collider, not this component, so listeners must
					// cast it.
					onFallOnPlayer(cols[0], System.EventArgs.Empty);
				}
			}
			
			if(onLand != null)
				onLand(this, System.EventArgs.Empty);
		}
		else
		{
			position += moveThisFrame;
			
			transform.position = new Vector3(position.x, position.y + groundOffset, position.z);
		}
	}
}
