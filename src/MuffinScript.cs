/*
 * Runs a pooled muffin pickup. On enable it resets the light rays, restarts its ObjectDrop from
 * rest, plays the appear sound and grows the rays over 0.6 seconds. ObjectDrop events play the
 * landing sound and report a muffin landing on a player. A player entering the trigger is reported
 * to the gameplay handler the same way. Colour, owner and spawn point are set from outside.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class MuffinScript : IndexedPoolItem
{
	public AudioClip soundAppear;
	public AudioClip soundHitGround;

	public Transform lightRays;
	public Renderer muffinCupRenderer;
		
	public Renderer muffinCookieRenderer;
	
	protected ObjectDrop objectDropComponent;
	
	//	private variables
	private Camera mainCamera;
	private PlayerController owner;
	
	public PlayerController Owner
	{
		get
		{
			return owner;
		}
		
		set
		{
			owner = value;
		}
	}

	private float minLightRaysLocalScale = 0.02f;
	private float maxLightRaysLocalScale= 0.18f;
	
	public void SetMuffinColor(Color cookieColor, Color outlineColor)
	{
		if(muffinCupRenderer && muffinCookieRenderer)
		{
			muffinCookieRenderer.material.color = cookieColor; // inner color of cookie
			// Renderer.material gives this renderer its own material copy, so colouring one muffin
			// leaves others alone.
			muffinCookieRenderer.material.SetColor("_OutlineColor", outlineColor); // outline of cookie
			muffinCupRenderer.material.SetColor("_OutlineColor", outlineColor); // outline of cup
		}
	}
	
	
	//	Muffin Spawning Chain	
	private MuffinSpawnPoint _spawnPoint;
	
	public MuffinSpawnPoint SpawnPoint
	{
		get
		{
			return _spawnPoint;
		}	
		
		set
		{
			_spawnPoint = value;
		}
	}
	
	public Color GetColor()
	{
		// Returns the outline colour, which SetMuffinColor set to outlineColor.
		return muffinCookieRenderer.material.GetColor("_OutlineColor");
	}
	
	protected virtual void Awake()
	{
		objectDropComponent = GetComponent<ObjectDrop>();
		
		// Subscribed once in Awake, so pooled re-enables do not add duplicate handlers.
		objectDropComponent.onLand += OnLandOccured;
		
		objectDropComponent.onFallOnPlayer += OnFallOnPlayerOccured;
		
		if(!objectDropComponent)
		{
			DebugMuffin.LogError("Add ObjectDrop component to the muffin");
		}
	}
	
	protected virtual void OnFallOnPlayerOccured (object sender, System.EventArgs args) 
	{
		// ObjectDrop passes the player's Collider as the sender, hence the cast.
		GamePlayController.Handler.OnPlayerTouchedMuffin(((Collider)sender).GetComponent<PlayerController>(), this);
	}
	
	
	private void OnLandOccured(object sender, System.EventArgs args)
	{
		 if(soundHitGround)
			AudioUtils.PlaySoundClip(audio, soundHitGround);
	}
	
	IEnumerator GrowLightRays(float growTime)
	{
		float timer = growTime;
		
		while(timer > 0)
		{
			// timer/growTime falls from 1 toward 0 and is eased before lerping between the max and
			// min scales.
			lightRays.localScale = Vector3.one * Mathf.Lerp(maxLightRaysLocalScale, minLightRaysLocalScale, Mathfx.EaseOutSin(timer/growTime));
			
			timer -= Time.deltaTime;
			yield return null;
		}
	}
	
	protected virtual void OnEnable()
	{
		lightRays.localScale = Vector3.one * minLightRaysLocalScale;
		objectDropComponent.enabled = true;
		// A zero force makes a reused muffin start falling from rest.
		objectDropComponent.BounceForce = Vector3.zero;
		
		AudioUtils.PlaySoundClip(audio, soundAppear);
		
		// StartCoroutine needs an active object.
		if(gameObject.activeInHierarchy)
			StartCoroutine(GrowLightRays(0.6f));
	}
	
	protected virtual void OnTriggerEnter(Collider col)
	{
		if(col.gameObject.layer == (int)PhysicsLayer.Player)
		{
			GamePlayController.Handler.OnPlayerTouchedMuffin(col.GetComponent<PlayerController>(), this);
		}
	}
}
