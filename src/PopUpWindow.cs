using System;
using UnityEngine;

/// <summary>
/// A pop-up window: title and message texts and a background button that covers the window (a click
/// anywhere on it runs the background action). The optional parts show what some messages carry: a
/// thumbnail, a logo, a row of stars and a set of pictures of which one is shown.
/// </summary>
public class PopUpWindow : MonoBehaviour
{
	public TextMesh textTitle;
	public TextMesh textMessage;
	public Button buttonBackground;

	public Renderer thumb;
	public Renderer logo;
	public Renderer[] stars;
	public GameObject[] images;

	EventHandler backgroundAction;
	Vector3 shownScale;

	void Awake()
	{
		shownScale = transform.localScale;
	}

	// A window faded out by scaling to zero comes back at its size.
	void OnEnable()
	{
		transform.localScale = shownScale;
	}

	public void SetTitle(string aTitle)
	{
		textTitle.SetText(aTitle);
	}

	public void SetMessage(string aMessage)
	{
		textMessage.SetText(aMessage);
	}

	public void SetBackGroundButtonAction(EventHandler aAction)
	{
		SetButtonAction(buttonBackground, ref backgroundAction, aAction);
	}

	public void SetThumb(Renderer aRenderer, Texture aTexture)
	{
		aRenderer.enabled = aTexture != null;
		if (aTexture != null)
		{
			aRenderer.material.mainTexture = aTexture;
		}
	}

	public void ShowStars(int count)
	{
		for (int i = 0; i < stars.Length; i++)
		{
			stars[i].enabled = i < count;
		}
	}

	public void ShowImage(int index)
	{
		for (int i = 0; i < images.Length; i++)
		{
			images[i].SetActive(i == index);
		}
	}

	/// <summary>
	/// Takes every action off the window's buttons, so a window on its way out cannot be clicked again.
	/// </summary>
	public virtual void ClearAllEvents()
	{
		SetBackGroundButtonAction(null);
	}

	/// <summary>
	/// The button runs only aAction: the action set before is taken off it.
	/// </summary>
	protected static void SetButtonAction(Button aButton, ref EventHandler current, EventHandler aAction)
	{
		if (current != null)
		{
			aButton.clicked -= current;
		}
		current = aAction;
		if (aAction != null)
		{
			aButton.clicked += aAction;
		}
	}
}
