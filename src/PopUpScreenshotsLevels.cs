using UnityEngine;

/// <summary>
/// The demo's buy pop-up (a prefab showing screenshots of what is locked): buttons to get the full
/// version, to unlock everything by purchase (with its price text) and to close it. Its opener wires
/// the buttons.
/// </summary>
public class PopUpScreenshotsLevels : MonoBehaviour
{
	public Button buttonDismissPopup;
	public Button buttonGetFullVersion;
	public Button buttonUnlockAllLevels;
	public TextMesh buyLevelsText;
}
