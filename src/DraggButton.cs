using UnityEngine;

/// <summary>
/// An on-screen control button in the layout editor. A touch that begins on it drags it; when let go on
/// top of another DraggButton (the others or the illegal zone) it jumps back to its last good position,
/// else that position becomes the good one. The extents are the local box its collider may fill once
/// neighbours have clipped it (GUILayoutCreator).
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class DraggButton : MonoBehaviour
{
	Vector3 goodPosition;
	Vector3 minExtends;
	Vector3 maxExtends;

	bool dragging;
	Vector3 dragOffset;
	Camera dragCamera;

	public Vector3 GoodPosition
	{
		get
		{
			return goodPosition;
		}
		set
		{
			goodPosition = value;
		}
	}

	public Vector3 MinExtends
	{
		get
		{
			return minExtends;
		}
		set
		{
			minExtends = value;
		}
	}

	public Vector3 MaxExtends
	{
		get
		{
			return maxExtends;
		}
		set
		{
			maxExtends = value;
		}
	}

	public Collider ButtonCollider
	{
		get
		{
			return collider;
		}
	}

	void Start()
	{
		goodPosition = transform.localPosition;
	}

	/// <summary>
	/// The extents become the collider's own box.
	/// </summary>
	public void ResetExtends()
	{
		BoxCollider box = (BoxCollider)collider;
		minExtends = box.center - box.size * 0.5f;
		maxExtends = box.center + box.size * 0.5f;
	}

	/// <summary>
	/// The collider fills the extents, but stays at least the minimum size a button had at its default
	/// scale (GConst.GUI_MIN_COL_SIZE at defaultLocalScale).
	/// </summary>
	public void CreateColliderAfterExtends(Vector3 defaultLocalScale)
	{
		BoxCollider box = (BoxCollider)collider;
		Vector3 minimumSize = GConst.GUI_MIN_COL_SIZE * (defaultLocalScale.x / transform.localScale.x);
		box.center = (minExtends + maxExtends) * 0.5f;
		box.size = Vector3.Max(maxExtends - minExtends, minimumSize);
	}

	void Update()
	{
		foreach (TouchGUI touch in InputGUI.touches)
		{
			switch (touch.phase)
			{
			case TouchPhase.Began:
				dragCamera = InputManager.CameraForLayer(gameObject.layer);
				if (InputManager.TranslateButtonPoz(collider, dragCamera).Contains(touch.position))
				{
					dragging = true;
					dragOffset = transform.position - TouchToWorld(touch.position);
				}
				break;

			case TouchPhase.Moved:
			case TouchPhase.Stationary:
				if (dragging)
				{
					transform.position = TouchToWorld(touch.position) + dragOffset;
				}
				break;

			case TouchPhase.Ended:
			case TouchPhase.Canceled:
				if (dragging)
				{
					dragging = false;
					if (OverlapsOtherButton())
					{
						transform.localPosition = goodPosition;
					}
					else
					{
						goodPosition = transform.localPosition;
					}
				}
				break;
			}
		}
	}

	Vector3 TouchToWorld(Vector2 aScreenPosition)
	{
		float depth = dragCamera.WorldToScreenPoint(transform.position).z;
		return dragCamera.ScreenToWorldPoint(new Vector3(aScreenPosition.x, aScreenPosition.y, depth));
	}

	bool OverlapsOtherButton()
	{
		foreach (DraggButton other in FindObjectsOfType(typeof(DraggButton)))
		{
			if (other != this && collider.bounds.Intersects(other.collider.bounds))
			{
				return true;
			}
		}
		return false;
	}
}
