/*
 * Drops an object under gravity from where it was enabled, with an optional start velocity set
 * through BounceForce. Each physics step it raycasts along its move against the Ground layer. On a
 * hit it punches its scale and disables itself; otherwise it advances and sits groundOffset above
 * the tracked point.
 */
using UnityEngine;

public class MuffinObjectDrop : MonoBehaviour 
{
	private Vector3 position;
	private Vector3 moveThisFrame;
	private float distanceThisFrame;
	
	public float gravity = 10.0f;
	public float groundOffset = 0.15f;
	
	private readonly LayerMask levelCollisionMask = 1 << (int)PhysicsLayer.Ground;	//	Not the ground but the level itself
	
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
		
		// The ray starts from the tracked point, not the lifted transform, so groundOffset does
		// not affect hits.
		if(Physics.Raycast(position, moveThisFrame, distanceThisFrame, levelCollisionMask))
		{
			PushBounce();
			enabled = false;
		}
		else
		{
			position += moveThisFrame;
			
			transform.position = new Vector3(position.x, position.y + groundOffset, position.z);
		}
	}
}
