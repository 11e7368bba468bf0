using UnityEngine;

/// <summary>
/// One touch as the menu buttons see it: a screen position in pixels (origin bottom left) and its phase.
/// </summary>
public class TouchGUI
{
	public Vector2 position;
	public TouchPhase phase;

	public TouchGUI(Vector2 aPosition, TouchPhase aPhase)
	{
		position = aPosition;
		phase = aPhase;
	}
}
