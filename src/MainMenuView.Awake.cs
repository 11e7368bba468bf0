using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#if UNITY_IPHONE
using MFiControllerSupport;
#endif

using JsonFx.Json;

using static OuyaSDK;
using ManagedSteam.SteamTypes;

public partial class MainMenuView : MonoBehaviour, IGetProductsListener, IPurchaseListener
{

	void Awake()
	{
		if (GConst.SteamBuild == true)
		{
			int savedQuality = PrefsWriter.GetValue<int>("GRAPHICS_QUALITY", 1);
			SetQualityGraphics(savedQuality);
		}
		
    JoyStickInputHelper.InitializeControls();
		
		CheckSteamInvite();
		
		if(GConst.SteamBuild == true)
		{
			SetSteamCameraSize();
		}
		
		InitializeCursor();
		
		Language.Instance.onFinishedUpdatingTexts += OnFinishedUpdatingTexts;
		
		GeneralPurposeVariables.CanReceiveCloudUpdates = false;
		GeneralPurposeVariables.ReceivedUpdatesFromICloud = false;
		
		GConst.AddLanguageListeners(this);  

		FacebookConnector.Instance.init();

		ConditionalCompile.ToggleCursor(true);
		
		if (GConst.Use3rdPartyAppStores  &&
			 GConst.UseAmazonIAP == false &&
			  GConst.UseChineseLmMob == false &&
			   GConst.OuyaBuild == false)
		{
			//this button has too high of an app store refund.
			if(buttonForceUnlockLevel)
				Destroy(buttonForceUnlockLevel.gameObject);
			
			if(buttonBuyMorePoints)
				Destroy(buttonBuyMorePoints.gameObject);
		}    
		
		if (GConst.UseTheAppsInKoreanBuild == false &&
            buttonTheApps)
		{
			Destroy(buttonTheApps.gameObject);
		}
		
		if(GConst.KoreanOnlyBuild == false)
		{
			if(buttonOptionsTopLeft)
				Destroy(buttonOptionsTopLeft.gameObject);
		}
		else
		{
			if(GConst.DemoBuild)
			{
				//The demo build supports Bluetooth controllers, but doesn't allow their configuration
				Destroy(buttonOptions.gameObject);
				buttonQuit.transform.Translate(0, 100f, 0);
			}
			else
			{
				Destroy(buttonOptionsTopLeft.gameObject);
			}
		}
		
		if(GConst.SteamBuild == true)
		{
			AddSteamEventHandlers();
		}
		
		CancelProgrammaticRequest();
		ResetMultiplayerVariables();
		
		Application.targetFrameRate = 60;
		
		friendsScores = new Dictionary<int, Dictionary<string, int>>();
		
		characterSlots = new ObjectPool<Button>(characterSlotsPool);
		hostArray = new ObjectPool<HostButton>(hostButtonsPool);
		
		ConditionalCompile.CheckSecurity();
		
		Time.timeScale = 1;	
		
		GetCheckMarkReferences();

		ConditionalCompile.SetScreenOrientation(false);

		foreach(Button button in characterSlots.Items)
		{
			button.clicked += OnCharacterSlotPressed;
		}

		playerModes = new ObjectPool<Button>(playerModesPool);

		foreach(Button button in playerModes.Items)
		{
			button.clicked += OnPlayerModePressed;
		}

		buttonBuyPoints5.clicked += OnButtonBuyPoints5Pressed;
		buttonBuyPoints15.clicked += OnButtonBuyPoints15Pressed;
		buttonBuyPoints25.clicked += OnButtonBuyPoints25Pressed;
		buttonBuyPoints50.clicked += OnButtonBuyPoints50Pressed;
		buttonBuyPoints100.clicked += OnButtonBuyPoints100Pressed;

		customizeControlsMenu.buttonBack.OnButtonClick += OnButtonBackCustomizeKeysClicked;
		
		if(buttonForceUnlockLevel)
			buttonForceUnlockLevel.clicked += OnButtonForceUnlockPressed;
		
		if(buttonMoreGamesChinaMobile)
			buttonMoreGamesChinaMobile.clicked += OnButtonMoreGamesChinaMobilePressed;
		
		if(buttonBuyMorePoints)
      buttonBuyMorePoints.clicked += OnButtonBuyPointsPressed;
		
		if(GConst.ChinaMobile == false)
		{
			AudioUtils.SfxOn = PrefsWriter.GetValue<bool>("SoundOn", true);
			MusicManager.MusicOn = PrefsWriter.GetValue<bool>("MusicOn", true);
			VoiceManager.VfxOn = PrefsWriter.GetValue<bool>("VoiceFxOn", true);
		}
		else
		{
			CmBillingAndroid.Instance.InitializeApp(GAME_NAME, "Publisher", string.Empty);
			
			bool prefSoundOn = CmBillingAndroid.Instance.IsMusicEnabled();
			
			AudioUtils.SfxOn = prefSoundOn;
			MusicManager.MusicOn = prefSoundOn;
			VoiceManager.VfxOn = prefSoundOn;
			
			PrefsWriter.SetValue("SoundOn", prefSoundOn);
			PrefsWriter.SetValue("MusicOn", prefSoundOn);
			PrefsWriter.SetValue("VoiceFxOn", prefSoundOn);
		}
		
		MusicManager.MusicOn = PrefsWriter.GetValue("MusicOn", true);
		VoiceManager.VfxOn = PrefsWriter.GetValue("VoiceFxOn", true);
		
		if(buttonBluetoothToggle != null)
		{
			SetCheckMarkEnabled(checkmarkBluetoothArcade, 
				PrefsWriter.GetValue("BluetoothArcadeOn", false));
		}
		
		Achievements.SocialNetworkInitialize();

		GeneralPurposeVariables.OtherPlayerFinishedLoading = false;

		buttonSinglePlayer.clicked += OnButtonSinglePlayerClicked;

		if(GConst.SteamBuild == false)
		{
			buttonMultiplayer.clicked += ShowMultiplayerLocalModeMenu;
		}

		if(logoPositionAndroid != null)
		{
			logoMuffinKnight.position = logoPositionAndroid.position;
			logoMuffinKnight.localScale = logoPositionAndroid.localScale;
		}
		
		if(buttonPurchaseFinish != null)
		{
			buttonPurchaseFinish.clicked += OnButtonPurchaseFinishClicked;
		}
		
		if(buttonBackFromBuyPointsMenu != null)
		{
			buttonBackFromBuyPointsMenu.clicked += OnButtonBackFromBuyPointsMenuPressed;
		}

		foreach (LanguageButton languageButton in languageButtons)
		{
			languageButton.clicked += OnButtonLanguageClicked;
		}
		
		if(buttonBackLanguages != null)
		{
			buttonBackLanguages.clicked += OnButtonLanguageClicked;
		}

		if(buttonLanguage != null)
		{
			buttonLanguage.clicked += OnButtonLanguagePickerPressed;
		}

		buttonOptionsTopRight.clicked += OnButtonOptionsClicked;
		buttonOptions.clicked += OnButtonOptionsClicked;

		if(buttonOptionsLowerRight != null)
		{
			buttonOptionsLowerRight.clicked += OnButtonOptionsClicked;
		}
		
        if(buttonOptionsTopLeft)
        {
            buttonOptionsTopLeft.clicked += OnButtonOptionsClicked;
        }
		
		if(buttonMultiplayer != null)
		{
			buttonMultiplayer.clicked += OnButtonMultiplayerClicked;
		}

		if(buttonMultiplayerLocal != null)
		{
			buttonMultiplayerLocal.clicked += ShowMultiplayerLocalModeMenu;
		}
		
		if(buttonMultiplayerOnline != null)
		{
			buttonMultiplayerOnline.clicked += ShowMultiplayerOnlineModeMenu;
		}
		
		if(buttonLocalVersus != null)
		{
			buttonLocalVersus.clicked += OnButtonLocalVersusClicked;
		}

		if(buttonLocalCoop != null)
		{
			buttonLocalCoop.clicked += OnButtonLocalCoopClicked;
		}

		if(buttonBackLocalModeMenu != null)
		{
			buttonBackLocalModeMenu.clicked += OnButtonBackLocalModeMenuClicked;
		}

		if(buttonOnlineVersus != null)
		{
			buttonOnlineVersus.clicked += OnButtonOnlineVersusClicked;
		}

		if(buttonOnlineCoop != null)
		{
			buttonOnlineCoop.clicked += OnButtonOnlineCoopClicked;
		}

		if(buttonBackOnlineModeMenu != null)
		{
			buttonBackOnlineModeMenu.clicked += OnButtonBackOnlineModeMenuClicked;
		}
		
		if(buttonSteamVersus != null)
		{
			buttonSteamVersus.clicked += OnButtonSteamVersusClicked;
		}
		
		if(buttonSteamCoop != null)
		{
			buttonSteamCoop.clicked += OnButtonSteamCoopClicked;
		}
		
		if(buttonBackSteamModeMenu != null)
		{
			buttonBackSteamModeMenu.clicked += OnButtonBackSteamModeMenuClicked;
		}
		
		if(buttonJoinSteam != null)
		{
			buttonJoinSteam.clicked += OnButtonSteamJoinClicked;
		}
		
		if(buttonCreateSteamServer != null)
		{
			buttonCreateSteamServer.clicked += OnButtonSteamCreateServerClicked;
		}
		
		if(buttonBackSteamMultiplayer != null)
		{
			buttonBackSteamMultiplayer.clicked += OnButtonBackSteamMultiplayerClicked;
		}

		if(buttonOtherPlayerLevel != null)
		{
			buttonOtherPlayerLevel.clicked += OnButtonOtherPlayerLevelClicked;
		}

		if(buttonGameCenter != null)
		{
			buttonGameCenter.clicked += OnButtonGameCenterClicked;
		}



		if(buttonAchievements != null)
		{
			buttonAchievements.clicked += OnButtonAchievementsClicked;
		}

		if(buttonLeaderboards != null)
		{
			buttonLeaderboards.clicked += OnButtonLeaderboardsClicked;
		}
		
		if(buttonNearMe != null)
		{
			buttonNearMe.clicked += OnButtonNearMeClicked;
		}
		
		if(buttonTheApps != null)
		{
			buttonTheApps.clicked += OnButtonTheAppsClicked;
		}

		buttonBackOptions.clicked += OnButtonBackOptionsClicked;
		buttonMusicToggle.clicked += OnButtonMusicTogglePressed;
		
		if(buttonRestorePurchases != null)
		{
			buttonRestorePurchases.clicked += OnButtonRestorePurchasesClicked;
		}

		buttonVfxToggle.clicked += OnbuttonVoiceFXTogglePressed;
		
		if(buttonBluetoothToggle != null)
		{
			buttonBluetoothToggle.clicked += OnButtonBluetoothTogglePressed;
		}
		
		if(buttonJoystickUpToggle != null)
		{
			buttonJoystickUpToggle.clicked += OnButtonJoystickUpTogglePressed;
		}
		
		if(buttonJoystickUpToggleMac != null)
		{
			buttonJoystickUpToggleMac.clicked += OnButtonJoystickUpTogglePressed;
		}
		
		if(buttonBluetoothHelp != null)
		{
			buttonBluetoothHelp.clicked += OnButtonBluetoothHelpPressed;
		}
		
		if(buttonBluetoothHelpBack != null)
		{
			buttonBluetoothHelpBack.clicked += OnButtonBluetoothHelpBackPressed;
		}

		buttonSoundToggle.clicked += OnButtonSoundTogglePressed;
		buttonCustomizeButtonPositions.clicked += OnButtonCustomizeButtonPositionsClicked;
		buttonCredits.clicked += OnButtonCreditsClicked;
		buttonBackCredits.clicked += OnButtonBackCreditsClicked;

		if(buttonFacebook != null)
		{
			buttonFacebook.clicked += OnButtonFacebookClicked;
		}

		if(buttonYouTube != null)
		{
			buttonYouTube.clicked += OnButtonYouTubeClicked;
		}

		if(buttonTwitter != null)
		{
			buttonTwitter.clicked += OnButtonTwitterClicked;
		}

		if(buttonQuit != null)
		{
			buttonQuit.clicked += OnButtonQuitClicked;
		}

		buttonResetButtonPositions.clicked += OnButtonResetButtonPositionsClicked;
		buttonBackButtonPositions.clicked += OnButtonBackButtonPositionsClicked;
		
		if(buttonBackMoga != null)
		{
			buttonBackMoga.clicked += OnMogaBackClicked;
		}

		if(buttonBackMogaPro != null)
		{
			buttonBackMogaPro.clicked += OnMogaBackClicked;
		}

		buttonPlayLevelSelect.clicked += OnButtonPlayLevelSelectClicked;
		buttonBackLevelSelect.clicked += OnButtonBackLevelSelectClicked;
		
		if(buttonGCFindMatch != null)
		{
			buttonGCFindMatch.clicked += OnButtonGCFindMatchClicked;
		}
		
		buttonPlayLevelSelectWL.clicked += OnButtonPlayLevelSelectClickedWL;
		buttonBackLevelSelectWL.clicked += OnButtonBackLevelSelectClickedWL;

		if(buttonPlayLevelSelectGC != null)
		{
			buttonPlayLevelSelectGC.clicked += OnButtonPlayLevelSelectClickedGC;
		}
		
		if(buttonPlayLevelSelectSTEAM != null)
		{
			buttonPlayLevelSelectSTEAM.clicked += OnButtonPlayLevelSelectClickedSTEAM;
		}
		
		if(buttonBackLevelSelectGC != null)
		{
			buttonBackLevelSelectGC.clicked += OnButtonBackLevelSelectClickedGC;
		}
		
		if(buttonBackLevelSelectSTEAM != null)
		{
			buttonBackLevelSelectSTEAM.clicked += OnButtonBackSTEAMLevelSelectClicked;
		}

		buttonCreateWifiServer.clicked += OnButtonCreateClicked;
		buttonBackLocalMultiplayer.clicked += OnButtonBackLocalMultiplayerClicked;
		buttonJoin.clicked += OnButtonJoinClicked;
		buttonBackMultiplayerHelp.clicked += OnButtonBackMultiplayerHelpClicked;
		butonAboutMultiplyer.clicked += OnButtonAboutMultiplayerClicked;
		buttonBackLobby.clicked += OnButtonBackLobbyClicked;
		buttonBackSTEAMLobby.clicked += OnButtonBackSteamLobbyClicked;
		buttonManualConnect.clicked += OnButtonManualConnectClicked;
		buttonManualConnectEstablishConnection.clicked += OnButtonManualConnectEstablishConnectionClicked;
		textFieldIp.Text = PrefsWriter.GetValue<string>("PR_LastUsedIp", Network.player.ipAddress);
		buttonAwesomeGames.clicked += OnButtonAwesomeGamesClicked;
		buttonBackAwesomeGames.clicked += OnButtonBackAwesomeGamesClicked;

		qualityLowButton.clicked += qualityLowButton_clicked;
		qualityMediumButton.clicked += qualityMediumButton_clicked;
		qualityHighButton.clicked += qualityHighButton_clicked;

		multiFriendsButton.clicked += multiFriendsButton_clicked;
		multiPublicButton.clicked += multiPublicButton_clicked;

		confirmGraphicsYES.clicked += confirmGraphicsYES_clicked;
		confirmGraqphicsNO.clicked += confirmGraphicsNO_clicked;
		
		if(buttonPredators != null)
			buttonPredators.clicked += OnButtonAwesomeGamesPredatorsClicked;

		if(buttonAVP != null)
			buttonAVP.clicked += OnButtonAwesomeGamesAVPClicked;

		buttonGB.clicked += OnButtonAwesomeGamesGBClicked;
		
		if(buttonPocketRPG != null)
			buttonPocketRPG.clicked += OnButtonAwesomeGamesPocketRPGClicked;
		
		if(buttonMoreGames != null)
			buttonMoreGames.clicked += OnButtonMoreGamesClicked;


		buttonBackCharacterSlots.clicked += OnButtonBackCharacterSlotsPressed;
		buttonBackPlayerModes.clicked += OnButtonBackPlayerModesPressed;


		buttonCharacterSlots.clicked += OnButtonCharacterSlotsPressed;

		levelSelectScrollList.selectedItemChanged += OnLevelScrollListSelectedItemChanged;
		levelSelectScrollListWL.selectedItemChanged += OnLevelScrollListSelectedItemChangedWL;

		if(levelSelectScrollListGC != null)
		{
			levelSelectScrollListGC.selectedItemChanged += OnLevelScrollListSelectedItemChangedGC;
		}
		
		if(levelSelectScrollListSTEAM != null)
		{
			levelSelectScrollListSTEAM.selectedItemChanged += OnLevelScrollListSelectedItemChangedSTEAM;
		}

		foreach (Button button in characterSlots.Items)
		{
			SetCharacterSlotText(button);
		}
		
		foreach (HostButton hostButton in hostArray.Items)
		{
			hostButton.clicked += OnButtonHostClicked;
		}

		for (int i = GConst.levelInfo.Count - 1; i >= 2; i--)
		{
			if (IsLevelUnlocked(i, true) == true)
			{
				maxLevelUnlocked = i;
				break;
			}
		}
		
		buttonPurchaseFullVersionKorean.clicked += (object sender, EventArgs ea)=>
		{
			Application.OpenURL("http://itunes.apple.com/us/app/muffin-knight/id447610616?mt=8");
		};
		
		if(GConst.KoreanOnlyBuild == true)
		{
			GameObject ratingSign = (GameObject)Instantiate(koreanRatingSignPrefab);
			ratingSign.transform.parent = buttonSinglePlayer.transform.parent.parent;
		}
		
		GConst.HandleRestorePurchasesAndFullVersionButtonKorean(this);
	}

	private void confirmGraphicsNO_clicked(object sender, EventArgs e)
	{
		SetQualityGraphics(oldGraphics);
		confirmGraphicsSettingsParent.SetActive(false);
		ShowOptionsMenu(true);
	}

	void confirmGraphicsYES_clicked(object sender, EventArgs e)
	{
		PrefsWriter.SetValue("GRAPHICS_QUALITY", newGraphics);
		confirmGraphicsSettingsParent.SetActive(false);
		ShowOptionsMenu(true);
	}

	private void multiPublicButton_clicked(object sender, EventArgs e)
	{
		SetSteamMultiButtons(true);
	}

	private void multiFriendsButton_clicked(object sender, EventArgs e)
	{
		SetSteamMultiButtons(false);
	}

	private void AskToConfirm(int newQuality, int oldQuality)
	{
		StartCoroutine(DelayedAskQuality(newQuality, oldQuality));
	}

	private IEnumerator DelayedAskQuality(int newQuality, int oldQuality)
	{
		newGraphics = newQuality;
		oldGraphics = oldQuality;
		yield return null;
		ShowOptionsMenu(false);
		confirmGraphicsSettingsParent.SetActive(true);
		StopCoroutine("DelayRevertQualitySettings");
		StartCoroutine("DelayRevertQualitySettings");
	}

	private IEnumerator DelayRevertQualitySettings()
	{
		yield return new WaitForSeconds(10f);

		if(confirmGraphicsSettingsParent.activeInHierarchy)
		{
			SetQualityGraphics(oldGraphics);
			confirmGraphicsSettingsParent.SetActive(false);
			ShowOptionsMenu(true);
		}
	}

	void qualityMediumButton_clicked(object sender, EventArgs e)
	{
		SetQualityButtons(1);
		SetQualityGraphics(1);
		AskToConfirm(1, PrefsWriter.GetValue<int>("GRAPHICS_QUALITY", 1));
	}

	void qualityLowButton_clicked(object sender, EventArgs e)
	{
		SetQualityButtons(0);
		SetQualityGraphics(0);
		AskToConfirm(0, PrefsWriter.GetValue<int>("GRAPHICS_QUALITY", 1));
	}

	void qualityHighButton_clicked(object sender, EventArgs e)
	{
		SetQualityButtons(2);
		SetQualityGraphics(2);
		AskToConfirm(2, PrefsWriter.GetValue<int>("GRAPHICS_QUALITY", 1));
	}

	private void CheckSteamInvite()
	{
		string[] arguments = Environment.GetCommandLineArgs();
		
		for(int i = 0; i < arguments.Length; i++)
		{
			if(arguments[i].Equals("+connect_lobby") && i < (arguments.Length - 1))
			{
				SteamID lobbyID = new SteamID(UInt64.Parse(arguments[i + 1]));
				SteamController.Instance.JoinLobby(lobbyID);
			}
		}
	}
	
	private void SetSteamCameraSize()
	{
		camera.orthographicSize = GConst.CAMERA_STEAM_SIZE;
	}
	
	private void InitializeCursor()
	{
		Cursor.SetCursor (cursorTexture, Vector2.zero, CursorMode.Auto);
	}
	
	#region STEAM
	
	private void AddSteamEventHandlers()
	{
		SteamController.Instance.onClientConnected += OnSteamClientConnected;
		SteamController.Instance.onClientDisconnected += OnSteamClientDisconnectedSTEAM;
		SteamController.Instance.onLobbyEnteredSuccessfully += OnSteamLobbyEntered;
		SteamController.Instance.onLobbyEnterFailed += OnSteamLobbyEnteredFailed;
		SteamController.Instance.onLobbyLevelSelectChanged += OnRemoteSelectedLevelChanged;
		SteamController.Instance.onClientBecomeServer += OnClientBecomeServerSTEAM;
		SteamController.Instance.onRemoteLevelsReceived += OnRemoteLevelsReceivedSteam;
		SteamController.Instance.onlobbyInviteReceived += OnSTEAMLobbyInviteReceived;
		SteamController.Instance.onLobbiesReceived += OnSteamLobbiesReceived;
		
		hostArraySteam = new ObjectPool<SteamHostButton>(hostButtonPoolSteam);
		
		foreach(HostButton hostButton in hostArraySteam.Items)
		{
			hostButton.clicked += OnButtonSteamHostClicked;
		}
	}
	
	private void OnSTEAMLobbyInviteReceived(string inviter, SteamID lobbyID)
	{
		DebugConsole.Log("Invite Show 1");
		
		lobbyInvitedToID = lobbyID;
		
		if(SteamController.Instance.InLobby == false)
		{
			DebugConsole.Log("Invite Show 2, iniviter: " + inviter);
			
			string originalText = Language.Instance.GetText("INVITED_MESSAGE");
			
			string newText = originalText.Replace("{0}", inviter);
			
			ShowConfirmStatusMessage(Localization.Get("GAME_INIVTE_TITLE"), newText, AcceptInvitation, RejectInvitation);
		}
	}
	
	public void AcceptInvitation(object sender, EventArgs args)
	{
		SteamController.Instance.JoinLobby(lobbyInvitedToID);
		popUpMessage.Hide();
	}
	
	public void RejectInvitation(object sender, EventArgs args)
	{
		popUpMessage.Hide();
	}

	private void RemoveSteamEventHandlers()
	{
		SteamController.Instance.onClientConnected -= OnSteamClientConnected;
		SteamController.Instance.onClientDisconnected -= OnSteamClientDisconnectedSTEAM;
		SteamController.Instance.onLobbyEnteredSuccessfully -= OnSteamLobbyEntered;
		SteamController.Instance.onLobbyEnterFailed -= OnSteamLobbyEnteredFailed;
		SteamController.Instance.onLobbyLevelSelectChanged -= OnRemoteSelectedLevelChanged;
		SteamController.Instance.onClientBecomeServer -= OnClientBecomeServerSTEAM;
		SteamController.Instance.onRemoteLevelsReceived -= OnRemoteLevelsReceivedSteam;
		SteamController.Instance.onlobbyInviteReceived -= OnSTEAMLobbyInviteReceived;
		SteamController.Instance.onLobbiesReceived -= OnSteamLobbiesReceived;
		
		hostArraySteam = new ObjectPool<SteamHostButton>(hostButtonPoolSteam);
		
		foreach(HostButton hostButton in hostArraySteam.Items)
		{
			hostButton.clicked -= OnButtonSteamHostClicked;
		}
	}
	
	private void OnRemoteLevelsReceivedSteam()
	{
		levelsReceivedFromPeer = true;
		SteamController.Instance.SendStringMessage("UpdateRemoteLevelStatusAckGC", string.Empty);
	}
	
	private void OnClientBecomeServerSTEAM()
	{
		PrefsWriter.SetValue("ConnectionIndex", 0);
		PrefsWriter.SetValue("OnlineMultiplayerServer", true);
		
		levelSelectScrollListSTEAM.touchScroll = true;
		IsOnlineMultiPlayerServer = true;
		levelPreviewSTEAMParent.gameObject.SetActive(false);
		textMeshPlayerInfoSTEAM.gameObject.SetActive(false);
		GeneralPurposeVariables.STEAMopponentName = null;
		textMeshPlayerInfoSTEAM.SetText("WAITING_FOR_CLIENT", true);
		
        popUpWindow.SetBackGroundButtonAction(OnPopUpHideClicked);
		popUpWindow.SetTitle("ERROR");
        popUpWindow.SetMessage(Language.Instance.GetText("PLAYER_DISCONNECTED"));
		popUpWindow.gameObject.SetActive(true);

		if(inPrepareToEnterLevelSelectSTEAM)
		{
			SteamController.Instance.LeaveLobby();
			inPrepareToEnterLevelSelectSTEAM = false;
			popupStatusMessage.gameObject.SetActive(false);
			ShowMainMenu(true);
			ResetMultiplayerVariables();
		}

		ResetMultiplayerVariables();
	}
	
	private void OnRemoteSelectedLevelChanged(string data)
	{
		if(showLevelSelect && showLevelSelectAck)
		{
			ScrollListIndexChangedSTEAM(data);
		}
	}
	
	private void OnSteamLobbyEnteredFailed()
	{
		OnConnectionToServerTimedOutSTEAM(this, EventArgs.Empty);
	}
	
	private void OnSteamLobbyEntered()
	{
		SetSteamHostButtonsEnabled(true);
		HideAllMenus();
		buttonPlayLevelSelectSTEAM.gameObject.SetActive(false);
		levelSelectScrollListSTEAM.touchScroll = false;


		ResetMultiplayerVariables();

		StartCoroutine(PrepareToEnterLevelSelectSTEAM());
	}
	
	private void OnButtonBackSteamLobbyClicked(object sender, EventArgs e)
	{
		buttonBackSTEAMLobby.transform.parent.gameObject.SetActive(false);
		ShowSteamModeMenu(true);
		
		foreach(SteamHostButton button in hostArraySteam.Items)
		{
			button.gameObject.SetActive(false);
		}
		
		SteamController.Instance.StopSearchingLobbies();
	}
	
	private void OnButtonBackSteamMultiplayerClicked(object sender, EventArgs e)
	{
		ShowSteamMultiplayer(false);
		ShowSteamModeMenu(true);
	}
	
	private void OnButtonSteamCreateServerClicked(object sender, EventArgs e)
	{
		buttonBackSTEAMLobby.transform.parent.gameObject.SetActive(false);
		
		foreach(SteamHostButton button in hostArraySteam.Items)
		{
			button.gameObject.SetActive(false);
		}
		
		SteamController.Instance.StopSearchingLobbies();
		
		StartCoroutine(CreateServerSteam());
	}

	#endregion
}
