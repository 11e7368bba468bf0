using UnityEngine;

/// <summary>
/// A button of the controls menu: a touch (or click) that begins on its collider, as seen by the camera
/// that draws its layer, raises OnButtonClick. OnClick is the same click sent as a message.
/// </summary>
public class GameButton : MonoBehaviour
{
	public delegate void ClickEventHandler(GameButton sender);

	public event ClickEventHandler OnButtonClick;

	void Update()
	{
		foreach (TouchGUI touch in InputGUI.touches)
		{
			if (touch.phase == TouchPhase.Began
				&& InputManager.TranslateButtonPoz(collider, InputManager.CameraForLayer(gameObject.layer)).Contains(touch.position))
			{
				OnClick();
				break;
			}
		}
	}

	void OnClick()
	{
		if (OnButtonClick != null)
		{
			OnButtonClick(this);
		}
	}
}
