/*
 * Static helpers that switch scenes by name. The main-menu variants reset Time.timeScale to 1 and
 * set a GeneralPurposeVariables flag before loading, so the flag is already set when MainMenu
 * loads.
 */
using UnityEngine;

public class ApplicationTools 
{
	public static void LoadLevelGamePlay()
	{
		Application.LoadLevel("GamePlay");
	}

	public static void LoadLevelMainMenu(bool skipToLevelSelectScreen)
	{
		Time.timeScale = 1f;
		GeneralPurposeVariables.skipToLevelSelectMenuInMainMenu = skipToLevelSelectScreen;
		Application.LoadLevel("MainMenu");
	}

	public static void LoadLevelMainMenuAtPrestigeModeSelect()
	{
		Time.timeScale = 1f;
		GeneralPurposeVariables.skipToPrestigeModeSelectInMainMenu = true;
		Application.LoadLevel("MainMenu");
	}
}
