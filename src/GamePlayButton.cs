/*
 * Screen-space game button that restores a saved viewport position and raises press events, either
 * from the input button named like its GameObject or from touches inside its pixel rectangle.
 * OnEnable positions it through SetPosition, which also caches the rectangle that UpdateTouch
 * tests against. Update hands each frame to ConditionalCompile with this button. UpdatePC and
 * UpdateTouch share pressingButton, so onFinishedPressingButton fires once when a hold ends.
 * Events pass a null sender and null args.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

[AddComponentMenu("Game Specific/Game/Game Play Button")]
[DisallowMultipleComponent]
public class GamePlayButton : MonoBehaviour
{
	private bool pressingButton;
	private string inputName;
	private Rect buttonPixelBoundaries;

	private Transform xForm;

	public event EventHandler onButtonPressed;

	public event EventHandler onButtonPressedBegin;

	public event EventHandler onFinishedPressingButton;

	private void Awake()
	{
		xForm = transform;
	}

	private void Start()
	{
		inputName = name;
	}

	private void OnEnable()
	{
		SetPosition();
	}

	public void SetPosition()
	{
		Vector3 viewportPosition = Camera.main.WorldToViewportPoint(xForm.position);
		Vector2 savedViewportPosition;
		// Saved viewport coordinates are keyed by the GameObject name plus _X or _Y, and the
		// current viewport position is the default when nothing is stored.
		savedViewportPosition.x = PrefsWriter.GetValue(name + "_X", viewportPosition.x);
		savedViewportPosition.y = PrefsWriter.GetValue(name + "_Y", viewportPosition.y);

		// Depth is the object z minus the camera z: with the camera at z -10 and the button at z 0
		// the depth is 10, so an unrotated camera leaves the button at z 0.
		transform.position = Camera.main.ViewportToWorldPoint(new Vector3(savedViewportPosition.x, savedViewportPosition.y, -Camera.main.transform.position.z + xForm.position.z));

		buttonPixelBoundaries = InputManager.TranslateButtonPoz(collider, Camera.main);
	}

	private void Update()
	{
		ConditionalCompile.UpdateGamePlayButton(this);
	}
	public bool UpdatePC()
	{
		bool buttonPressed = false;
		// Hold tracking runs only when both hold events have subscribers. The method returns true
		// on any frame the button is held or goes down.
		if (onButtonPressed != null && onFinishedPressingButton != null)
		{
			if (Input.GetButton(inputName))
			{
				onButtonPressed(null, null);
				pressingButton = true;
				buttonPressed = true;
			}
			else if (pressingButton)
			{
				pressingButton = false;
				onFinishedPressingButton(null, null);
			}
		}
		if (onButtonPressedBegin != null && Input.GetButtonDown(inputName) && onButtonPressedBegin != null)
		{
			onButtonPressedBegin(null, null);
			buttonPressed = true;
		}

		return buttonPressed;
	}

	public void UpdateTouch()
	{
		// if touch input exists
		if (InputGUI.touches.Count > 0)
		{
			// iterate through each touch
			foreach (TouchGUI touch in InputGUI.touches)
			{
				// if touch is on the button
				if (buttonPixelBoundaries.Contains(touch.position))
				{
					// A touch that slides off the rectangle while still down raises nothing, and
					// pressingButton stays set until a touch ends on the button or all touches are
					// gone.
					switch (touch.phase)
					{
						// if the touch just started on button
						case TouchPhase.Began:
							if (onButtonPressedBegin != null)
							{
								onButtonPressedBegin(null, null);
							}
							break;
						// if the touch just finished on button
						case TouchPhase.Ended:
						case TouchPhase.Canceled:
							if (onFinishedPressingButton != null)
							{
								onFinishedPressingButton(null, null);
							}
							pressingButton = false;
							break;
						default:
							// just a normal touch on the button
							if (onButtonPressed != null)
							{
								onButtonPressed(null, null);
							}
							pressingButton = true;
							break;
					}
				}
			}
		}
		// if no more touches but still finishing pressing button
		else if (pressingButton)
		{
			// finish touch on button
			if (onFinishedPressingButton != null)
			{
				onFinishedPressingButton(null, null);
			}
			pressingButton = false;
		}
	}
}
