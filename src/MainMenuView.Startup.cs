/*
 * Drives the main menu's startup and part of its navigation. Start reads saved preferences to set
 * checkmarks and input options, then picks the first screen from one-shot flags left by an earlier
 * scene: it resumes an online, Steam or LAN session, opens level or prestige select, or falls back
 * to the main menu. Steam handlers move between the mode menu, lobby search and lobby list. Lobby
 * results either fill the visible list or, for a pending programmatic request, join the first
 * lobby. The LAN and online level-select screens share a slider refresh that reads unlock flags
 * and high scores keyed by scene name, which MovePrefsV2 migrates once from older index-based
 * keys.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using ManagedSteam;
using ManagedSteam.SteamTypes;

using UnityEngine;
using static OuyaSDK;
using LitJson;

public partial class MainMenuView : MonoBehaviour, OuyaSDK.IGetProductsListener, OuyaSDK.IPurchaseListener
{
	#region Events
	// ******* titles
	private void OnButtonSteamJoinClicked(object sender, EventArgs e)
	{
		// Versus over Steam maps to game type 0 and every other mode to 1. EnterSteamLobbySearch
		// and RecreateSteamServer use the same mapping, so searching and creating agree on the
		// type.
		uint gameType = PrefsWriter.PlayMode == PlayMode.MultiplayerVSSteam ? 0 : (uint)1;

		ShowSteamMultiplayer(false);
        ShowSTEAMLobbySearch(true, gameType);
	}
	
	private void OnSteamLobbiesReceived(List<SteamLobbyData> lobbiesReceived)
    {
		// A visible lobby panel means the player is browsing, so results fill the buttons.
		// Otherwise results are used only while a programmatic request is pending, and then only
		// the first lobby is joined. An empty result while the panel is hidden does nothing.
		if (buttonBackSTEAMLobby.transform.parent.gameObject.activeInHierarchy)
		{
			PopulateSteamLobby(lobbiesReceived);
		}
		else if (isProgrammaticRequest && lobbiesReceived.Count > 0)
		{
			ProgrammaticJoinLobby(lobbiesReceived[0].lobbyID);
		}
	}
	
	private void PopulateSteamLobby(List<SteamLobbyData> lobbiesReceived)
	{
		// Every slot is hidden first so slots left over from a longer earlier result do not keep
		// showing stale lobbies.
		for (int i = 0; i < hostArraySteam.Items.Count; i++)
		{
			hostArraySteam.Items[i].gameObject.SetActive(false);
		}
		
		// At most one lobby per slot is shown. For example, 7 lobbies and 5 slots fill slots 0–4
		// and drop the last two.
		for (int i = 0; i < Mathf.Min(lobbiesReceived.Count, hostArraySteam.Items.Count); i++)
		{
			hostArraySteam.Items[i].gameObject.SetActive(true);
			hostArraySteam.Items[i].lobbyID = lobbiesReceived[i].lobbyID;
			// The label is the lobby name, then a second line with the localized name of the
			// lobby's highest unlocked level, found by casting its index to GConst.Level.
			hostArraySteam.Items[i].buttonText.SetText(lobbiesReceived[i].lobbyName + "\n" + Language.Instance.GetText("MAX_LEVEL_UNLOCKED") + ": " + Language.Instance.GetText(GConst.levelInfo[(GConst.Level)lobbiesReceived[i].maxUnlockedLevelIndex].levelNameKey));
		}
	}
	
	private void OnButtonBackSteamModeMenuClicked(object sender, EventArgs e)
	{
		ShowSteamModeMenu(false);
		ShowMainMenu(true);
	}
	
	private void OnButtonSteamCoopClicked(object sender, EventArgs e)
	{
		CancelProgrammaticRequest();
		PrefsWriter.PlayMode = PlayMode.MultiplayerCOOPSteam;
		// PlayMode has to be set before this call, because EnterSteamLobbySearch derives the lobby
		// game type from it.
		EnterSteamLobbySearch();
	}
	
	private void OnButtonSteamVersusClicked(object sender, EventArgs e)
	{
		CancelProgrammaticRequest();
		PrefsWriter.PlayMode = PlayMode.MultiplayerVSSteam;
		EnterSteamLobbySearch();
	}
	
	private void EnterSteamLobbySearch()
	{
		ShowSteamModeMenu(false);
		uint gameType = PrefsWriter.PlayMode == PlayMode.MultiplayerVSSteam ? 0 : (uint)1;
		
		ShowSteamMultiplayer(false);
		ShowSTEAMLobbySearch(true, gameType);
	}
	
	private void ShowSteamModeMenu(bool show)
	{
		buttonBackSteamModeMenu.transform.parent.gameObject.SetActive(show);
	}
	
	private void ShowSteamMultiplayer(bool show)
	{
		buttonBackSteamMultiplayer.transform.parent.gameObject.SetActive(show);
	}
	#endregion
	
	
	#region Public Methods
	// MISC
	private void OnApplicationPause(bool pauseStatus)
	{
		// Unity calls this on both pause and resume, and the cursor is turned on in either case.
		ConditionalCompile.ToggleCursor(true);
	}
	
	private void ShowMultiplayerOnlineModeMenu(object sender, EventArgs e)
	{
		ShowMainMenu(false);
		TweenMultiplayer();
		ShowOnlineModeMenu(true);
	}
	
	private void ShowMultiplayerLocalModeMenu(object sender, EventArgs e)
	{
		ShowMainMenu(false);
		TweenMultiplayer();
		
		// Without co-op support the local mode menu is skipped, and the player goes straight into
		// local versus.
		if (GConst.UseCoopMultiplayer)
		{
			ShowLocalModeMenu(true);
		}
		else
		{
			PrefsWriter.PlayMode = PlayMode.MultiplayerVSLocal;
			OnButtonLocalMultiplayerClicked(sender, e);
		}
	}
	
	/// <summary>
	/// Prestige modes 0 to 4 map to localized titles. Any other value falls back to the same text
	/// as mode 0.
	/// </summary>
	private string GetPlayerMode(int prestigeMode)
	{
		switch (prestigeMode)
		{
			case 0: return Language.Instance.GetText("CHARACTER_NAME_0");
			case 1: return Language.Instance.GetText("PRINCE");
			case 2: return Language.Instance.GetText("KING");
			case 3: return Language.Instance.GetText("DARK_LORD");
			case 4: return Language.Instance.GetText("EMPEROR");
		}
		
		return Language.Instance.GetText("CHARACTER_NAME_0");
	}
	
	private void OnButtonBackFromBuyPointsMenuPressed(object sender, EventArgs ea)
	{ 
		ShowBuyPointsMenu(false, null, null);
		ShowLevelSelectMenu(true);
	}
	
	private void OnButtonOtherPlayerLevelClicked(object sender, EventArgs e)
	{
		// Any running scroll is stopped first so two coroutines never lerp the list toward
		// different targets. The string form is what lets StopCoroutine find it by name.
		StopCoroutine("ScrollListCR");
		StartCoroutine("ScrollListCR",receivedScrollPos);
	}

	private void OnButtonPurchaseFinishClicked(object sender, EventArgs e)
	{
		// The waiting timer is stopped before the waiting and buy screens close and the main menu
		// returns.
		StopCoroutine("PurchaseWaitingTimer");
        ShowWaitingForTransaction(false);
        ShowBuyPointsMenu(false, null, null);
        ShowMainMenu(true);
	}
	// DISCONNECTIONS
	public void DisconnectFromGameGC(string s)
	{	
		// The loading screen is hidden and a disconnect popup is shown; tapping its background
		// reloads the main menu through OnLoadMainMenu. The string argument is not read.
		loadingScreen.gameObject.SetActive(false);
		popUpWindow.SetBackGroundButtonAction(OnLoadMainMenu);
		popUpWindow.SetTitle(string.Empty);
		popUpWindow.SetMessage(Language.Instance.GetText("OTHER_PLAYER_HAS_DISCONNECTED"));
		popUpWindow.gameObject.SetActive(true);
		ResetOnlineMultiplayerVariables();
	}
	
	public void OnLoadMainMenu(object sender, EventArgs args)
	{
		Destroy(loadingScreen.gameObject);
		ApplicationTools.LoadLevelMainMenu(false);
	}
	#endregion

	
	#region Coroutines
	// MENU ANIMATIONS
	IEnumerator ScrollListCR(float position)
	{
		// This runs for about half a second of frames. Each frame moves the scroll position by 15
		// × deltaTime of the remaining gap; at 60 fps that is a quarter of the gap per frame. Time
		// still counts down while the online level select is hidden, but the position is not
		// touched.
		float scrollTime = 0.5f;
		while (scrollTime >= 0)
		{		
			if (buttonBackLevelSelectGC.gameObject.activeInHierarchy)
			{
				levelSelectScrollListGC.ScrollPosition = Mathf.Lerp(levelSelectScrollListGC.ScrollPosition, position, Time.deltaTime * 15);
			}
			
			scrollTime -= Time.deltaTime;
			yield return null;
		}
	}
	
	private void OnApplicationQuit()
	{
		CancelProgrammaticRequest();
	}
	
	// PREFS
	public virtual IEnumerator SendPlayerPrefs()
	{
		// The prefs are handed over in one call, then the method yields once so it can run as a
		// coroutine.
		iCloudPrefsManager.SetPlayerPrefs();
		yield return null;
	}
	public void OnPhoneSlidClose(System.Object sender,EventArgs ea)
	{
		// This assumes some button is focused. Its selection follows the phone's slide state,
		// which Start polls on that platform.
		Button.focusedButton.Selected = false;
	}
	
	public void OnPhoneSlidOpen(System.Object sender,EventArgs ea)
	{
		Button.focusedButton.Selected = true;	
	}
	#endregion
	
	
	#region Private Methods
	// STARTUP
	private bool CacheLevelsAssetBundles()
	{
		// A cached download of the scene bundle is started at version 11, then the cache is
		// checked for that version. When cached, the result is true unless the download reports an
		// error, which is printed.
		LoadAssetBundles.Download = WWW.LoadFromCacheOrDownload("http://assets.examplestudio.example/assetbundles/" + "MKCompiledScenes.unity3d", 11);
		
		if (Caching.IsVersionCached("http://assets.examplestudio.example/assetbundles/" + "MKCompiledScenes.unity3d" ,11))
		{
			if (LoadAssetBundles.Download.error != null)
			{
				print(LoadAssetBundles.Download.error);
			}
			else
			{
				AssetBundle myLoadedAssetBundle = LoadAssetBundles.Download.assetBundle;
				return true;
			}
		}
		else
		{
			// When not cached, the asset loader prefab is instantiated instead and true is
			// returned. Only a missing loader reference or a download error returns false.
			if (assetLoader)
			{
				Instantiate(assetLoader);
				return true;
			}
			else
			{
				DebugMuffin.LogError("asset loader reference missing in main menu");
			}
		}
		
		return false;
	}
	
	private void ShowLoadBundledLevelsError()
	{
		popUpWindow.SetTitle("Error downloading extra scenes");
		popUpWindow.SetMessage("Please check internet connection");
		popUpWindow.SetBackGroundButtonAction(OnPopUpHideClicked);
		popUpWindow.gameObject.SetActive(true);	
	}
	
	private void GetCheckMarkReferences()
	{
		// Each checkmark must be the first child of its toggle button and must carry a
		// MeshRenderer.
		checkmarkSoundFx 		 = buttonSoundToggle.transform.GetChild(0).GetComponent<MeshRenderer>();
		checkmarkMusic 			 = buttonMusicToggle.transform.GetChild(0).GetComponent<MeshRenderer>();
		checkmarkVoiceFx 		 = buttonVfxToggle.transform.GetChild(0).GetComponent<MeshRenderer>();
		checkmarkJoystickUp 	 = buttonJoystickUpToggle.transform.GetChild(0).GetComponent<MeshRenderer>();
		checkmarkJoystickUpMac 	 = buttonJoystickUpToggleMac.transform.GetChild(0).GetComponent<MeshRenderer>();
		checkmarkBluetoothArcade = buttonBluetoothToggle.transform.GetChild(0).GetComponent<MeshRenderer>();
	}
	
	private void Start()
	{
		// Cloud polling and synchronization are started before any of the prefs below are read.
		PollICloud();
		
		Destroy(buttonMoreGames.gameObject);
		
		if (GConst.UseNearMe)
		{
			NearMeHandler.Instance.Initialize();
		}

		iCloudPrefsManager.Synchronize();
		
		if (GConst.SteamBuild)
		{
			AchievementManager.ForceRepostAllAchievemnts();
		}
		
		slidingMenuExtrasInitialPosition = slidingMenuExtras.transform.position;
		
		// Joystick-up jumping defaults to off when no pref is stored, while sound, music and voice
		// default to on.
		InputPoller.jumpWithJoystickUp = PrefsWriter.GetValue<bool>("JoystickUpJumps", false);
		
		// The joystick toggle buttons may be unassigned, so their checkmarks are set only when the
		// button exists.
		if(buttonJoystickUpToggle)
			SetCheckMarkEnabled(checkmarkJoystickUp, PrefsWriter.GetValue<bool>("JoystickUpJumps", false));
		
		if(buttonJoystickUpToggleMac)
			SetCheckMarkEnabled(checkmarkJoystickUpMac, PrefsWriter.GetValue<bool>("JoystickUpJumps", false));

		SetCheckMarkEnabled(checkmarkSoundFx, PrefsWriter.GetValue<bool>("SoundOn", true));
		SetCheckMarkEnabled(checkmarkMusic, PrefsWriter.GetValue<bool>("MusicOn", true));
		SetCheckMarkEnabled(checkmarkVoiceFx, PrefsWriter.GetValue<bool>("VoiceFxOn", true));
		
		textUnlockAllLevelsPrice = Language.Instance.GetText("UNLOCK");
		
		if (ConditionalCompile.IS_PLAYSTATION_PHONE)
		{
			StartCoroutine(ConditionalCompile.CheckForPhoneSlidedStatus(new EventHandler(OnPhoneSlidOpen),new EventHandler(OnPhoneSlidClose), this));
		}

		musicManager.StartMusic();

		// The network view goes into group 5, and the list of received host messages starts empty
		// for this menu instance.
		lanBroadcastService = this.GetComponent<LanBroadcastService>();
		netView = networkView;
		if (netView != null)
		{
			netView.group = 5;
		}

		hostInfoMessagesReceived = new List<HostInfo>();

		// The skip flags are one-shot: each is cleared as soon as it is read, so the next visit to
		// the menu takes the normal path.
		if (GeneralPurposeVariables.skipToLevelSelectMenuInMainMenu)
		{
			GeneralPurposeVariables.skipToLevelSelectMenuInMainMenu = false;

			ShowMainMenu(false);
			// Slides the knight and muffin off screen and shrinks the knight, stopping any scale
			// tween already running under that name before starting a new one.
			iTweenExtensions.MoveTo(knightRed, knightRedPosOutside.position, 0.5f, 0, EaseType.easeOutExpo, "knightRedTween");
			iTweenExtensions.MoveTo(muffinLarge, muffinPosOutside.position, 0.5f, 0, EaseType.easeOutExpo, "muffinLargeTween");
			iTween.StopByName(knightRed, "knightRedScaleTween");
			iTweenExtensions.ScaleTo(knightRed, knightRedPosOutside.lossyScale, 0.5f, 0, EaseType.easeOutExpo, "knightRedScaleTween");

			if(PrefsWriter.PlayMode == PlayMode.MultiplayerVSOnline || PrefsWriter.PlayMode == PlayMode.MultiplayerCOOPOnline)
			{
                // An accepted invitation starts the match directly. Otherwise the stored server
                // role decides whether the host or client view of the online level select opens.
                if (GeneralPurposeVariables.MultiInvitation)
                {
                    invitedToPlay = true;
                    StartMatch();
                    GeneralPurposeVariables.MultiInvitation = false;
                }
                else
                {
                    IsOnlineMultiPlayerServer = PrefsWriter.GetValue<bool>("OnlineMultiplayerServer", true);
					ShowLevelSelectMenuGC(true , false);
                }
			}
			else if(PrefsWriter.PlayMode == PlayMode.MultiplayerVSSteam || PrefsWriter.PlayMode == PlayMode.MultiplayerCOOPSteam)
			{
				// A pending Steam invite joins the invited lobby with every menu hidden. Otherwise
				// the host recreates its lobby and the client marks itself ready to join, and both
				// show a gathering-data status popup.
				if (GeneralPurposeVariables.MultiInvitation)
				{
					GeneralPurposeVariables.MultiInvitation = false;
						HideAllMenus();
						SteamController.Instance.JoinLobby(GeneralPurposeVariables.lobbyInviteId);
				}
				else
				{
					IsOnlineMultiPlayerServer = PrefsWriter.GetValue<bool>("OnlineMultiplayerServer", true);
					if (IsOnlineMultiPlayerServer)
					{
						RecreateSteamServer();
						popupStatusMessage.gameObject.SetActive(true);
						popupStatusMessage.SetMessage(Language.Instance.GetText("GATHERING_REMOTE_PLAYER_DATA"));
						ResetMultiplayerVariables();
					}
					else
					{
						SteamController.Instance.SetLobbyJoinReady();
						popupStatusMessage.gameObject.SetActive(true);
						popupStatusMessage.SetMessage(Language.Instance.GetText("GATHERING_REMOTE_PLAYER_DATA"));
						ResetMultiplayerVariables();	
					}
				}
			}
			else if (Network.peerType != NetworkPeerType.Disconnected)
			{
				if (Network.isServer)
				{
					OnServerCreated(false, null);
				}
				else
				{
					OnSuccessfullyConnectedToServer();
				}
			}
			else
			{
				// No multiplayer session survived, so play mode is forced back to single player.
				PrefsWriter.PlayMode = PlayMode.SinglePlayer;
				ShowLevelSelectMenu(true);
			}
		}
		else if (GeneralPurposeVariables.skipToPrestigeModeSelectInMainMenu)
		{
			GeneralPurposeVariables.skipToPrestigeModeSelectInMainMenu = false;
	
			ShowMainMenu(false);
			iTweenExtensions.MoveTo(knightRed, knightRedPosOutside.position, 0.5f, 0, EaseType.easeOutExpo, "knightRedTween");
			iTweenExtensions.MoveTo(muffinLarge, muffinPosOutside.position, 0.5f, 0, EaseType.easeOutExpo, "muffinLargeTween");
			iTween.StopByName(knightRed, "knightRedScaleTween");
			iTweenExtensions.ScaleTo(knightRed, knightRedPosOutside.lossyScale, 0.5f, 0, EaseType.easeOutExpo, "knightRedScaleTween");
			
			PrefsWriter.PlayMode = PlayMode.SinglePlayer;
			ShowPlayerModes(true);
		}
		else
		{
			// On the very first run the flag is cleared and the menu is skipped straight into
			// play. Later runs show the main menu.
			if (PrefsWriter.GetValue<bool>("FIRST_TIME_RUNNING_GAME", true))
			{
				PrefsWriter.SetValue<bool>("FIRST_TIME_RUNNING_GAME", false);
				
				SkipToPlaying();
			}
			else
			{
				ShowMainMenu(true);
			}
		}
		
		// This runs after the screen is chosen, on every route through Start, so the one-time
		// prefs migration is never skipped.
		CheckToRearrangePrefs();
		
		// Confirming saves prefs and quits. Dismissing or tapping the background only hides the
		// popup.
		popupQuit.SetPostitiveButtonAction(OnQuitConfirmed);
		popupQuit.SetNegativeButtonAction(OnQuitDismiss);
		popupQuit.SetBackGroundButtonAction(OnQuitDismiss);
	}

	public void RecreateSteamServer()
	{
		// autoInvite arms OnLobbyReady to send one invite. The handler is subscribed before
		// CreateLobby so the creation event is caught, and OnLobbyReady unsubscribes itself.
		lobbyRecreated = false;
		autoInvite		= true;				
		uint gameType = PrefsWriter.PlayMode == PlayMode.MultiplayerVSSteam ? 0 : (uint)1;
		int levelIndex = GConst.GetLastUnlockedLevelIndex();
		SteamController.Instance.onLobbyCreated += OnLobbyReady;
		SteamController.Instance.CreateLobby(gameType, levelIndex, 9, true);
	}
	
	private void OnLobbyReady()
	{
		SteamController.Instance.onLobbyCreated -= OnLobbyReady;
		// The remote player is invited once per recreate; then the flag is disarmed and the lobby
		// is marked as recreated.
		if (autoInvite)
		{
			SteamController.Instance.InviteRemotePlayer();
			lobbyRecreated	= true;
			autoInvite		= false;
			ResetMultiplayerVariables();
			DebugConsole.Log("Lobby Recreated");
		}
	}
	
	public void JoinLobbyPrivate(string lobbyId)
	{
		DebugConsole.Log("Joining lobby Privately");
		// The id must be a decimal 64-bit number. ulong.Parse throws on anything else, including
		// null or an empty string.
		SteamID lobby = new SteamID(ulong.Parse(lobbyId));
		SteamController.Instance.JoinLobby(lobby);
	}
	
	private void OnQuitConfirmed(object sender, EventArgs args)
	{
		// Prefs are written to disk explicitly before the application quits.
		PlayerPrefs.Save();
		Application.Quit();
	}
	
	private void OnQuitDismiss(object sender, EventArgs args)
	{
		popupQuit.gameObject.SetActive(false);
	}
	
	private void OnPlayHavenBadgeUpdate(int requestId, string badge)
	{
	}
	
	private void OnGoogleBillingSupported()
	{
		google_billing_supported = true;
	}
	
		public static void InitMarketWithProducts()
		{
			string[] consumableIDs = null;
			// Demo builds list only the four point packs. Full builds add the two unlock-all
			// products.
			if (GConst.DemoBuild)
			{
				consumableIDs = new string[4]
				{	
				"com.examplestudio.muffinknight.5points.m",
				"com.examplestudio.muffinknight.15points.m",
				"com.examplestudio.muffinknight.25points.m",
				"com.examplestudio.muffinknight.50points.m",
				};
			}
			else
			{
				consumableIDs = new string[6]
				{	
				"com.examplestudio.muffinknight.5points.m",
				"com.examplestudio.muffinknight.15points.m",
				"com.examplestudio.muffinknight.25points.m",
				"com.examplestudio.muffinknight.50points.m",
				"com.examplestudio.muffinknightfree.allcharacters",
				"com.examplestudio.muffinknightfree.alllevels"
				};
			}				
		}
		
		private void OnSignIntoFacebookPressed(object sender, EventArgs args)
		{	
			// Runs the sign-in action, then the "later" path, which closes the popup and leaves
			// the LAN level select if it is showing.
			OnButtonFacebookClicked(sender, args);
			OnSignIntoFacebookLaterPressed(sender, args);
		}
		
		private void OnSignIntoFacebookLaterPressed(object sender, EventArgs args)
		{
			popupSignIntoFacebook.gameObject.SetActive(false);
			// If the LAN level select is open, broadcasting stops and the player goes back to the
			// local multiplayer menu.
			if(buttonBackLevelSelectWL.gameObject.activeInHierarchy)
			{
				lanBroadcastService.StopBroadCasting();
				ShowLevelSelectMenuWL(false , false);
				ShowLocalMultiplayerMenu(true);
			}
		}
		
		private void CheckToRearrangePrefs()
		{
			// The migration runs once per install. The flag is cleared whether or not any XP
			// existed, so a player with zero XP at this point is never migrated.
			if (PrefsWriter.GetValue<bool>("FIRST_TIME_RUNNING_LATEST_VERSION_v2", true))
			{
				if (PrefsWriter.GetValueCSPM<int>("XP",0) >0 )
				{
					MovePrefsV2();
				}
				PrefsWriter.SetValue<bool>("FIRST_TIME_RUNNING_LATEST_VERSION_v2", false);
			}
		}
		private void MovePrefsV2()
		{
			// Walks four play modes and difficulties 0–4, copying each unlocked level's
			// index-based keys to keys based on its scene name.
			for (int playMode = 0; playMode < 4; playMode++)
			{
				for (int difficulty = 0; difficulty <= 4; difficulty++)
				{
					// With 12 levels, old indices 0–3 map to level i+2 and 4–8 map to level i+3,
					// so level 6 gets nothing; for example, old index 4 becomes level 7. With any
					// other count, old index i maps to level i+2.
					if (GConst.levelInfo.Count ==12)
					{
						for (int i = 0; i < GConst.levelInfo.Count - 3; i++)
						{
							int levelOffset = 2;
							if (i >= 4)
							{
								levelOffset = 3;
							}
							// Only unlocked levels are copied, and the high score is copied along
							// with the unlock flag. The old keys are left in place.
							var unlocked = PrefsWriter.GetValueCSPM<bool>("LevelUnlocked"+i, false, playMode, difficulty);
							if (unlocked)
							{
								var highScore = PrefsWriter.GetValueCSPM<int>("LevelHighScore_"+i, 0, playMode, difficulty);
								PrefsWriter.SetValueCSPM<bool>("LevelUnlocked"+GConst.levelInfo[(GConst.Level)(i+levelOffset)].sceneName, true, playMode, difficulty);
								PrefsWriter.SetValueCSPM<int>("LevelHighScore_"+GConst.levelInfo[(GConst.Level)(i+levelOffset)].sceneName, highScore, playMode, difficulty);
							}
						}
					}
					else
					{
						for (int i = 0; i < GConst.levelInfo.Count-2; i++)
						{
							int levelOffset = 2;
							
							var unlocked = PrefsWriter.GetValueCSPM<bool>("LevelUnlocked"+ i, false, playMode, difficulty);
							if (unlocked)
							{
								var highScore = PrefsWriter.GetValueCSPM<int>("LevelHighScore_"+ i, 0, playMode, difficulty);
								PrefsWriter.SetValueCSPM<int>("LevelHighScore_" + GConst.levelInfo[ (GConst.Level) (i+levelOffset)].sceneName, highScore, playMode, difficulty);
								PrefsWriter.SetValueCSPM<bool>("LevelUnlocked" + GConst.levelInfo[ (GConst.Level) (i+levelOffset)].sceneName, true, playMode, difficulty);
							}
						}
					}	
				}
			}
		}
		// LEVEL SELECT LOGIC
		private void EnableDisableSliderElements(UIScrollList aList, bool useLocalPrefs)
		{
	 		// Levels 0 and 1 have no list entry, so list item i−2 shows level i. For example,
	 		// level 5 fills item 3 with material 3.
	 		for (int i = 2; i < GConst.levelInfo.Count; i++)
	 		{
				if (IsLevelUnlocked(i, useLocalPrefs))
				{ 
					aList.GetItem(i - 2).thumbImage.material = levelMaterials[i - 2];
					LevelScrollListitem levelItem = (LevelScrollListitem)aList.GetItem(i - 2);
					
					foreach (var starMesh in levelItem.starMeshes)
					{
						starMesh.gameObject.SetActive(true);
					}
					
					SetStarsMaterial (levelItem.starMeshes, i);
				}
				else
				{		
					aList.GetItem(i - 2).thumbImage.material = levelLockMaterial;
					LevelScrollListitem levelItem = (LevelScrollListitem)aList.GetItem(i - 2);
					
					foreach (var starMesh in levelItem.starMeshes)
					{
						starMesh.gameObject.SetActive(false);
					}
				}
			}
			// The last list item's stars are hidden after the loop, whatever the loop set for it.
			LevelScrollListitem lastItem = (LevelScrollListitem)aList.GetItem(aList.Count - 1);
			
			foreach (var starMesh in lastItem.starMeshes)
			{
				starMesh.gameObject.SetActive(false);
			}
		}
		
		private bool IsLevelUnlocked(int level, bool useLocalPrefs)
		{
			if (useLocalPrefs)
			{
				return PrefsWriter.GetValueCSPM<bool>("LevelUnlocked" + GConst.levelInfo[ (GConst.Level) level].sceneName, false);
			}
			else
			{
				// In remote mode a level counts as unlocked if the remote prefs report status 1 or
				// the local flag is set.
				return (RemotePrefs.GetLevelStatus("LevelUnlocked" + GConst.levelInfo[ (GConst.Level) level].sceneName) == 1
				|| PrefsWriter.GetValueCSPM<bool>("LevelUnlocked" + GConst.levelInfo[ (GConst.Level) level].sceneName, false));
			}
		}

		private void SetStarsMaterial(MeshRenderer[] starMeshes, int levelNr)
		{
			// The star count comes from the level's stored high score. Counts 0 to 5 fill that
			// many of the first five meshes, which must exist; any other count leaves the
			// materials unchanged.
			int numberOfStarsToShow = DifficultyManager.StarsToShowBasedOnLevelHighscore(levelNr, PrefsWriter.GetValueCSPM<int>("LevelHighScore_" + GConst.levelInfo[ (GConst.Level) levelNr].sceneName, 0));
			
			switch (numberOfStarsToShow)
			{
					case 0:
					{
						starMeshes[0].material = starEmptyMaterial;
						starMeshes[1].material = starEmptyMaterial;
						starMeshes[2].material = starEmptyMaterial;
						starMeshes[3].material = starEmptyMaterial;
						starMeshes[4].material = starEmptyMaterial;
						break;
					}
					case 1:
					{
						starMeshes[0].material = starFullMaterial;
						starMeshes[1].material = starEmptyMaterial;
						starMeshes[2].material = starEmptyMaterial;
						starMeshes[3].material = starEmptyMaterial;
						starMeshes[4].material = starEmptyMaterial;
						break;
					}
					case 2:
					{
						starMeshes[0].material = starFullMaterial;
						starMeshes[1].material = starFullMaterial;
						starMeshes[2].material = starEmptyMaterial;
						starMeshes[3].material = starEmptyMaterial;
						starMeshes[4].material = starEmptyMaterial;
						break;
					}
					case 3:
					{
						starMeshes[0].material = starFullMaterial;
						starMeshes[1].material = starFullMaterial;
						starMeshes[2].material = starFullMaterial;
						starMeshes[3].material = starEmptyMaterial;
						starMeshes[4].material = starEmptyMaterial;
						break;
					}
					case 4:
					{
						starMeshes[0].material = starFullMaterial;
						starMeshes[1].material = starFullMaterial;
						starMeshes[2].material = starFullMaterial;
						starMeshes[3].material = starFullMaterial;
						starMeshes[4].material = starEmptyMaterial;
						break;
					}
					case 5:
					{
						starMeshes[0].material = starFullMaterial;
						starMeshes[1].material = starFullMaterial;
						starMeshes[2].material = starFullMaterial;
						starMeshes[3].material = starFullMaterial;
						starMeshes[4].material = starFullMaterial;
						break;
					}
			}
		}
		
		private void RefreshSliderElements(UIScrollList list,bool useLocalPrefs)
		{
			EnableDisableSliderElements(list,useLocalPrefs);
			list.ResetFocusedItem();
		}
		
		public void ShowLevelSelectMenuWL(bool aValue , bool useLocalPrefs)
		{
			inGameMessageTextCentered.gameObject.SetActive(false);
			buttonBackLevelSelectWL.transform.parent.gameObject.SetActive(aValue);
			textServerIP.gameObject.SetActive(aValue);
			ShowLevelXpMultiplier(false,0);
			
			// Level_Bridge is marked unlocked every time this screen is shown or hidden.
			PrefsWriter.SetValueCSPM<bool>("LevelUnlocked"+GConst.levelInfo[GConst.Level.Level_Bridge].sceneName, true);
			
			if (Network.isServer)
			{
				if (ConditionalCompile.UseButtonNavigation)
				{
					buttonBackLevelSelectWL.downNeighbours.Clear();
					buttonBackLevelSelectWL.downNeighbours.Add(levelSelectScrollListWL.GetComponent<ScrollListNavElement>());
					var levelSelectScrollListNavElement = levelSelectScrollListWL.GetComponent<ScrollListNavElement>();
					levelSelectScrollListNavElement.enabled = true;
				}
				
				if (aValue)
				{
					textServerIP.gameObject.SetActive(true);
					textServerIP.SetText(Language.Instance.GetText("SERVER_IP") + "\n" + Network.player.ipAddress);
				}
				
				textMeshMultiplayerStatus.gameObject.SetActive(aValue);
				
				// networkPlayersInfo is indexed by connection count, so with one client entry 1 is
				// read.
				if (Network.connections.Length > 0)
				{
					textMeshMultiplayerStatus.SetText(PrefsWriter.networkPlayersInfo[Network.connections.Length].serverName + "\n" + Language.Instance.GetText("CONNECTED"));
				}
				else
				{
					textMeshMultiplayerStatus.SetText("WAITING_FOR_CLIENT");
				}
			}
			else if (Network.isClient)
			{
				// On a client the back button gets no down neighbour, and the level list cannot
				// take focus; only the server chooses levels.
				if (ConditionalCompile.UseButtonNavigation)
				{
					buttonBackLevelSelectWL.downNeighbours.Clear();
					
					var levelSelectScrollListNavElement = levelSelectScrollListWL.GetComponent<ScrollListNavElement>();
					levelSelectScrollListNavElement.enabled = false; //Disabling levels navigation for Client
 				}

				textServerIP.gameObject.SetActive(false);
				textMeshMultiplayerStatus.SetText("WAITING_FOR_SERVER");

			}
			
			if (aValue)
			{
				TweenKnights();
				EnableDisableSliderElements(levelSelectScrollListWL, useLocalPrefs);
				levelSelectScrollListWL.ResetFocusedItem();
			}
		}
		
		public void ShowLevelSelectMenuGC(bool aValue , bool useLocalPrefs)
		{
			DebugConsole.Log("ShowLevelSelectMenuGC");
			buttonBackLevelSelectGC.transform.parent.gameObject.SetActive(aValue);
			if (aValue)
			{
				// Level_Bridge is marked unlocked, then the role is stored. The server gets
				// connection index 0 and the play button; the client gets index 1 and no play
				// button. Touch scrolling stays on for both.
				PrefsWriter.SetValueCSPM<bool>("LevelUnlocked" + GConst.levelInfo[GConst.Level.Level_Bridge].sceneName, true);

				if (IsOnlineMultiPlayerServer)
				{
					PrefsWriter.SetValue<int>("ConnectionIndex", 0);
					PrefsWriter.SetValue<bool>("OnlineMultiplayerServer", true);
					textMeshServerInfoGC.SetText("OTHER_PLAYER_WANTS_TO_PLAY_LEVEL");	
					buttonPlayLevelSelectGC.gameObject.SetActive(true);
					levelSelectScrollListGC.touchScroll = true;
				}
				else
				{
					PrefsWriter.SetValue<int>("ConnectionIndex", 1);
					PrefsWriter.SetValue<bool>("OnlineMultiplayerServer", false);
					textMeshServerInfoGC.SetText("WAITING_FOR_SERVER_TO_CHOOSE_LEVEL");
					buttonPlayLevelSelectGC.gameObject.SetActive(false);
					levelSelectScrollListGC.touchScroll = true;
				}
				EnableDisableSliderElements(levelSelectScrollListGC, useLocalPrefs);
				levelSelectScrollListGC.ResetFocusedItem();
			}
		}
	#endregion
}
