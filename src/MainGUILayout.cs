/*
 * Captures the layout of a template HUD once and then destroys the template. It stores the local
 * positions, local scales and BoxCollider centers and sizes of the arrows and of the attack, jump,
 * perk and pause buttons, plus the rage meter's position and scale and the top-left panel's scale.
 * Initialization runs from Awake or from the first property read, whichever comes first, and the
 * initialized flag keeps it to one run. Every public property returns a cached copy, so callers
 * can read the layout after the template is gone.
 */
using UnityEngine;

public class MainGUILayout : MonoBehaviour
{
	/// <summary>
	/// Template root. Unity's bool check on it fails once it has been destroyed or if it was never
	/// assigned, and that sends initialization to the error branch.
	/// </summary>
	public GameObject tempGUIParent;
	/// <summary>
	/// SetPropertyValues reads every one of these. The arrow, attack, jump, perk and pause
	/// transforms must each carry a BoxCollider; otherwise the cast throws InvalidCastException, or
	/// NullReferenceException when there is no collider.
	/// </summary>
	public Transform arrowLeft;
	public Transform arrowRight;
	public Transform topLeftUI;
	public Transform attackButton;
	public Transform jumpButton;
	public Transform perkButton;
	public Transform pauseButton;
	public Transform rageMeter;
	
	/// <summary>
	/// Vector3 is a struct, so these hold copies that stay valid after the source objects are
	/// destroyed. Until initialization fills them, they are zero vectors.
	/// </summary>
	protected Vector3 arrowLeftLocalPosition;
	protected Vector3 arrowLeftLocalScale;
	protected Vector3 arrowLeftColliderCenter;
	protected Vector3 arrowLeftColliderSize;
	protected Vector3 arrowRightLocalPosition;
	protected Vector3 arrowRightLocalScale;
	protected Vector3 arrowRightColliderCenter;
	protected Vector3 arrowRightColliderSize;
	protected Vector3 topLeftUILocalScale;
	protected Vector3 attackButtonLocalPosition;
	protected Vector3 attackButtonLocalScale;
	protected Vector3 attackButtonColliderCenter;
	protected Vector3 attackButtonColliderSize;
	protected Vector3 jumpButtonLocalPosition;
	protected Vector3 jumpButtonLocalScale;
	protected Vector3 jumpButtonColliderCenter;
	protected Vector3 jumpButtonColliderSize;
	protected Vector3 perkButtonLocalPosition;
	protected Vector3 perkButtonLocalScale;
	protected Vector3 perkButtonColliderCenter;
	protected Vector3 perkButtonColliderSize;
	protected Vector3 pauseButtonLocalPosition;
	protected Vector3 pauseButtonLocalScale;
	protected Vector3 pauseButtonColliderCenter;
	protected Vector3 pauseButtonColliderSize;
	protected Vector3 rageMeterLocalPosition;
	protected Vector3 rageMeterLocalScale;
	
	/// <summary>
	/// Set at the end of InitializeGUITransforms on both branches, so a missing template is never
	/// retried and the properties then return zero vectors.
	/// </summary>
	protected bool initialized  = false;

	protected virtual void Awake()
	{
		// A property read from another component's Awake may already have run initialization, and
		// in that case this step is skipped.
		if (!initialized)
		{
			InitializeGUITransforms();
		}
	}

	protected virtual void InitializeGUITransforms()
	{
		if (tempGUIParent)
		{
			SetPropertyValues();
			// The top-left scale is captured here rather than in SetPropertyValues, so a direct
			// SetPropertyValues call leaves it unchanged.
			topLeftUILocalScale = topLeftUI.localScale;
			// Unity applies Destroy later in the frame, and every value is copied before this
			// call.
			Destroy(tempGUIParent);
		}
		else
		{
			// Reached when the template is missing; the cached fields keep their zero defaults.
			DebugMuffin.LogError("trying to set up the UI but it's been destroyed");
		}
		
		initialized = true;
	}

	/// <summary>
	/// Public and callable on its own: it overwrites the cached values from the current transforms
	/// without touching initialized or the top-left scale.
	/// </summary>
	public void SetPropertyValues()
	{
		arrowLeftLocalPosition = arrowLeft.localPosition;
		arrowLeftLocalScale = arrowLeft.localScale;
		// Collider center and size are in the object's local space, separate from the transform
		// position and scale stored beside them.
		arrowLeftColliderCenter = ((BoxCollider)arrowLeft.collider).center;
		arrowLeftColliderSize = ((BoxCollider)arrowLeft.collider).size;
		arrowRightLocalPosition = arrowRight.localPosition;
		arrowRightLocalScale = arrowRight.localScale;
		arrowRightColliderCenter = ((BoxCollider)arrowRight.collider).center;
		arrowRightColliderSize = ((BoxCollider)arrowRight.collider).size;
		attackButtonLocalPosition = attackButton.localPosition;
		attackButtonLocalScale = attackButton.localScale;
		attackButtonColliderCenter = ((BoxCollider)attackButton.collider).center;
		attackButtonColliderSize = ((BoxCollider)attackButton.collider).size;
		jumpButtonLocalPosition = jumpButton.localPosition;
		jumpButtonLocalScale = jumpButton.localScale;
		jumpButtonColliderCenter = ((BoxCollider)jumpButton.collider).center;
		jumpButtonColliderSize = ((BoxCollider)jumpButton.collider).size;
		perkButtonLocalPosition = perkButton.localPosition;
		perkButtonLocalScale = perkButton.localScale;
		perkButtonColliderCenter = ((BoxCollider)perkButton.collider).center;
		perkButtonColliderSize = ((BoxCollider)perkButton.collider).size;
		pauseButtonLocalPosition = pauseButton.localPosition;
		pauseButtonLocalScale = pauseButton.localScale;
		pauseButtonColliderCenter = ((BoxCollider)pauseButton.collider).center;
		pauseButtonColliderSize = ((BoxCollider)pauseButton.collider).size;
		rageMeterLocalPosition = rageMeter.localPosition;
		rageMeterLocalScale = rageMeter.localScale;
	}

	public Vector3 ArrowLeftLocalPosition
	{
		get
		{
			// Every property follows this pattern: a read before Awake triggers initialization, so
			// values are available whatever the script execution order.
			if (!initialized)InitializeGUITransforms();
			return arrowLeftLocalPosition;
		}
	}

	public Vector3 ArrowLeftLocalScale
	{
		get
		{
			if (!initialized)InitializeGUITransforms();
			return arrowLeftLocalScale;
		}
	}

	public Vector3 ArrowLeftColliderCenter
	{
		get
		{
			if (!initialized)InitializeGUITransforms();
			return arrowLeftColliderCenter;
		}
	}

	public Vector3 ArrowLeftColliderSize{
		get
		{
			if (!initialized)InitializeGUITransforms();
			return arrowLeftColliderSize;
		}
	}

	public Vector3 ArrowRightLocalPosition
	{
		get
		{
			if (!initialized)InitializeGUITransforms();
			return arrowRightLocalPosition;
		}
	}

	public Vector3 ArrowRightLocalScale
	{
		get
		{
			if (!initialized)InitializeGUITransforms();
			return arrowRightLocalScale;
		}
	}

	public Vector3 ArrowRightColliderCenter
	{
		get
		{
			if (!initialized)InitializeGUITransforms();
			return arrowRightColliderCenter;
		}
	}

	public Vector3 ArrowRightColliderSize
	{
		get
		{
			if (!initialized)InitializeGUITransforms();
			return arrowRightColliderSize;
		}
	}

	/// <summary>
	/// Only a scale is kept for the top-left panel.
	/// </summary>
	public Vector3 TopLeftUILocalScale
	{
		get
		{
			if (!initialized)InitializeGUITransforms();
			return topLeftUILocalScale;
		}
	}

	public Vector3 AttackButtonLocalPosition
	{
		get
		{
			if (!initialized)InitializeGUITransforms();
			return attackButtonLocalPosition;
		}
	}

	public Vector3 AttackButtonLocalScale
	{
		get
		{
			if (!initialized)InitializeGUITransforms();
			return attackButtonLocalScale;
		}
	}

	public Vector3 AttackButtonColliderCenter
	{
		get
		{
			if (!initialized)InitializeGUITransforms();
			return attackButtonColliderCenter;
		}
	}

	public Vector3 AttackButtonColliderSize
	{
		get
		{
			if (!initialized)InitializeGUITransforms();
			return attackButtonColliderSize;
		}
	}

	public Vector3 JumpButtonLocalPosition
	{
		get
		{
			if (!initialized)InitializeGUITransforms();
			return jumpButtonLocalPosition;
		}
	}

	public Vector3 JumpButtonLocalScale
	{
		get
		{
			if (!initialized)InitializeGUITransforms();
			return jumpButtonLocalScale;
		}
	}

	public Vector3 JumpButtonColliderCenter
	{
		get
		{
			if (!initialized)InitializeGUITransforms();
			return jumpButtonColliderCenter;
		}
	}

	public Vector3 JumpButtonColliderSize
	{
		get
		{
			if (!initialized)InitializeGUITransforms();
			return jumpButtonColliderSize;
		}
	}

	public Vector3 PerkButtonLocalPosition
	{
		get
		{
			if (!initialized)InitializeGUITransforms();
			return perkButtonLocalPosition;
		}
	}

	public Vector3 PerkButtonLocalScale
	{
		get
		{
			if (!initialized)InitializeGUITransforms();
			return perkButtonLocalScale;
		}
	}

	public Vector3 PerkButtonColliderCenter
	{
		get
		{
			if (!initialized)InitializeGUITransforms();
			return perkButtonColliderCenter;
		}
	}

	public Vector3 PerkButtonColliderSize
	{
		get
		{
			if (!initialized)InitializeGUITransforms();
			return perkButtonColliderSize;
		}
	}

	public Vector3 PauseButtonLocalPosition
	{
		get
		{
			if (!initialized)InitializeGUITransforms();
			return pauseButtonLocalPosition;
		}
	}

	public Vector3 PauseButtonLocalScale
	{
		get
		{
			if (!initialized)InitializeGUITransforms();
			return pauseButtonLocalScale;
		}
	}

	public Vector3 PauseButtonColliderCenter
	{
		get
		{
			if (!initialized)InitializeGUITransforms();
			return pauseButtonColliderCenter;
		}
	}

	public Vector3 PauseButtonColliderSize
	{
		get
		{
			if (!initialized)InitializeGUITransforms();
			return pauseButtonColliderSize;
		}
	}

	/// <summary>
	/// The rage meter has no collider values, only a position and a scale.
	/// </summary>
	public Vector3 RageMeterLocalPosition
	{
		get
		{
			if (!initialized)InitializeGUITransforms();
			return rageMeterLocalPosition;
		}
	}

	public Vector3 RageMeterLocalScale
	{
		get
		{
			if (!initialized)InitializeGUITransforms();
			return rageMeterLocalScale;
		}
	}
}
