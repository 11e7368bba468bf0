using System;
using UnityEngine;

/// <summary>
/// A question to put in a PopUpWithConfirmButtons window: title, description and what the yes and no
/// buttons do (a click on the background counts as no).
/// </summary>
public class PopUpMessageWithConfirmButtons
{
	public string title;
	public string description;
	public EventHandler onPositiveButtonPressed;
	public EventHandler onNegativeButtonPressed;
	public PopUpWithConfirmButtons popUpWindow;
	public AudioClip soundAppear;

	public void Show()
	{
		popUpWindow.SetTitle(title);
		popUpWindow.SetMessage(description);
		popUpWindow.SetPostitiveButtonAction(onPositiveButtonPressed);
		popUpWindow.SetNegativeButtonAction(onNegativeButtonPressed);
		popUpWindow.SetBackGroundButtonAction(onNegativeButtonPressed);
		popUpWindow.gameObject.SetActive(true);

		if (soundAppear)
		{
			AudioUtils.PlayClipAtPoint(soundAppear, popUpWindow.transform.position);
		}
	}

	public void Hide()
	{
		popUpWindow.ClearAllEvents();
		popUpWindow.gameObject.SetActive(false);
	}
}
