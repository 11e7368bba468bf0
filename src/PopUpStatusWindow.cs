using System;
using UnityEngine;

/// <summary>
/// A status window shown while waiting (for a peer, for data); its button gives up and disconnects.
/// </summary>
public class PopUpStatusWindow : PopUpWindow
{
	public Button buttonForceDisconnect;

	EventHandler forceDisconnectAction;

	public void SetForceDisconnectButtonAction(EventHandler aAction)
	{
		SetButtonAction(buttonForceDisconnect, ref forceDisconnectAction, aAction);
	}

	public void SetActive(bool aValue)
	{
		gameObject.SetActive(aValue);
	}
}
