using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A horizontal list of ScrollListItems (the list's direct children, in child order, plus those made by
/// CreateItem), laid out itemSpacing apart. ScrollPosition runs from 0 (first item at the list's centre)
/// to 1 (last item there); the item at the centre is the selected one, in the focus zone. A change of it
/// raises selectedItemChanged with the new item as sender while SelectedItem is still the old one. With
/// touchScroll a drag scrolls the list and a tap on an item brings it to the centre; either comes to rest
/// on an item.
/// </summary>
public class UIScrollList : MonoBehaviour
{
	const float DRAG_THRESHOLD_PIXELS = 10f;
	const float SNAP_SPEED = 10f;

	public float itemSpacing = 2f;
	public bool touchScroll = true;

	public event EventHandler selectedItemChanged;

	List<ScrollListItem> items;
	ScrollListItem selectedItem;
	float scrollPosition;

	float snapTarget = -1f;
	float lastRealTime;

	bool dragging;
	bool dragMoved;
	float dragStartX;
	float dragStartPosition;
	ScrollListItem touchedItem;
	Camera listCamera;

	void Awake()
	{
		Init();
	}

	void Init()
	{
		if (items != null)
		{
			return;
		}
		items = new List<ScrollListItem>();
		for (int i = 0; i < transform.childCount; i++)
		{
			ScrollListItem item = transform.GetChild(i).GetComponent<ScrollListItem>();
			if (item != null)
			{
				SetUpItem(item);
				items.Add(item);
			}
		}
		Reindex();
		Layout();
		Focus(true, false);
	}

	void SetUpItem(ScrollListItem aItem)
	{
		aItem.Initialize();
		aItem.ScrollListParent = this;
		aItem.Show();
	}

	void Reindex()
	{
		for (int i = 0; i < items.Count; i++)
		{
			items[i].Index = i;
		}
	}

	public int Count
	{
		get
		{
			Init();
			return items.Count;
		}
	}

	public ScrollListItem GetItem(int index)
	{
		Init();
		return items[index];
	}

	public ScrollListItem SelectedItem
	{
		get
		{
			Init();
			return selectedItem;
		}
	}

	public float ScrollPosition
	{
		get
		{
			return scrollPosition;
		}
		set
		{
			Init();
			snapTarget = -1f;
			SetPosition(value);
		}
	}

	public void ScrollToItemNumber(int index)
	{
		ScrollPosition = ItemPosition(index);
	}

	/// <summary>
	/// Puts every item back into its focus state and raises selectedItemChanged for the selected one.
	/// </summary>
	public void ResetFocusedItem()
	{
		Init();
		Focus(true, true);
	}

	/// <summary>
	/// Makes an item from aPrefab with aText and the aThumb material and inserts it at aPosition.
	/// </summary>
	public void CreateItem(GameObject aPrefab, int aPosition, string aText, Material aThumb)
	{
		Init();
		GameObject newObject = (GameObject)Instantiate(aPrefab);
		Transform xForm = newObject.transform;
		xForm.parent = transform;
		xForm.localPosition = Vector3.zero;
		xForm.localRotation = aPrefab.transform.localRotation;
		xForm.localScale = aPrefab.transform.localScale;

		ScrollListItem item = newObject.GetComponent<ScrollListItem>();
		SetUpItem(item);
		item.ItemTextMesh.SetText(aText);
		item.thumbImage.material = aThumb;

		items.Insert(aPosition, item);
		Reindex();
		Layout();
		Focus(false, true);
	}

	float ItemPosition(int index)
	{
		return items.Count > 1 ? (float)Mathf.Clamp(index, 0, items.Count - 1) / (items.Count - 1) : 0f;
	}

	void SetPosition(float aPosition)
	{
		scrollPosition = Mathf.Clamp01(aPosition);
		Layout();
		Focus(false, true);
	}

	void Layout()
	{
		float offset = scrollPosition * Mathf.Max(0, items.Count - 1);
		for (int i = 0; i < items.Count; i++)
		{
			Transform xForm = items[i].transform;
			Vector3 localPosition = xForm.localPosition;
			localPosition.x = (i - offset) * itemSpacing;
			xForm.localPosition = localPosition;
		}
	}

	void Focus(bool resetAll, bool raiseEvent)
	{
		ScrollListItem newItem = items.Count == 0 ? null : items[Mathf.RoundToInt(scrollPosition * (items.Count - 1))];
		if (newItem == selectedItem && !resetAll)
		{
			return;
		}

		foreach (ScrollListItem item in items)
		{
			if (item != newItem && (resetAll || item == selectedItem))
			{
				item.Selected = false;
				if (item.Index < newItem.Index)
				{
					item.OnExitFocusZoneLeft();
				}
				else
				{
					item.OnExitFocusZoneRight();
				}
			}
		}

		if (newItem != null)
		{
			newItem.Selected = true;
			newItem.OnEnterFocusZone();
			if (raiseEvent && selectedItemChanged != null)
			{
				selectedItemChanged(newItem, EventArgs.Empty);
			}
		}
		selectedItem = newItem;
	}

	void Update()
	{
		// Real time, so the list also moves in the pause menu, where the game time stands still.
		float deltaTime = Time.realtimeSinceStartup - lastRealTime;
		lastRealTime = Time.realtimeSinceStartup;

		if (touchScroll)
		{
			UpdateTouch();
		}

		if (snapTarget >= 0f)
		{
			if (Mathf.Abs(snapTarget - scrollPosition) < 0.001f)
			{
				SetPosition(snapTarget);
				snapTarget = -1f;
			}
			else
			{
				SetPosition(Mathf.Lerp(scrollPosition, snapTarget, Mathf.Min(1f, deltaTime * SNAP_SPEED)));
			}
		}
	}

	void UpdateTouch()
	{
		if (listCamera == null)
		{
			listCamera = InputManager.CameraForLayer(gameObject.layer);
		}

		foreach (TouchGUI touch in InputGUI.touches)
		{
			switch (touch.phase)
			{
			case TouchPhase.Began:
				touchedItem = ItemAt(touch.position);
				if (touchedItem != null)
				{
					dragging = true;
					dragMoved = false;
					dragStartX = touch.position.x;
					dragStartPosition = scrollPosition;
					snapTarget = -1f;
				}
				break;

			case TouchPhase.Moved:
			case TouchPhase.Stationary:
				if (dragging && items.Count > 1)
				{
					float dragPixels = touch.position.x - dragStartX;
					if (Mathf.Abs(dragPixels) > DRAG_THRESHOLD_PIXELS)
					{
						dragMoved = true;
					}
					if (dragMoved)
					{
						SetPosition(dragStartPosition - dragPixels / (PixelsPerItem() * (items.Count - 1)));
					}
				}
				break;

			case TouchPhase.Ended:
			case TouchPhase.Canceled:
				if (dragging)
				{
					dragging = false;
					snapTarget = ItemPosition(dragMoved ? Mathf.RoundToInt(scrollPosition * (items.Count - 1)) : touchedItem.Index);
				}
				break;
			}
		}
	}

	ScrollListItem ItemAt(Vector2 aScreenPosition)
	{
		foreach (ScrollListItem item in items)
		{
			if (item.gameObject.activeInHierarchy && item.collider != null
				&& InputManager.TranslateButtonPoz(item.collider, listCamera).Contains(aScreenPosition))
			{
				return item;
			}
		}
		return null;
	}

	float PixelsPerItem()
	{
		Vector3 from = listCamera.WorldToScreenPoint(transform.position);
		Vector3 to = listCamera.WorldToScreenPoint(transform.TransformPoint(Vector3.right * itemSpacing));
		return Mathf.Abs(to.x - from.x);
	}
}
