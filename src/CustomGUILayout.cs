/*
 * Replaces the base layout's button positions, scales and collider boxes with values saved in
 * prefs, falling back to the current value for each axis. InitializeGUITransforms first takes the
 * button names, then lets the base set up, then loads the saved values.
 */
using UnityEngine;

// The HUD layout the player arranged in the pause menu (GUILayoutCreator saves it to prefs per button name).
public class CustomGUILayout : MainGUILayout
{
	/// <summary>
	/// Button names, used as the suffix of every pref key. They are taken from the button objects
	/// only when tempGUIParent is set.
	/// </summary>
	private string arrowLeftName;
	private string arrowRightName;
	private string attackButtonName;
	private string jumpButtonName;
	private string perkButtonName;

	protected override void InitializeGUITransforms()
	{
		if (tempGUIParent)
		{
			arrowLeftName = arrowLeft.name;
			arrowRightName = arrowRight.name;
			attackButtonName = attackButton.name;
			jumpButtonName = jumpButton.name;
			perkButtonName = perkButton.name;
		}
		
		base.InitializeGUITransforms();
		
		ReadPostionFromPrefs();
	}

	public void ReadPostionFromPrefs()
	{
		// Before initialization it runs the full setup instead, which loads the prefs itself.
		if (!initialized)
		{
			InitializeGUITransforms();
			return;
		}
		
		ReadButtonFromPrefs(arrowLeftName, ref arrowLeftLocalPosition, ref arrowLeftLocalScale, ref arrowLeftColliderCenter, ref arrowLeftColliderSize);
		ReadButtonFromPrefs(arrowRightName, ref arrowRightLocalPosition, ref arrowRightLocalScale, ref arrowRightColliderCenter, ref arrowRightColliderSize);
		ReadButtonFromPrefs(attackButtonName, ref attackButtonLocalPosition, ref attackButtonLocalScale, ref attackButtonColliderCenter, ref attackButtonColliderSize);
		ReadButtonFromPrefs(jumpButtonName, ref jumpButtonLocalPosition, ref jumpButtonLocalScale, ref jumpButtonColliderCenter, ref jumpButtonColliderSize);
		ReadButtonFromPrefs(perkButtonName, ref perkButtonLocalPosition, ref perkButtonLocalScale, ref perkButtonColliderCenter, ref perkButtonColliderSize);
	}

	/// <summary>
	/// The four vectors are updated in place through ref, and their current values serve as the
	/// defaults.
	/// </summary>
	private void ReadButtonFromPrefs(string buttonName, ref Vector3 localPosition, ref Vector3 localScale, ref Vector3 colliderCenter, ref Vector3 colliderSize)
	{
		localPosition = ReadVector("guiLocalPos" + buttonName, localPosition);
		localScale = ReadVector("guiLocalScale" + buttonName, localScale);
		colliderCenter = ReadVector("guiColCetner" + buttonName, colliderCenter);
		colliderSize = ReadVector("guiColSize" + buttonName, colliderSize);
	}

	private Vector3 ReadVector(string key, Vector3 defaultValue)
	{
		// A vector is stored as three float keys with X, Y and Z appended. For a button named
		// Jump, the position's x is read from guiLocalPosJumpX.
		return new Vector3(PrefsWriter.GetValue(key + "X", defaultValue.x),
			PrefsWriter.GetValue(key + "Y", defaultValue.y),
			PrefsWriter.GetValue(key + "Z", defaultValue.z));
	}
}
