using UnityEngine;

/// <summary>
/// The controls menu (drawn by the NGUI camera); its back button closes it, wired by the menu that opens it.
/// </summary>
public class CustomizeControlsMenu : MonoBehaviour
{
	public GameButton buttonBack;
}
