using UnityEngine;

public static class InputManager
{
	/// <summary>
	/// The screen rectangle in pixels (origin bottom left) that the collider's bounds cover as seen
	/// through aCamera.
	/// </summary>
	public static Rect TranslateButtonPoz(Collider aCollider, Camera aCamera)
	{
		return aCamera.ColliderRectangleBoundaries(aCollider);
	}

	/// <summary>
	/// The first camera whose culling mask draws aLayer, else the main camera.
	/// </summary>
	public static Camera CameraForLayer(int aLayer)
	{
		foreach (Camera c in Camera.allCameras)
		{
			if ((c.cullingMask & (1 << aLayer)) != 0)
			{
				return c;
			}
		}
		return Camera.main;
	}
}
