/*
 * Turns screen touches, polled keys and arrow-key focus into a click event for one on-screen
 * element. Each frame, Update skips all input once any button has clicked in that frame. Otherwise
 * it tests touches that began against a cached pixel rect and fires, optionally after a
 * shrink-and-restore animation. Focus is shared through the static focusedButton and
 * oldFocusedButton: selecting a button deselects the previous holder, and disabling the focused
 * button hands focus back. Start must run before arrow navigation, because it builds the neighbour
 * map and computes the rect unless manualInit is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Button : MonoBehaviour {
	
	/// <summary>
	/// Frame number of the latest click, or press that starts a click animation, by any button;
	/// buttons updated later in that same frame skip their input, so one touch cannot click two
	/// stacked buttons.
	/// </summary>
	public static int lastButtonPressedAt;
		
	public  AudioClip clickSound;
	
	// for aspect ratios other than 3:2 we should exclude buttons that could cause overlap in touch input
	public List<Button> excludeButtons;

	public static Button focusedButton = null;
	public static Button oldFocusedButton = null;

	protected Dictionary<KeyCode, List<Button>> neighbours;

	// set as selected focused when enabled
	public bool setSelectedOnEnable;
	/// <summary>
	/// When true, Start leaves the rect all zero, which contains no touch, until
	/// ButtonPixelBoundaries or SetButtonBoundaries supplies one.
	/// </summary>
	public bool manualInit;
	public Renderer highlight;

	protected bool selected;

	// button physical boundaries with respect to the screen in screen pixel units
	private Rect buttonPixelBoundaries;
	public Rect ButtonPixelBoundaries
	{
		get
		{
			return buttonPixelBoundaries;
		}
		set
		{
			buttonPixelBoundaries = value;
		}
	}

	public List<Button> leftNeighbours;
	public List<Button> rightNeighbours;
	public List<Button> upNeighbours;
	public List<Button> downNeighbours;

	public List<KeyCode> pollForKeys;

	private TextMesh textMesh;
	/// <summary>
	/// A miss is not cached, so the child search repeats on every access until a TextMesh exists.
	/// </summary>
	public virtual TextMesh buttonText
	{
		get
		{
			if(textMesh == null)
			{
				GetTextMeshInChildren(this.transform);
			}
			return textMesh;
		}
	}

	/// <summary>
	/// Stops at a transform that has a TextMesh, otherwise recurses into every child; later matches
	/// overwrite earlier ones, so among sibling branches the last one found wins.
	/// </summary>
	private void GetTextMeshInChildren(Transform t)
	{
		TextMesh ownTextMesh = t.GetComponent<TextMesh>();

		if(ownTextMesh != null)
		{
			textMesh = ownTextMesh;
		}
		else
		{
			for (int i = 0; i < t.childCount; i++) 
			{
				GetTextMeshInChildren(t.GetChild(i));
			}
		}
	}

	/// <summary>
	/// A BoxCollider is added when missing so there are bounds to project. The first camera whose
	/// culling mask has this layer's bit is used: layer 8 gives 1&lt;&lt;8 = 256, so a camera whose
	/// mask includes 256 qualifies.
	/// </summary>
	public void ComputeRectangleBoundaries()
	{
		if(collider == null)
		{
			gameObject.AddComponent<BoxCollider>();
		}

		Camera[] allCameras = Camera.allCameras;

		foreach(Camera c in allCameras)
		{
			if((c.cullingMask & (1<<gameObject.layer)) != 0)
			{
				cameraUsed = c;
				break;
			}
		}

		if(cameraUsed == null)
		{
			DebugMuffin.LogWarning("Rendering camera not found , falling back to main camera," + gameObject.name);
			cameraUsed = Camera.main;
		}

		buttonPixelBoundaries = cameraUsed.ColliderRectangleBoundaries(collider);
	}

	protected virtual void Start()
	{
		neighbours = new Dictionary<KeyCode, List<Button>>
		{
			{KeyCode.DownArrow, downNeighbours},
			{KeyCode.UpArrow, upNeighbours},
			{KeyCode.RightArrow, rightNeighbours},
			{KeyCode.LeftArrow, leftNeighbours}
		};

		if(!manualInit)
		{
			ComputeRectangleBoundaries();
		}
		UpdateAppearanceBasedOnSelected();

		// Captured here so the press animation always returns to this scale.
		initialLocalScale = this.transform.localScale;
	}

	public void ButtonClicked()
	{
		lastButtonPressedAt = Time.frameCount;
		OnClickInternal();
	}

	/// <summary>
	/// An active excluded button's rect wins over this one, and an open blocking popup disables
	/// every button not on the GUI_UnlockPopUp layer; only then is the own rect tested.
	/// </summary>
	private bool InsideBoundaries(Vector2 aPosition)
	{
		// exclude buttons is there to make sure that buttons in the middle of the screen are clicked also on non 3:2 aspect ratios
		foreach(Button b in excludeButtons)
		{
			if(b != null && b.gameObject.activeInHierarchy)
			{
				Rect excludedRect = b.ButtonPixelBoundaries;
				if(excludedRect.Contains(aPosition))
				{
					return false;
				}
			}
		}
		
		if(GamePlayController.Exists() &&
		   (this.gameObject.layer != LayerMask.NameToLayer("GUI_UnlockPopUp")) &&
		   (GamePlayController.Instance.popUpSystem.BlockButtons))
		{
			return false;
		}

		if(ButtonPixelBoundaries.Contains(aPosition))
		{
			return true;
		}

		return false;
	}
	
	public float scaleFactor = 0.9f;
	public float scaleTime = 0.2f;
	public bool scaleAnimation = true;
	
	/// <summary>
	/// Resets the scale first, so a second press during the animation restarts from the original
	/// size instead of shrinking further. The click fires only after both steps, 0.18 s in all.
	/// </summary>
	private IEnumerator ScaleUpDownAndExecute()
	{	
		transform.localScale = initialLocalScale;
		scaling = true;
		gameObject.ScaleTo(transform.localScale*scaleFactor, 0.1f, EaseType.easeOutSine, true);
		yield return StartCoroutine(MonoBehaviourExtensions.RealWaitForSeconds(0.1f));
		gameObject.ScaleTo(initialLocalScale, 0.08f, EaseType.easeInSine, true);
		yield return StartCoroutine(MonoBehaviourExtensions.RealWaitForSeconds(0.08f));
		
		scaling = false;
		transform.localScale = initialLocalScale;
		ButtonClicked();
	}
	
	public virtual void UpdateTouch()
	{	
		// Each touch that begins inside the rect fires separately, so two fingers in one frame
		// give two clicks.
		foreach(TouchGUI touch in InputGUI.touches)
		{
			if(scaleAnimation)
			{
				if(touch.phase == TouchPhase.Began && InsideBoundaries(touch.position))
				{
					// Scale up/down and then execute code; the frame guard is set now, not after the delay
					lastButtonPressedAt = Time.frameCount;
					StartCoroutine(ScaleUpDownAndExecute());
				}
			}
			else
			{
				if(touch.phase == TouchPhase.Began && InsideBoundaries(touch.position))
				{
					ButtonClicked();
				}
			}
		}
	}
	
	/// <summary>
	/// At most one polled key fires per frame because of the break; arrow and Return handling
	/// applies only to the selected button.
	/// </summary>
	public virtual void UpdateKeys()
	{	
		foreach(KeyCode key in pollForKeys)
		{
			if(InputPoller.GetKeyDown(key))
			{
				ButtonClicked();
				break;
			}
		}
		
		if(selected)
		{
			KeyCode arrow = InputGUI.ArrowPressed;
			
			if(arrow != KeyCode.None)
			{
				if(arrow == KeyCode.Return)
				{
					ButtonClicked();
				}
				else
				{
					Button nextButton = GetNeighbour(arrow);
					
					if(nextButton != null)
					{					
						StartCoroutine(SetNextSelectedAndDeselectCurrent(nextButton));
					}
				}
			}
		}
	}

	// setting selected on next button using a coroutine to prevent the two touchesbeing very close together
	// this messes up text setting, in this case some text disappears
	protected IEnumerator SetNextSelectedAndDeselectCurrent(Button next)
	{
		Selected = false;
		// Waiting a frame keeps the next button from seeing this frame's arrow press in its own
		// UpdateKeys and moving focus again.
		yield return null;
		focusedButton = next;
		next.Selected = true;
	}

	/// <summary>
	/// The sound plays only when something subscribes to clicked; with no subscriber a click does
	/// nothing.
	/// </summary>
	protected virtual void OnClickInternal()
	{
		if(clicked != null)
		{
			if(clickSound)
			{
				AudioUtils.PlayClipAtPoint(clickSound, this.transform.position);
			}
			clicked(this, EventArgs.Empty);
		}
	}

	public void SetButtonBoundaries(Rect rect)
	{
		buttonPixelBoundaries = rect;
	}

	/// <summary>
	/// Returns null for an empty list or when no entry is both non-null and active.
	/// </summary>
	private Button GetFirstActiveButton(List<Button> aList)
	{
		for(int i=0; i < aList.Count; i++)
		{
			if(aList[i] != null && aList[i].gameObject.activeInHierarchy)
			{
				return aList[i];
			}
		}

		return null;
	}

	/// <summary>
	/// pressedKey must be one of the four arrow keys mapped in Start.
	/// </summary>
	internal Button GetNeighbour(KeyCode pressedKey)
	{
		List<Button> entry = neighbours[pressedKey];
		return GetFirstActiveButton(entry);
	}
	Vector3 initialLocalScale;
	
	bool scaling;
	
	public event EventHandler clicked;
	
	/// <summary>
	/// Setting false only hides the highlight and leaves focusedButton pointing here; setting true
	/// records the previous holder in oldFocusedButton and deselects it.
	/// </summary>
	public bool Selected
	{
		set
		{
			selected = value;
			UpdateAppearanceBasedOnSelected();

			if(selected )
			{
				if(focusedButton != this)
				{
					if(focusedButton != null && focusedButton != this)
					{
						oldFocusedButton = focusedButton;
						focusedButton.Selected = false;
					}
					focusedButton = this;
				}
			}
		}
		get
		{
			return selected;
		}
	}
	
	public virtual void UpdateAppearanceBasedOnSelected()
	{
		bool enableModel = selected;

		// The highlight stays hidden whenever button navigation is off, even on a selected button.
		if(!ConditionalCompile.UseButtonNavigation)
		{
			enableModel = false;
		}

		if(highlight)
		{
			highlight.enabled = enableModel;
		}
	}
	
	void OnEnable()
	{
		// Keeps an earlier selection across disable and enable, or applies setSelectedOnEnable.
		Selected = setSelectedOnEnable || selected;
	}

	void OnDisable()
	{
		// Focus returns to the previous holder before this button deselects itself, and that
		// deselection does not change focusedButton again.
		if(focusedButton == this && oldFocusedButton != null)
		{
			focusedButton = oldFocusedButton;
			oldFocusedButton.Selected = true;
		}
		Selected = false;
	}
	
	private Camera cameraUsed;
	
	private void Update()
	{
		if(lastButtonPressedAt != Time.frameCount)
		{
			UpdateTouch();
			
			if(ConditionalCompile.UseButtonNavigation)
			{
				UpdateKeys();
			}
		}
	}
}
