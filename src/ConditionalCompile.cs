using System;
using System.Collections;
using UnityEngine;

// What differs between the platforms the game is built for; this is the desktop one.
public class ConditionalCompile
{
	const string GAME_RATING_PAGE = "http://www.studio.example/rate/";

	public const string GuerrillaBobStoreLink = "http://www.studio.example/games/";

	public static bool IS_PLAYSTATION_PHONE
	{
		get { return false; }
	}

	public static bool IsTablet
	{
		get { return false; }
	}

	// Menus are driven by keyboard and gamepad as well as by the pointer.
	public static bool UseButtonNavigation
	{
		get { return true; }
	}

	public static string DeviceName
	{
		get { return SystemInfo.deviceName; }
	}

	public static DevicePerformance DeviceRange
	{
		get { return DevicePerformance.High; }
	}

	public static int DevicePerformanceRank
	{
		get { return (int)DeviceRange; }
	}

	public static bool IsNetworkReachable
	{
		get { return Application.internetReachability != NetworkReachability.NotReachable; }
	}

	// An unlicensed copy gets the unauthorised-user message in the main menu.
	public static void CheckSecurity()
	{
		LicenceService.Check(OnLicenceChecked);
	}

	static void OnLicenceChecked(bool licensed)
	{
		if (!licensed && MainMenuView.Instance)
		{
			MainMenuView.Instance.IntruderAlert();
		}
	}

	// Whether an intro movie plays here: the Steam build plays its own (SplashScreen), other desktop builds none.
	public static bool PlayIntroMovie()
	{
		return GConst.SteamBuild;
	}

	// Desktop screens do not rotate.
	public static void SetScreenOrientation(bool inGame)
	{
	}

	public static void ToggleCursor(bool visible)
	{
		Screen.showCursor = visible;
	}

	public static void ResetScreenTimeout()
	{
		ScreenTimeoutConfig.RestoreTimeout();
	}

	// A desktop keyboard is always out, so the slide is reported open once.
	public static IEnumerator CheckForPhoneSlidedStatus(EventHandler onSlidOpen, EventHandler onSlidClose, MonoBehaviour owner)
	{
		if (onSlidOpen != null)
		{
			onSlidOpen(owner, EventArgs.Empty);
		}
		yield break;
	}

	// Moga pad, then keyboard and joystick, then touches on the on-screen buttons.
	public static void UpdateGamePlayInput(InputController inputController)
	{
		if (!inputController.UpdateMogaInput() && !inputController.ReadKeysInput())
		{
			inputController.ReadTouchInput();
		}
	}

	public static void UpdateGamePlayButton(GamePlayButton button)
	{
		if (!button.UpdatePC())
		{
			button.UpdateTouch();
		}
	}

	public static void GADeviceModelAndOS()
	{
		Analytics.logEvent("DEVICE", SystemInfo.deviceModel, SystemInfo.operatingSystem);
	}

	public static void GoToGameRatingPage()
	{
		Application.OpenURL(GAME_RATING_PAGE);
	}
}
