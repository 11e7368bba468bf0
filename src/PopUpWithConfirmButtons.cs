using System;
using UnityEngine;

/// <summary>
/// A pop-up window with a positive (yes) and a negative (no) button.
/// </summary>
public class PopUpWithConfirmButtons : PopUpWindow
{
	public Button buttonPositive;
	public Button buttonNegative;

	EventHandler positiveAction;
	EventHandler negativeAction;

	public void SetPostitiveButtonAction(EventHandler aAction)
	{
		SetButtonAction(buttonPositive, ref positiveAction, aAction);
	}

	public void SetNegativeButtonAction(EventHandler aAction)
	{
		SetButtonAction(buttonNegative, ref negativeAction, aAction);
	}

	public override void ClearAllEvents()
	{
		base.ClearAllEvents();
		SetPostitiveButtonAction(null);
		SetNegativeButtonAction(null);
	}
}
