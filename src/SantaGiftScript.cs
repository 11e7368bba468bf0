/*
 * Gift pickup built on the muffin pickup. Touching players, collecting players and delivery into a
 * "Finish"-tagged trigger are all passed to the game controller's handler, which decides the
 * outcome. SetCarrier parents the gift under the carrying player at its origin. OnEnable undoes
 * this: it restores the parent captured in Awake, shows the gift again and clears pickedUp, so a
 * re-enabled gift starts fresh.
 */
using UnityEngine;

public class SantaGiftScript : MuffinScript
{
	public AudioClip soundPickup;
	
	PlayerController carrier;
	bool pickedUp;
    Transform mainParent;
	
	protected override void Awake()
	{
        base.Awake();
        mainParent = transform.parent;
    }
	
	public void SetCarrier(PlayerController pc)
	{
		carrier = pc;
		pickedUp = true;
        // Parenting makes the gift move with the player without any update code of its own.
        transform.parent = pc.transform;
        transform.localPosition = Vector3.zero;
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
		
		MakeInvisible(false);
		
		pickedUp = false;
        transform.parent = mainParent;
	}
	
	public void MakeInvisible(bool invisible)
	{
		muffinCookieRenderer.enabled = !invisible;
		muffinCupRenderer.enabled = !invisible;
		lightRays.gameObject.SetActive(!invisible);
	}
	
	protected override void OnFallOnPlayerOccured(object sender, System.EventArgs args)
	{
		objectDropComponent.enabled = false;
		
		// The sender is cast to Collider, so this event must be raised with the player's collider
		// as sender. The drop component is switched off before the handler runs.
		GamePlayController.Handler.OnPlayerTouchedGift(((Collider)sender).GetComponent<PlayerController>(), this);
	}
	
	protected override void OnTriggerEnter(Collider col)
	{
		if(col.gameObject.layer == (int)PhysicsLayer.Player)
		{
			GamePlayController.Handler.OnPlayerCollectedGift(col.gameObject.GetComponent<PlayerController>(), this);
			
		}
		else if(col.gameObject.tag.Equals("Finish"))
		{
			// Passes whatever carrier was last set, which is null if SetCarrier was never called.
			GamePlayController.Handler.OnPlayerDeliveredGift(carrier, this);
		}
	}
	
	public PlayerController Carrier
	{
		get {return carrier;}
		set {carrier = value;}
	}

    public bool PickedUp
    {
        get { return pickedUp; }
        set { pickedUp = value; }
    }

    public Transform MainParent
    {
        get { return mainParent; }
        set { mainParent = value; }
    }

    public ObjectDrop ObjectDropComponent
    {
        get { return objectDropComponent; }
        set { objectDropComponent = value; }
    }
	
	public AudioClip SoundPickup
	{
		get {return soundPickup;}
		set {soundPickup=value;}
	}
}
