/*
 * Moves a shrinking piece of debris after Bounce sets its start point and velocity. Each frame it
 * applies gravity, scales itself by 1 - deltaTime and raycasts its move. On a hit, or once it
 * shrinks below 10% of its first size, it stops and deactivates after 0.3 to 1 seconds. OnEnable
 * restores scale and local position for reuse.
 */
using UnityEngine;
using System.Collections;

public class ObjectBounceDrop : MonoBehaviour 
{
	public LayerMask collisionMask;
	
	private Vector3 position;
	private Vector3 moveThisFrame;
	private float distanceThisFrame;
	
	public float gravity = 10.0f;

	private Vector3 velocity = Vector3.zero;
	
	private Transform xForm;
	private Vector3 initialLocalScale;
	private Vector3 initialLocalPosition;
	
	void Awake()
	{
		xForm = transform;
		
		initialLocalScale = xForm.localScale;
		
		initialLocalPosition = xForm.localPosition;
	}
	
	void OnEnable()
	{
		xForm.localScale = initialLocalScale;
		xForm.localPosition = initialLocalPosition;
	}
	
	public void Bounce(Vector3 force)
	{
		position = transform.position;
		velocity =  force;
	} 
	
	
	void Update()
	{
		velocity.y -= gravity * Time.deltaTime;
		
		moveThisFrame = velocity * Time.deltaTime;
		
		// shrink the object
		xForm.localScale *=	1 - Time.deltaTime;
		
		distanceThisFrame = moveThisFrame.magnitude;
		
		if(Physics.Raycast(position, moveThisFrame, distanceThisFrame, collisionMask) 
			|| xForm.localScale.x < initialLocalScale.x * 0.1f)
		{
			enabled = false;
			
			// Disabling the component stops Update, but the coroutine keeps running on the still
			// active object.
			StartCoroutine(DeactivateDelayed());
		}
		else
		{
			position += moveThisFrame;
			
			// A fixed 0.15 lift is applied above the tracked point.
			xForm.position = new Vector3(position.x, position.y + 0.15f, position.z);
		}
	}
	
	IEnumerator DeactivateDelayed()
	{
		yield return new WaitForSeconds(Random.Range(0.3f, 1.0f));	//	wait a random time
		gameObject.SetActive(false);
	}
}
