using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The menu input of the current frame, read once per frame from the engine's Input: the touches, with
/// the left mouse button as one more touch when no finger is down, and the navigation key pressed.
/// </summary>
public static class InputGUI
{
	static readonly KeyCode[] navigationKeys = { KeyCode.Return, KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow };

	static List<TouchGUI> currentTouches = new List<TouchGUI>();
	static KeyCode arrowPressed = KeyCode.None;
	static Vector3 lastMousePosition;
	static int lastFrameRead = -1;

	public static List<TouchGUI> touches
	{
		get
		{
			Read();
			return currentTouches;
		}
	}

	/// <summary>
	/// The arrow key, or Return, that went down this frame; KeyCode.None when there is none.
	/// </summary>
	public static KeyCode ArrowPressed
	{
		get
		{
			Read();
			return arrowPressed;
		}
	}

	static void Read()
	{
		if (lastFrameRead == Time.frameCount)
		{
			return;
		}
		lastFrameRead = Time.frameCount;

		currentTouches.Clear();
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			currentTouches.Add(new TouchGUI(touch.position, touch.phase));
		}

		if (Input.touchCount == 0)
		{
			Vector3 mouse = Input.mousePosition;
			if (Input.GetMouseButtonDown(0))
			{
				currentTouches.Add(new TouchGUI(mouse, TouchPhase.Began));
			}
			else if (Input.GetMouseButtonUp(0))
			{
				currentTouches.Add(new TouchGUI(mouse, TouchPhase.Ended));
			}
			else if (Input.GetMouseButton(0))
			{
				currentTouches.Add(new TouchGUI(mouse, mouse == lastMousePosition ? TouchPhase.Stationary : TouchPhase.Moved));
			}
			lastMousePosition = mouse;
		}

		InputPoller.UpdateJoystickState();
		arrowPressed = KeyCode.None;
		foreach (KeyCode key in navigationKeys)
		{
			if (InputPoller.GetKeyDown(key))
			{
				arrowPressed = key;
				break;
			}
		}
	}
}
