using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

#if USE_DEV_DEBUG
using DebugUtils;
#endif


public partial class MainMenuView : MonoBehaviour, OuyaSDK.IGetProductsListener, OuyaSDK.IPurchaseListener
{
	public void ShowLevelSelectMenuSteam(bool aValue, bool useLocalPrefs)
	{
		DebugConsole.Log("ShowLevelSelectMenuSteam");
		buttonBackLevelSelectSTEAM.transform.parent.gameObject.SetActive(aValue);
		if (aValue)
		{
			PrefsWriter.SetValueCSPM("LevelUnlocked" + GConst.levelInfo[GConst.Level.Level_Bridge].sceneName, true);

			if (SteamController.Instance.IsServer)
			{
				PrefsWriter.SetValue("ConnectionIndex", 0);
				PrefsWriter.SetValue("OnlineMultiplayerServer", true);
				levelSelectScrollListSTEAM.touchScroll = true;
				if (SteamController.Instance.RemoteUserConnected)
				{
					DebugConsole.Log("Showing other player preferences");

					textMeshServerInfoSTEAM.SetText("OTHER_PLAYER_WANTS_TO_PLAY_LEVEL");
					buttonPlayLevelSelectSTEAM.gameObject.SetActive(true);
					levelSelectScrollListSTEAM.touchScroll = true;
					levelPreviewSTEAMParent.gameObject.SetActive(true);
					textMeshPlayerInfoSTEAM.gameObject.SetActive(false);
				}
				else
				{
					textMeshPlayerInfoSTEAM.gameObject.SetActive(true);
				}
			}
			else
			{
				PrefsWriter.SetValue("ConnectionIndex", 1);
				PrefsWriter.SetValue("OnlineMultiplayerServer", false);
				levelPreviewSTEAMParent.gameObject.SetActive(true);
				textMeshServerInfoSTEAM.SetText("WAITING_FOR_SERVER_TO_CHOOSE_LEVEL");
				buttonPlayLevelSelectSTEAM.gameObject.SetActive(false);
				levelSelectScrollListSTEAM.touchScroll = true;
			}

			EnableDisableSliderElements(this.levelSelectScrollListSTEAM, useLocalPrefs);
			this.levelSelectScrollListSTEAM.ResetFocusedItem();
			StartCoroutine(ScrollRemote());
		}
	}
	
	public void OnSteamClientConnected()
	{
		if (SteamController.Instance.IsServer)
		{
			StartCoroutine(PrepareToEnterLevelSelectSTEAM());
		}
	}
	
	public void OnSteamClientDisconnectedSTEAM()
	{
		if (SteamController.Instance.IsServer && SteamController.Instance.InLobby)
		{
			textMeshPlayerInfoSTEAM.SetText("WAITING_FOR_CLIENT");
			
			buttonPlayLevelSelectSTEAM.gameObject.SetActive(false);
			levelPreviewSTEAMParent.gameObject.SetActive(false);
			textMeshPlayerInfoSTEAM.gameObject.SetActive(true);

			GeneralPurposeVariables.STEAMopponentName = null;

			popUpWindow.SetBackGroundButtonAction(OnPopUpHideClicked);
			popUpWindow.SetTitle("ERROR");
			popUpWindow.SetMessage(Language.Instance.GetText("PLAYER_DISCONNECTED"));
			popUpWindow.gameObject.SetActive(true);

			if (inPrepareToEnterLevelSelectSTEAM)
			{
				SteamController.Instance.LeaveLobby();
				inPrepareToEnterLevelSelectSTEAM = false;
				popupStatusMessage.gameObject.SetActive(false);
				ShowMainMenu(true);
				ResetMultiplayerVariables();
			}
			
			ResetMultiplayerVariables();
		}
	}
	
	public void ShowSTEAMLobbySearch(bool show, uint gameType = 0)
	{
		buttonBackSTEAMLobby.transform.parent.gameObject.SetActive(show);
		if (show)
		{
			StartCoroutine(AnimateSearchingForHostMessage(this.textMeshSearchingForServersSTEAM, Language.Instance.GetText("SEARCHING_FOR_HOSTS")));
			StartCoroutine(DelayedAutoCreateServer());
		}
		textMeshNetworkRelatedMessages.gameObject.SetActive(false);
		if (show)
		{
			SteamController.Instance.EnableLobbySearching();
			SteamController.Instance.SearchForLobbies(gameType, GConst.GetLastUnlockedLevelIndex());
		}
		else 
		{
			SteamController.Instance.StopSearchingLobbies();
		}
	}
	
	private IEnumerator DelayedAutoCreateServer()
	{
		int i;
		int secondsWithoutServerFound = 0;
		
		while (buttonBackSTEAMLobby.gameObject.activeInHierarchy)
		{
			secondsWithoutServerFound++;
			
			for (i=0; i<hostArraySteam.Items.Count; i++)
			{
				if (hostArraySteam.Items[i].gameObject.activeInHierarchy)
				{
					secondsWithoutServerFound = 0;
					break;
				}
			}

			if (secondsWithoutServerFound > 15)
			{
				buttonBackSTEAMLobby.transform.parent.gameObject.SetActive(false);
				purchaseStatusMessage.gameObject.SetActive(true);
				purchaseStatusMessage.SetText("NO_SERVER_CREATE_ONE");
				yield return new WaitForSeconds(3.0f);
				OnButtonSteamCreateServerClicked(this, EventArgs.Empty);
				break;
			}
			else
			{
				yield return new WaitForSeconds(1.0f);
			}
		}
	}
	
	public void ShowWifiLobby(bool aValue)
	{
		buttonBackLobby.transform.parent.gameObject.SetActive(aValue);
		textMeshNetworkRelatedMessages.gameObject.SetActive(false);
		if (aValue)
		{
			if (textFieldIp != null) 
			{
				textFieldIp.gameObject.SetActive(false);
				textEnterServerIP.gameObject.SetActive(false);
				buttonManualConnectEstablishConnection.gameObject.SetActive(false);
				buttonManualConnect.gameObject.SetActive(true);
			}

			StartLookingForServers(hostArray, textMeshSearchingForServers);
		}
		else
		{
			StopLookingForServers();
		}
	}
	
	public void ShowLevelSelectMenu(bool aValue)
	{
		DebugConsole.Log("ShowLevelSelectMenu");
		SetBeanstalkStatus();
		inGameMessageTextCentered.gameObject.SetActive(false);
		buttonBackLevelSelect.transform.parent.gameObject.SetActive(aValue);
		PrefsWriter.SetValueCSPM("LevelUnlocked" + GConst.levelInfo[GConst.Level.Level_Bridge].sceneName, true);
		if (availablePoints)
		{
			availablePoints.text = PrefsWriter.GetValueCS("L.U.P.", 0).ToString();
		}
		if (aValue)
		{
			TweenKnights();
			EnableDisableSliderElements(this.levelSelectScrollList, true);
			this.levelSelectScrollList.ResetFocusedItem();
		}
	}

	private void ShowLevelXpMultiplier(bool show, int lvlIndex)
	{
		textLevelXpMultiplier.gameObject.SetActive(show);
		if (show)
		{
			textLevelXpMultiplier.SetText(Language.Instance.GetText("XP") + " " + Language.Instance.GetText("MULTIPLIER") + "\n" + 
			                                  GConst.levelInfo[(GConst.Level)(lvlIndex + 2)].difficultyXPMultiplier.ToString("0.0") + "X");
		}
	}
	
	public void ShowOptionsMenu(bool aValue)
	{
		buttonBackOptions.transform.parent.gameObject.SetActive(aValue);
		if (aValue)
		{
			if (GConst.SteamBuild)
			{
				qualityOptionsParent.SetActive(true);
				steamMultiOptionsParent.SetActive(true);
				int graphicsChoice = PrefsWriter.GetValue("GRAPHICS_QUALITY", 0);
				bool publicMatchmaking = PrefsWriter.GetValue("PUBLIC_MATCHMAKING", true);
				
				SetQualityButtons(graphicsChoice);
				SetSteamMultiButtons(publicMatchmaking);
			}
			if (textNumberPlayerSlot)
			{
				textNumberPlayerSlot.SetText((PrefsWriter.GetValue("CharacterSlot", 0) + 1).ToString());
			}
			
			TweenKnights();

			if (GConst.DemoBuild == false || Application.platform == RuntimePlatform.Android)
			{	
				if (buttonRestorePurchases)
				{	
					buttonRestorePurchases.gameObject.SetActive(false);
				}
			}
			if (GConst.SamsungBuild)
			{
				buttonCustomizeButtonPositions.gameObject.SetActive(false);
			}

			if (buttonAwesomeGames && GConst.Use3rdPartyAppStores)
			{
				buttonAwesomeGames.gameObject.SetActive(false);	
			}
		} 
	}
	
	private void SetSteamMultiButtons(bool publicMatchmaking)
	{
		Color unselectedColor = new Color(150.0f / 255.0f, 150.0f / 255.0f, 150.0f / 255.0f);
		Color red = Color.red;
		if (publicMatchmaking)
		{
			multiPublicButton.renderer.material.color = red;
			multiFriendsButton.renderer.material.color = unselectedColor;
			multiPublicButton.collider.enabled = false;
			multiFriendsButton.collider.enabled = true;
			multiFriendsButton.ComputeRectangleBoundaries();
			multiPublicButton.ComputeRectangleBoundaries();
			PrefsWriter.SetValue("PUBLIC_MATCHMAKING", true);
		}
		else 
		{
			multiPublicButton.renderer.material.color = unselectedColor;
			multiFriendsButton.renderer.material.color = red;
			multiPublicButton.collider.enabled = true;
			multiFriendsButton.collider.enabled = false;
			multiPublicButton.ComputeRectangleBoundaries();
			multiFriendsButton.ComputeRectangleBoundaries();
			PrefsWriter.SetValue("PUBLIC_MATCHMAKING", false);
		}
	}
	
	private void SetQualityGraphics(int qualityLevel)
	{
		switch (qualityLevel)
		{
			case 0:
				QualitySettings.SetQualityLevel(0);
				break;
			case 1:
				QualitySettings.SetQualityLevel(3);
				break;
			case 2:
				QualitySettings.SetQualityLevel(5);
				break;
		}
	}
	
	private void SetQualityButtons(int qualityLevel)
	{
		Color unselectedColor = new Color(150.0f / 255.0f, 150.0f / 255.0f, 150.0f / 255.0f);
		Color red = Color.red;
		switch (qualityLevel)
		{
			case 0:
				qualityLowButton.renderer.material.color = red;
				qualityMediumButton.renderer.material.color = unselectedColor;
				qualityHighButton.renderer.material.color = unselectedColor;
				
				qualityLowButton.collider.enabled = false;
				qualityMediumButton.collider.enabled = true;
				qualityHighButton.collider.enabled = true;
				break;
			case 1:
				qualityLowButton.renderer.material.color = unselectedColor;
				qualityMediumButton.renderer.material.color = red;
				qualityHighButton.renderer.material.color = unselectedColor;
				
				qualityLowButton.collider.enabled = true;
				qualityMediumButton.collider.enabled = false;
				qualityHighButton.collider.enabled = true;
				break;
			case 2:
				qualityLowButton.renderer.material.color = unselectedColor;
				qualityMediumButton.renderer.material.color = unselectedColor;
				qualityHighButton.renderer.material.color = red;
				
				qualityLowButton.collider.enabled = true;
				qualityMediumButton.collider.enabled = true;
				qualityHighButton.collider.enabled = false;				
				break;
		}
		qualityHighButton.ComputeRectangleBoundaries();
		qualityMediumButton.ComputeRectangleBoundaries();
		qualityLowButton.ComputeRectangleBoundaries();
	}
	
	private void GetInfoAboutPromoPeriod()
	{
		if (!PrefsWriter.GetValue("PROMO_PERIOD_DATA_RECEIVED_2", false) && ConditionalCompile.IsNetworkReachable)
		{
			if (!PrefsWriter.GetValueCS("noob at device", true) || PrefsWriter.GetValue("CharacterSlot", 0) != 0)
			{
				PrefsWriter.SetValue("PROMO_PERIOD_DATA_RECEIVED_2", true);
				PrefsWriter.SetValue("GAME_FIRST_LAUNCHED_DURING_PROMO_PERIOD_2", false);
				return;
			}
			StartCoroutine(GetInfoAboutPromoPeriodCR());
		}
	}
	
	private IEnumerator GetInfoAboutPromoPeriodCR()
	{
		WWW www = new WWW("http://www.zenvavo.com/sale_promo_period.txt");
		yield return www;
		if (www.error != null)
		{
			print(www.error);
		}
		else {
			string[] param = StringUtils.GetStringParamsFromString(www.text);
			if (param.Length == 6)
			{
				if (System.DateTime.Now > new System.DateTime(int.Parse(param[0]), int.Parse(param[1]), int.Parse(param[2])) && System.DateTime.Now < new System.DateTime(int.Parse(param[3]), int.Parse(param[4]), int.Parse(param[5])))
				{
					PrefsWriter.SetValue("GAME_FIRST_LAUNCHED_DURING_PROMO_PERIOD_2", true);
				}
				else
				{
					PrefsWriter.SetValue("GAME_FIRST_LAUNCHED_DURING_PROMO_PERIOD_2", false);
				}
				PrefsWriter.SetValue("PROMO_PERIOD_DATA_RECEIVED_2", true);
			}
		}
	}
	
	public void ShowMainMenu(bool aValue)
	{
		inGameMessageTextCentered.gameObject.SetActive(false);
		buttonSinglePlayer.transform.parent.parent.gameObject.SetActive(aValue);
		if (aValue)
		{
			if (Language.Instance.CurrentLanguage == SystemLanguage.Chinese &&
			    LogoMuffinKnightChinese)
			{
				LogoMuffinKnightChinese.SetActive(true);
				logoMuffinKnight.gameObject.SetActive(false);
			}
			if (GConst.UseNearMe == false)
			{
				buttonNearMe.gameObject.SetActive(false);
				buttonOptionsLowerRight.gameObject.SetActive(false);
			}
			else 
			{
				buttonOptions.gameObject.SetActive(false);
				buttonOptionsLowerRight.gameObject.SetActive(true);
			}
			
			if (GConst.HideYoutubeFacebookTwitter && slidingMenuExtras)
			{
				slidingMenuExtras.gameObject.SetActive(false);
			}

			if (GConst.ChinaMobile == false && buttonMoreGamesChinaMobile)
			{
				buttonMoreGamesChinaMobile.gameObject.SetActive(false);
			}

			TweenKnights();
			
			if (buttonAchievements) buttonAchievements.gameObject.SetActive(false);
			if (buttonLeaderboards) buttonLeaderboards.gameObject.SetActive(false);

			if (buttonTwitter) buttonTwitter.gameObject.SetActive(false);
			if (buttonYouTube) buttonYouTube.gameObject.SetActive(false);
			if (buttonFacebook) buttonFacebook.gameObject.SetActive(false);
			
			if (buttonMultiplayerLocal) buttonMultiplayerLocal.gameObject.SetActive(false);
			if (buttonMultiplayerOnline) buttonMultiplayerOnline.gameObject.SetActive(false);
			
			if (slidingMenuExtras && slidingMenuExtras.slidingBackground)
			{
				slidingMenuExtras.slidingBackground.gameObject.SetActive(false);
			}
			
			if (slidingMenuGameCenter && slidingMenuGameCenter.slidingBackground)
			{
				slidingMenuGameCenter.slidingBackground.gameObject.SetActive(false);
			}
			
			if (slidingMenuMultiplayer && slidingMenuMultiplayer.slidingBackground)
			{
				slidingMenuMultiplayer.slidingBackground.gameObject.SetActive(false);
			}

			buttonSinglePlayer.UpdateAppearanceBasedOnSelected();
		}
		else if (Language.Instance.CurrentLanguage == SystemLanguage.Chinese &&
		         LogoMuffinKnightChinese)
		{
			LogoMuffinKnightChinese.SetActive(false);
		}
		
		if (GConst.OuyaBuild)
		{
			if (moreLevelsOuyaProduct == null)
			{
				var products = new List<OuyaSDK.Purchasable>();
				products.Add(new OuyaSDK.Purchasable("com.zenvavo.muffinknightfree.alllevels"));
				OuyaSDK.requestProductList(products);
				ouyaRequestType = OuyaRequestType.MORE_LEVELS;
			}
		}
	}
	
	private IEnumerator ShowICloudIconForSomeSec()
	{
		bool activateICloudIcon = true;
		iCloudSyncIcon.gameObject.SetActive(activateICloudIcon);

		if (activateICloudIcon)
		{
			float time = 3.0f;
			while (time >= 0.0f && !GeneralPurposeVariables.ReceivedUpdatesFromICloud)
			{
				yield return null;
				time -= Time.deltaTime;
			}
		}
		iCloudSyncIcon.gameObject.SetActive(false);
	}
	
	
	private void TweenMainMenu()
	{
		iTween.StopByName(knightRed, "knightRedTween");
		iTween.StopByName(knightRed, "knightRedScaleTween");
		
		knightRed.MoveTo(knightRedPosMainEnd.position, 0.5f, 0, EaseType.easeOutExpo, "knightRedTween");
		knightRed.ScaleTo(knightRedPosMainEnd.lossyScale, 0.5f, 0, EaseType.easeOutExpo, "knightRedScaleTween");
		
		iTween.StopByName(muffinLarge, "muffinLargeTween");
		muffinLarge.MoveTo(muffinPosMain.position, 0.5f, 0, EaseType.easeOutExpo, "muffinLargeTween");
		
		iTween.StopByName(knightBlue, "knightBlueTween");
		knightBlue.MoveTo(knightBluePosOutside.position, 0.5f, 0, EaseType.easeOutExpo, "knightBlueTween");
	}
	
	public void ShowCustomizeButtonsPositionsMenu(bool aValue)
	{
		buttonPostionCamera.gameObject.SetActive(aValue);
		buttonPostionCamera.transform.GetChild(0).gameObject.SetActive(aValue);
		buttonPostionCamera.enabled = aValue;
		buttonBackButtonPositions.transform.parent.gameObject.SetActive(aValue);
		if (aValue)
		{
			TweenKnights();
			GUILayoutCreator guiLayoutCreator = buttonPostionCamera.transform.GetChild(0).GetComponent<GUILayoutCreator>();
			if (guiLayoutCreator)
			{
				guiLayoutCreator.Init();
			}
			else
			{
				DebugMuffin.LogError("LayoutManager not found");
			}
		}
	}
	
	public void ResetButtonPositions()
	{
		GUILayoutCreator guiLayoutCreator = buttonPostionCamera.transform.GetChild(0).GetComponent<GUILayoutCreator>();
		if (guiLayoutCreator)
		{
			guiLayoutCreator.LoadDefaultButtonPosFromPref();
		}
		else
		{
			DebugMuffin.LogError("LayoutManager not found");
		}
	}
	
	public void ShowSteamMultiplayerMenu(bool aValue)
	{
		if (aValue)
		{
			TweenMultiplayer();
		}
		else {
			textMeshMultiplayerStatus.gameObject.SetActive(aValue);
		}
		buttonBackSteamMultiplayer.transform.parent.gameObject.SetActive(aValue);
	}
	
	public void ShowLocalMultiplayerMenu(bool aValue)
	{
		if (aValue)
		{
			TweenMultiplayer();
		}
		else {
			textMeshMultiplayerStatus.gameObject.SetActive(aValue);
		}
		buttonBackLocalMultiplayer.transform.parent.gameObject.SetActive(aValue);
	}
	
	private void TweenMultiplayer()
	{
		iTween.StopByName(muffinLarge, "muffinLargeTween");
		muffinLarge.MoveTo(muffinPosMulti.position, 0.5f, 0, EaseType.easeOutExpo, "muffinLargeTween");
		
		iTween.StopByName(knightRed, "knightRedTween");
		iTween.StopByName(knightRed, "knightRedScaleTween");
		iTween.StopByName(knightBlue, "knightBlueTween");
		
		knightRed.MoveTo(knightRedPosMulti.position, 0.5f, 0, EaseType.easeOutExpo, "knightRedTween");
		knightRed.ScaleTo(knightRedPosMulti.lossyScale, 0.5f, 0, EaseType.easeOutExpo, "knightRedScaleTween");
		knightBlue.MoveTo(knightBluePosMulti.position, 0.5f, 0, EaseType.easeOutExpo, "knightBlueTween");
		knightBlue.ScaleTo(knightBluePosMulti.lossyScale, 0.5f, 0, EaseType.easeOutExpo, "knightBlueScaleTween");
	}
	
	public void SetHostButtonsEnabled(bool on)
	{
		foreach(HostButton hostButton in hostArray.Items)
		{
			hostButton.enabled = on;
		}
	}
	
	public void SetSteamHostButtonsEnabled(bool on)
	{
		foreach (SteamHostButton hostButton in hostArraySteam.Items)
		{
			hostButton.enabled = on;
		}
	}
	
	public void ShowMultiplayerHelpMenu(bool aValue)
	{
		buttonBackMultiplayerHelp.transform.parent.gameObject.SetActive(aValue);
	}
	
	public void ShowCreditsMenu(bool aValue)
	{
		buttonBackCredits.transform.parent.gameObject.SetActive(aValue);
		if (aValue && !GConst.ChinaMobile)
		{
			textRennetixCredits.gameObject.SetActive(false);
		}
		if (aValue)
		{
			TweenKnights();
		}
	}
	
	private IEnumerator ScrollRemote()
	{
		while (this.buttonBackLevelSelectWL.gameObject.activeInHierarchy)
		{
			levelSelectScrollListWL.ScrollPosition = Mathf.Lerp(levelSelectScrollListWL.ScrollPosition, this.receivedScrollPos, Time.deltaTime * 20f);
			yield return null;
		}
	}
	
	[RPC]
	private void ScrollListIndexChangedRPC(float aScrollPos)
	{
		this.receivedScrollPos = aScrollPos;
	}

	private void ShowAcceptMultiplayerMatchMakingButton(bool value, bool showInstantly)
	{
		if (buttonGCFindMatch && textAcceptMultiplayerMatches && checkmarkAcceptMultiplayerMatches)
		{
			if (value)
			{
				bool gameCenterPreference = true;
				if (buttonBackLevelSelect.gameObject.activeInHierarchy && gameCenterPreference)
				{
					if (!buttonGCFindMatch.gameObject.activeInHierarchy)
					{
						buttonGCFindMatch.gameObject.SetActive(true);
						textAcceptMultiplayerMatches.gameObject.SetActive(true);
						checkmarkLoadingAnimation.SetActive(false);
					}
					
					if (!showingMatchMakingLoadingAnimation)
					{
						checkmarkLoadingAnimation.SetActive(false);
					}
					
					if (findMatchPressed)
					{
						textAcceptMultiplayerMatches.SetText("ACCEPTING_MULTIPLAYER_INVITES");
					}
					else
					{
						textAcceptMultiplayerMatches.SetText("NOT_ACCEPTING_MULTIPLAYER_INVITES");
					}
					
					if (showInstantly)
					{
						if (findMatchPressed && !checkmarkLoadingAnimation.activeInHierarchy)
						{
							checkmarkAcceptMultiplayerMatches.SetActive(true);
						}
						else
						{
							checkmarkAcceptMultiplayerMatches.SetActive(false);
						}
					}
					else
					{
						StartCoroutine(ShowCheckmarkDelayed(findMatchPressed));
					}
				}
				else
				{
					buttonGCFindMatch.gameObject.SetActive(false);
					textAcceptMultiplayerMatches.gameObject.SetActive(false);
				}
			}
			else 
			{
				buttonGCFindMatch.gameObject.SetActive(false);
				textAcceptMultiplayerMatches.gameObject.SetActive(false);
			}
		}
	}
}
