/*
 * Controls one item of a scroll list. It shows or hides the item's renderers and grows the item
 * when it enters the focus zone. In cover-flow mode it also pushes the item forward on z and turns
 * it, and when the item leaves to either side it shrinks it, pushes it back and turns it.
 * Initialize caches the transform, starting scale and rotation and the child renderers, and most
 * methods rely on those values, so it must run first; Awake calls it. Before starting a tween or z
 * coroutine, the code stops the ones of the same kind so they don't overlap.
 */
using UnityEngine;
using System.Collections;

public class ScrollListItem : MonoBehaviour
{
	public Renderer highlight;
	public Renderer thumbImage;

	public UIScrollList ScrollListParent
	{get;set;}

	public Vector3 localRotationBackward;
	public Vector3 localRotationForward;

	public bool coverFlowBehavior;
	
	Collider buttonCollider;
	
	bool selected = false;
	bool unlocked;
	bool isSelected;
	
	int index;
	
	public TextMesh textMesh;
	Vector3 initialScale;
	Vector3 initialRotation;
	
	/// <summary>
	/// Placeholder edge offsets, (1,0) and (0,1), until FindOuterEdges computes real ones from the
	/// collider.
	/// </summary>
	protected Vector2 topLeftEdge = Vector2.right;
	protected Vector2 bottomRightEdge = Vector2.up;

	bool initialized = false;

	Renderer[] renderers;
	Renderer[] textRenderers;
	Transform xForm;
	
	void Awake()
	{
		// Hide, just in case it's shown from the editor.
		if (highlight)
		{
			highlight.enabled = false;
		}
		
		if (!initialized)
		{
			Initialize();
		}
	}
	
	/// <summary>
	/// Sets a flag if highlight is enabled(only if using button navigation)
	/// </summary>
	public void SetHighlightEnabled(bool value)
	{
		if(highlight)
		{
			// The highlight is turned on only when button navigation is enabled; otherwise it is
			// turned off even when value is true.
			if(value && ConditionalCompile.UseButtonNavigation)
				highlight.enabled = true;
			else
				highlight.enabled = false;				
		}
	}
	
	public void Initialize()
	{
		if (!initialized)
		{
			if (!buttonCollider)
			{
				buttonCollider = collider;
			}
			
			xForm = transform;
			initialScale = xForm.localScale;
			initialRotation = xForm.localEulerAngles;
			
			// The true argument includes inactive children, so renderers under disabled objects
			// are still switched by Show and Hide.
			renderers = gameObject.GetComponentsInChildren<Renderer>(true);
			if (textMesh)
			{
				textRenderers = textMesh.GetComponentsInChildren<Renderer>(true);
			}
			// Set once, so later calls keep the first captured scale and rotation rather than
			// values caught in the middle of a tween.
			initialized = true;
		}
	}
	
	public static int lastButtonPressedAt = 0;
	
	void SetTextEnabled(bool value)
	{
		if (textMesh)
		{
			if (value)
			{
				foreach (Renderer r in textRenderers)
				{
					r.enabled = true;
				}
			}
			else
			{
				foreach (Renderer r in textRenderers)
				{
					r.enabled = false;
				}
			}
		}
	}

	public void Show()
	{
		foreach(Renderer r in renderers)
		{
			// Dont show the highlight on a Show...
			if(r != highlight)
				r.enabled = true;
		}
		if (coverFlowBehavior)
		{
			if (!selected)
			{
				// Unselected cover-flow items sit at z 0 with their text hidden; the selected item
				// shows its text and moves forward.
				xForm.localPosition = new Vector3(xForm.localPosition.x, xForm.localPosition.y, 0.0f);
				SetTextEnabled(false);
			}
			else
			{
				SetTextEnabled(true);
				MoveForward();
			}
		}
	}
	
	public void Hide()
	{
		foreach(Renderer r in renderers)
		{
			r.enabled = false;
		}
	}
	
	public void FindOuterEdges()
	{
		if (!buttonCollider)
		{
			buttonCollider = collider;
		}
		
		// Offsets of the collider's world bounds from the pivot: bounds x from 1 to 3 with the
		// pivot at x 2 give -1 for the left edge and 1 for the right.
		topLeftEdge = new Vector2(buttonCollider.bounds.min.x - transform.position.x, 
		                          buttonCollider.bounds.max.y - transform.position.y);
		bottomRightEdge = new Vector2(buttonCollider.bounds.max.x - transform.position.x, 
		                              buttonCollider.bounds.min.y - transform.position.y);
	}

	public virtual void OnEnterFocusZone()
	{
		// Both scale tweens are stopped so an unfinished shrink cannot fight the grow to 1.2 times
		// the starting scale over 0.5 seconds.
		iTween.StopByName(gameObject, "scaleUp");
		iTween.StopByName(gameObject, "scaleDown");
		gameObject.ScaleTo((initialScale * 1.2f), 0.5f, 0.0f, EaseType.easeOutExpo, "scaleUp");
		
		if (coverFlowBehavior)
		{
			MoveForward();
			RotateTo(initialRotation);
		}
		
		if (textMesh)
		{
			textMesh.gameObject.SetActive(true);
		}
	}

	void ScaleDownToOriginalScale()
	{
		iTween.StopByName(gameObject, "scaleUp");
		iTween.StopByName(gameObject, "scaleDown");
		gameObject.ScaleTo(initialScale, 0.5f, 0.0f, EaseType.easeOutExpo, "scaleDown");
	}
	
	void RotateTo(Vector3 targetRotation)
	{
		iTween.StopByName(gameObject, "rotateTo");
		gameObject.RotateTo(targetRotation, 0.5f, 0.0f, EaseType.easeOutExpo, "rotateTo");
	}
	
	void MoveBack()
	{
		// Coroutines cannot run on an inactive object, so in that case the z position is set at
		// once instead.
		if (this.gameObject.activeInHierarchy)
		{
			StopCoroutine("MoveForwardCR");
			StopCoroutine("MoveBackCR");
			StartCoroutine("MoveBackCR");
		}
		else
		{
			xForm.localPosition = new Vector3(xForm.localPosition.x, xForm.localPosition.y, 0.0f);
		}
	}
	
	void MoveForward()
	{
		if (this.gameObject.activeInHierarchy)
		{
			StopCoroutine("MoveForwardCR");
			StopCoroutine("MoveBackCR");
			StartCoroutine("MoveForwardCR");
		}
		else
		{
			xForm.localPosition = new Vector3(xForm.localPosition.x, xForm.localPosition.y, -2.0f);
		}
	}
	
	public void OnExitFocusZoneLeft()
	{
		ScaleDownToOriginalScale();
	
		
		if (coverFlowBehavior)
		{
			MoveBack();
			RotateTo(localRotationBackward);
		}
		
		if (textMesh)
		{
			textMesh.gameObject.SetActive(false);
		}
	}
	
	IEnumerator MoveForwardCR()
	{
		float timer = 0.2f;
		
		while (timer > 0.0f)
		{
			// t falls from 1 to 0 with the timer, so z moves from 0 toward -1.5 over 0.2 seconds;
			// at timer 0.1, t is 0.5 and z is -0.75. The loop stops once the timer passes zero, so
			// the last frame can leave z slightly short of -1.5.
			xForm.localPosition = Vector3.Lerp(new Vector3(xForm.localPosition.x, xForm.localPosition.y, -1.5f), 
			                                   new Vector3(xForm.localPosition.x,  xForm.localPosition.y, 0.0f), 
			                                   timer/0.2f);
			timer -= Time.deltaTime;
			yield return null;
		}
	}
	
	IEnumerator MoveBackCR()
	{
		float timer = 0.2f;
		
		while (timer > 0.0f)
		{
			// The reverse of MoveForwardCR: z goes from -1.5 toward 0 over 0.2 seconds.
			xForm.localPosition = Vector3.Lerp(new Vector3(xForm.localPosition.x, xForm.localPosition.y, 0.0f), 
			                                   new Vector3(xForm.localPosition.x,  xForm.localPosition.y,  - 1.5f), 
			                                   timer/0.2f);
			timer -= Time.deltaTime;
			yield return null;
		}
	}
	
	public void OnExitFocusZoneRight()
	{
		ScaleDownToOriginalScale();
		
		
		if (coverFlowBehavior)
		{
			MoveBack();
			RotateTo(localRotationForward);
		}
		
		if (textMesh)
		{
			textMesh.gameObject.SetActive(false);
		}
	}

	public bool CheckIfClicked(Collider hitCollider)
	{
		// A hit counts only if it is this item's own collider, the one cached by Initialize or
		// FindOuterEdges.
		if (hitCollider == buttonCollider)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	public bool ControlIsEnabled
	{
		get
		{
			return isControlEnabled;
		}
		set
		{
			isControlEnabled = value;
		}
	}
	bool isControlEnabled = true;
	
	public UnityEngine.Vector3 InitialScale{
		get{
			return initialScale;
		}
	}
	
	public TextMesh ItemTextMesh{
		get{
			// Found lazily among the children when unassigned; the text renderers are refreshed
			// with it, so SetTextEnabled switches the same mesh's renderers.
			if( textMesh == null)
			{
				textMesh = GetComponentInChildren<TextMesh>();
				if (textMesh)
				{
					textRenderers = textMesh.GetComponentsInChildren<Renderer>(true);
				}
			}
			
			return textMesh;
		}
	}
	
	public Vector2 TopLeftEdge
	{
		get
		{
			return topLeftEdge;
		}
	}
	
	public Vector2 BottomRightEdge
	{
		get
		{
			return bottomRightEdge;
		}
	}
	
	public bool Selected
	{
		get{
			return selected;
		}
		set
		{
			selected = value;
		}
	}
	
	
	public int Index
	{
		get
		{
			return index;
		}
		set
		{
			index = value;
		}
	}
	
	public void ChangeScaleTo(float percent)
	{
		// Scales relative to the size captured by Initialize, so 0.5 gives half of it. Initialize
		// must have run first because it sets xForm.
		xForm.localScale = initialScale * percent;
	}
	
	public void ChangeScaleTo(UnityEngine.Vector3 aNewScale)
	{
		xForm.localScale = aNewScale;
	}
	
	public void MoveOnZ(float to){
		xForm.localPosition = new Vector3(xForm.localPosition.x, xForm.localPosition.y,to);
	}
}
