/*
 * Runs the main menu: settings toggles, switching between sub-menus, loading-screen content, and
 * multiplayer setup over the local network and Steam lobbies. Settings are read and written
 * through PrefsWriter, and each toggle redraws its checkmark from the stored value. On the local
 * network, a client picks a discovered host or types an IP. On connect, the server and client
 * exchange "name^version" strings, connection order and per-level unlock flags by RPC, and a
 * version mismatch shows a popup and disconnects. Steam play creates or joins a lobby through
 * SteamController and sends unlock flags as comma-separated strings. ShowLoadingScreen runs before
 * every level load and picks a fixed tip, a stats panel or a random tip.
 */
using System.Linq;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using System.Text;
using ManagedSteam.SteamTypes;
using static OuyaSDK;
using ProductData = OuyaSDK.ProductData;
using Purchasable = OuyaSDK.Purchasable;
using System.Security.Cryptography.X509Certificates;

using Random = UnityEngine.Random;
using LitJson;


public partial class MainMenuView : MonoBehaviour, IGetProductsListener, IPurchaseListener
{
	/// <summary>
	/// Flips the stored flag, which is off when never set, then redraws the checkmark from the
	/// stored value so the UI always matches what was saved.
	/// </summary>
	private void OnButtonBluetoothTogglePressed(object sender, System.EventArgs ea)
	{
		bool value = !PrefsWriter.GetValue<bool>("BluetoothArcadeOn", false);
		PrefsWriter.SetValue<bool>("BluetoothArcadeOn", value);
		
		SetCheckMarkEnabled(checkmarkBluetoothArcade, PrefsWriter.GetValue<bool>("BluetoothArcadeOn", false));
		if(value) Analytics.logEvent("SETTINGS", "BLUETOOTH", "ON");
		else Analytics.logEvent("SETTINGS", "BLUETOOTH", "OFF");
	}

	private void OnButtonBluetoothHelpPressed(object sender, System.EventArgs ea)
	{
		buttonBluetoothHelpBack.transform.parent.gameObject.SetActive(true);
		ShowOptionsMenu(false);
	}

	private void OnButtonBluetoothHelpBackPressed(object sender, System.EventArgs ea)
	{
		buttonBluetoothHelpBack.transform.parent.gameObject.SetActive(false);
		ShowOptionsMenu(true);
	}

	public static bool GameFeedActive()
	{
		return PrefsWriter.GetValue<bool>("GameFeed_On", false);
	}

	/// <summary>
	/// Chooses which tween to run from whichever menu is visible: the main menu if the
	/// single-player button is active, otherwise the local multiplayer menu. If neither is active,
	/// nothing moves, but the top-right options button is still hidden.
	/// </summary>
	private void TweenKnights()
	{
		buttonOptionsTopRight.gameObject.SetActive(false);
		if(buttonSinglePlayer.gameObject.activeInHierarchy)
		{
			TweenMainMenu();
		}
		else if(buttonBackLocalMultiplayer.gameObject.activeInHierarchy)
		{
			TweenMultiplayer();
		}
	}

	/// <summary>
	/// Voice effects default to on, so the first press turns them off. The new value is pushed to
	/// VoiceManager at once, so playback changes without a restart.
	/// </summary>
	private void OnbuttonVoiceFXTogglePressed(object sender, System.EventArgs ea)
	{
		bool vfxOn = !PrefsWriter.GetValue<bool>("VoiceFxOn", true);
		PrefsWriter.SetValue<bool>("VoiceFxOn", vfxOn);
		VoiceManager.VfxOn = vfxOn;
		
		if(vfxOn) Analytics.logEvent("SETTINGS", "VOICEFX", "ON");
		else Analytics.logEvent("SETTINGS", "VOICEFX", "OFF");
		SetCheckMarkEnabled(checkmarkVoiceFx, PrefsWriter.GetValue<bool>("VoiceFxOn", true));
	}

	private void OnButtonCustomizeButtonPositionsClicked(object sender, System.EventArgs eventArgs)
	{
		ShowOptionsMenu(false);
		NGUICamera.SetActive(true);
		customizeControlsMenu.gameObject.SetActive(true);
	}

	/// <summary>
	/// Co-op builds go back to the local mode menu, which sits between the main menu and local
	/// multiplayer; other builds go straight back to the main menu.
	/// </summary>
	private void OnButtonBackLocalMultiplayerClicked(object sender, System.EventArgs eventArgs)
	{
		ShowLocalMultiplayerMenu(false);

		if (GConst.UseCoopMultiplayer)
		{
			ShowLocalModeMenu(true);
		}
		else
		{
			ShowMainMenu(true);
		}
	}

	private void OnButtonBackMultiplayerHelpClicked(object sender, System.EventArgs eventArgs)
	{
		ShowMultiplayerHelpMenu(false);
		ShowLocalMultiplayerMenu(true);
	}

	/// <summary>
	/// Each sub-menu is shown or hidden by toggling the parent object of its back button, so the
	/// button must stay a direct child of its menu root.
	/// </summary>
	private void ShowLocalModeMenu(bool value)
	{
		buttonBackLocalModeMenu.transform.parent.gameObject.SetActive(value);
	}

	private void ShowOnlineModeMenu(bool value)
	{
		buttonBackOnlineModeMenu.transform.parent.gameObject.SetActive(value);
	}

	private void OnButtonBackCreditsClicked(object sender, System.EventArgs eventArgs)
	{
		ShowCreditsMenu(false);
		ShowOptionsMenu(true);
	}

	private void OnButtonCreditsClicked(object sender, System.EventArgs eventArgs)
	{
		ShowCreditsMenu(true);
		ShowOptionsMenu(false);
	}

	private void OnButtonAboutMultiplayerClicked(object sender, System.EventArgs eventArgs)
	{
		ShowMultiplayerHelpMenu(true);
		ShowLocalMultiplayerMenu(false);
	}

	private void OnButtonCreateClicked(object sender, System.EventArgs eventArgs)
	{
		StartCoroutine(CreateServer());
	}

	/// <summary>
	/// Joins only when the host's advertised multiplayer version is 9, the same number this build
	/// appends after '^' in its own player string. Host buttons stay disabled until the connect
	/// succeeds or times out.
	/// </summary>
	private void OnButtonHostClicked(object sender, System.EventArgs eventArgs)
	{
		HostButton hostButton = (HostButton)sender;

		if(hostButton.MultiplayerVersionNumber == 9)
		{
			TextMeshExtensions.DisplayTextMessage(textMeshNetworkRelatedMessages,this,3.9f,Language.Instance.GetText("CONNECTING_TO_SERVER"));
			ConnectToIP(hostButton.ServerIP);
			SetHostButtonsEnabled(false);
		}
		else
		{
			ShowMultiplayerIncompatibleVersions(true, hostButton.HostName);
		}
	}

	/// <summary>
	/// Steam joins hide every menu first. The host buttons are re-enabled by the Steam timeout
	/// handler if the join fails.
	/// </summary>
	private void OnButtonSteamHostClicked(object sender, System.EventArgs args)
	{
		HideAllMenus();
		TextMeshExtensions.DisplayTextMessage(textMeshNetworkRelatedMessages,this,3.9f,Language.Instance.GetText("CONNECTING_TO_SERVER"));
		SetSteamHostButtonsEnabled(false);
		SteamHostButton button = sender as SteamHostButton;
		SteamController.Instance.JoinLobby(button.lobbyID);
	}

	/// <summary>
	/// Same flow as pressing a Steam host button, for joins started from code with a known lobby
	/// ID.
	/// </summary>
	private void ProgrammaticJoinLobby(SteamID lobbyID)
	{
		HideAllMenus();
		
		TextMeshExtensions.DisplayTextMessage(textMeshNetworkRelatedMessages, this, 3.9f, Language.Instance.GetText("CONNECTING_TO_SERVER"));
		SetSteamHostButtonsEnabled(false);
		
		SteamController.Instance.JoinLobby(lobbyID);
	}

	


	/// <summary>
	/// Each named tween is stopped before a new one is started under the same name, so a tween
	/// still running cannot fight the new move. The knights and muffin slide out before the Wi-Fi
	/// lobby appears.
	/// </summary>
	private void OnButtonJoinClicked(object sender, System.EventArgs eventArgs)
	{
		ShowLocalMultiplayerMenu(false);

		iTween.StopByName(knightRed, "knightRedTween");
		iTweenExtensions.MoveTo(knightRed, knightRedPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "knightRedTween");
		iTween.StopByName(knightRed, "knightRedScaleTween");
		iTweenExtensions.ScaleTo(knightRed, knightRedPosOutside.lossyScale, 0.5f, 0f, EaseType.easeOutExpo, "knightRedScaleTween");
		
		iTween.StopByName(muffinLarge, "muffinLargeTween");
		iTweenExtensions.MoveTo(muffinLarge, muffinPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "muffinLargeTween");
		iTween.StopByName(knightBlue, "knightBlueTween");
		iTweenExtensions.MoveTo(knightBlue, knightBluePosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "knightBlueTween");
		
		ShowWifiLobby(true);
	}

	/// <summary>
	/// Clears the list of discovered hosts and hides every host button, so a stale host is not
	/// shown when the lobby is opened again. The Steam list exists only in Steam builds.
	/// </summary>
	private void OnButtonBackLobbyClicked(object sender, System.EventArgs eventArgs)
	{
		hostInfoMessagesReceived.Clear();
		for(int i = 0; i < hostArray.Items.Count; i++)
		{
			hostArray.Items[i].gameObject.SetActive(false);
		}
		
		if (GConst.SteamBuild)
		{
			for (int i = 0; i < hostArraySteam.Items.Count; i++)
			{
				hostArraySteam.Items[i].gameObject.SetActive(false);
			}
		}

		ShowWifiLobby(false);
		ShowLocalMultiplayerMenu(true);
	}

	private void SetMouseCursorActive(bool value)
	{
		Screen.showCursor = value;
	}

	private void RetrieveFriendScores()
	{
		
	}

	private void OnFacebookLoggedIn()
	{
		RetrieveFBScores();
	}
	
	private void RetrieveFBScores()
	{
		
	}
	
	private void OnFacebookScoresReceived(object obj)
	{
		
	}
	
	private void OnRequestFailed(string msg)
	{
		
	}

	private void OnPlayerAuthenticated()
	{
		RetrieveFriendScores();
	}

	/// <summary>
	/// Only single player runs the knight tweens. Both modes place the loading screen at the same
	/// anchor. The random value is drawn once and decides between monster stats, player stats and a
	/// tip further down.
	/// </summary>
	private void ShowLoadingScreen(int levelToLoad)
	{
		ConditionalCompile.ToggleCursor(false);

		if(PrefsWriter.PlayMode == PlayMode.SinglePlayer)
		{
			TweenKnights();
			loadingScreen.transform.position = loadingScreenPos.position;
			loadingScreen.transform.localScale = loadingScreenPos.localScale;
		}
		else
		{
			loadingScreen.transform.position = loadingScreenPos.position;
			loadingScreen.transform.localScale = loadingScreenPos.localScale;
		}

		var randomValue = UnityEngine.Random.value;
		
		loadingScreen.Show();

		// With the bridge level unlocked, randomValue < 0.45 shows monster stats, randomValue > 0.55 shows player
		// stats, and the remaining 10% shows a tip. Before that level is unlocked, the bands
		// shrink to 0.05 each, so tips fill 90%.
		var tipRatio = 0.33f;
		var statRatio = 0.33f;

		//This is the min distribution for loading tips if the player has unlocked the second level.
		if(PrefsWriter.GetValueCSPM<bool>("LevelUnlocked" + GConst.levelInfo[GConst.Level.Level_Bridge].sceneName, false))
		{
			tipRatio = 0.45f;
			statRatio = 0.45f;
		}
		else //Alternatively tips will be more frequent than stats early in the game.
		{
			tipRatio = 0.05f;
			statRatio = 0.05f;
		}

		//Catch for objective tips in multiplayer
		int onlineMatchesPlayed = PrefsWriter.GetValue<int>("5", 0);

		// In either versus mode, level 9 always gets its own tip and skips the rest.
		if (PrefsWriter.PlayMode == PlayMode.MultiplayerVSLocal || PrefsWriter.PlayMode == PlayMode.MultiplayerVSOnline)
		{
			if (levelToLoad == 9)
			{
				loadingScreen.ShowTip(Language.Instance.GetText("MULTIPLAYER_TIP_BEANSTALK"));
				return;
			}
		}

		// While the stored value under key "5" is below 5, versus games on any other level show
		// the objective tip for their mode instead of random content.
		if (onlineMatchesPlayed < 5 && PrefsWriter.PlayMode == PlayMode.MultiplayerVSLocal &&
			levelToLoad != 9)
		{
			loadingScreen.ShowTip( Language.Instance.GetText("MULTIPLAYER_LOADING_OBJECTIVE_VERSUS_LOCAL") );
			return;
		}
		else if( onlineMatchesPlayed < 5 && PrefsWriter.PlayMode == PlayMode.MultiplayerVSOnline &&
			levelToLoad != 9)
		{
			loadingScreen.ShowTip( Language.Instance.GetText("MULTIPLAYER_LOADING_OBJECTIVE_VERSUS_ONLINE") );
			return;
		}
		else if (PrefsWriter.GetValue<int>(Prefs.SANTA_S_IN_A_HURRY, 0) < 3 && levelToLoad == 7)
		{
			PrefsWriter.SetValue<int>(Prefs.SANTA_S_IN_A_HURRY, PrefsWriter.GetValue<int>(Prefs.SANTA_S_IN_A_HURRY, 0) + 1);
			loadingScreen.ShowTip( Language.Instance.GetText("SANTA_S_IN_A_HURRY") );
			return;
		}


		// If the chosen stats panel has nothing to show, a random tip is shown instead.
		// Random.Range with integers excludes the upper bound, so the tip index runs from
		// TIP_START_INDEX to 5.
		if (randomValue < statRatio)
		{
			//If there are not stats to show show tips
			if(!ShowMonsterStats())
				loadingScreen.ShowTip( Language.Instance.GetText("LOADING_TIP_" + UnityEngine.Random.Range(GConst.TIP_START_INDEX, 6)) );
		}
		else if (randomValue > (1- tipRatio))
		{
			//If there are not stats to show show tips
			if(!ShowPlayerStats())
				loadingScreen.ShowTip( Language.Instance.GetText("LOADING_TIP_" + UnityEngine.Random.Range(GConst.TIP_START_INDEX, 6)) );
		}
		else
		{
			loadingScreen.ShowTip( Language.Instance.GetText("LOADING_TIP_" + UnityEngine.Random.Range(GConst.TIP_START_INDEX, 6)) );
		}
		
	}


	/// <summary>
	/// Picks one unlocked character at random and shows its lifetime use, kill and death counts,
	/// read from keys built from the character type's name. Returns false when no character is
	/// unlocked, so the caller falls back to a tip.
	/// </summary>
	private bool ShowPlayerStats()
	{
		var unlockedChars = GetUnlockedCharacter();
		if (unlockedChars.Count > 0)
		{
			var index = UnityEngine.Random.Range(0, unlockedChars.Count);
			var selectedChar = unlockedChars[index];

			var lifetimeUseCount = PrefsWriter.GetValueCSPM<int>("UserUsed_" + (PlayerType.CharacterType)selectedChar, 0);
			var lifetimeKillCount = PrefsWriter.GetValueCSPM<int>("KillerOnTheRoad_" + (PlayerType.CharacterType)selectedChar, 0);
			var lifetimeDeathCount = PrefsWriter.GetValueCSPM<int>("deadManWalking_" + (PlayerType.CharacterType)selectedChar, 0);

			loadingScreen.ShowCharacterStats((PlayerType.CharacterType)selectedChar, lifetimeUseCount, lifetimeKillCount, lifetimeDeathCount);
			return true;
		}
		else
		{
			return false;
		}
	}


	/// <summary>
	/// Checks the first 16 entries of CHARACTER_NAMES and returns the indices of unlocked ones;
	/// these indices are cast straight to PlayerType.CharacterType.
	/// </summary>
	private List<int> GetUnlockedCharacter()
	{
		var unlockedCharacters = new List<int>();
		for (int i = 0; i < 16; i++)
		{
			if(PrefsWriter.GetValueCSPM<bool>("CharacterUnlocked" + GConst.CHARACTER_NAMES[i], false))
				unlockedCharacters.Add(i);
		}
		return unlockedCharacters;
	}
	
	/// <summary>
	/// Picks a monster index from 0 up to and including the value from GetLastUnlockedMonster, then
	/// shows its three stored counters. Returns false when that value is -1.
	/// </summary>
	private bool ShowMonsterStats()
	{
		var lastUnlockedMonster = GetLastUnlockedMonster();
		if (lastUnlockedMonster != -1)
		{
			var index = UnityEngine.Random.Range(0, lastUnlockedMonster + 1);
			var killedByCount = PrefsWriter.GetValueCSPM<int>("KilledBy_" + ((MonsterType)index).ToString(), 0);
			var dyingWithAngerCount = PrefsWriter.GetValueCSPM<int>("DyingWithAnger_" + ((MonsterType)index).ToString(), 0);
			var ownedItCount = PrefsWriter.GetValueCSPM<int>("OwnedIt_" + ((MonsterType)index).ToString(), 0);

			loadingScreen.ShowMonsterStats((MonsterType)index, killedByCount, dyingWithAngerCount, ownedItCount);
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Walks levels from the last one down, stopping above Level_Meadow, and adds up the monsters
	/// of each locked level until the first unlocked level is met. For example, with
	/// MONSTER_LIST_END at 20 and the last two levels locked holding 3 and 4 monsters, it returns
	/// 12, the index of the last unlocked monster. If the locked count reaches MONSTER_LIST_END, it returns -1.
	/// </summary>
	private int GetLastUnlockedMonster()
	{
		var lockedMonsterCount = 0;
		for (int i = GConst.levelInfo.Count - 1; i > (int)GConst.Level.Level_Meadow; i--)
		{
			if (PrefsWriter.GetValueCSPM<bool>("LevelUnlocked" + GConst.levelInfo[(GConst.Level)i].sceneName, false) == false)
			{
				lockedMonsterCount += GConst.levelInfo[(GConst.Level)i].monsterCountOnLevel;
			}
			else
			{
				break;
			}
		}
		if (lockedMonsterCount >= (int)MonsterType.MONSTER_LIST_END)
			return -1;
		return (int)MonsterType.MONSTER_LIST_END - lockedMonsterCount - 1;
	}

	/// <summary>
	/// Reveals the IP entry field and its confirm button, and hides this button so it cannot be
	/// pressed twice.
	/// </summary>
	private void OnButtonManualConnectClicked(object sender, System.EventArgs eventArgs)
	{
		textFieldIp.gameObject.SetActive(true);
		textEnterServerIP.gameObject.SetActive(true);
		buttonManualConnectEstablishConnection.gameObject.SetActive(true);
		buttonManualConnect.gameObject.SetActive(false);
	}

	private void OnButtonManualConnectEstablishConnectionClicked(object sender, System.EventArgs eventArgs)
	{
		// The typed text is checked with PrefsWriter.IsValidIP before any connect attempt. Invalid
		// input only shows a two-second message.
		if (PrefsWriter.IsValidIP(textFieldIp.Text))
		{
			TextMeshExtensions.DisplayTextMessage(textMeshNetworkRelatedMessages,this,3.9f,Language.Instance.GetText("CONNECTING_TO_SERVER"));
			ConnectToIP(textFieldIp.Text);
		}
		else
		{
			TextMeshExtensions.DisplayTextMessage(textMeshNetworkRelatedMessages,this,2,Language.Instance.GetText("INVALID_IP"));
		}
	}



	/// <summary>
	/// The force-unlock button is hidden on the last list item and on levels that are already
	/// unlocked. It is shown only when the level for this item is locked. Each use is guarded
	/// because the button may not be assigned.
	/// </summary>
	private void OnLevelScrollListSelectedItemChanged(object sender, System.EventArgs eventArgs)
	{
		  
		LevelScrollListitem item = (LevelScrollListitem)sender;
    
		//this says index + 2 because the index of the list starts at 1
		if(item.Index == levelSelectScrollList.Count -1)
		{
			if( buttonForceUnlockLevel)	
				buttonForceUnlockLevel.gameObject.SetActive(false);
		}
		else if(!IsLevelUnlocked(item.Index + 2, true))
		{
			if(buttonForceUnlockLevel)				
				buttonForceUnlockLevel.gameObject.SetActive(true);
		}
		else
		{
			if(buttonForceUnlockLevel)
				buttonForceUnlockLevel.gameObject.SetActive(false);
		}
		
		LvlScrollListItemChanged(item, buttonPlayLevelSelect, buttonGCFindMatch, textMeshLevelInfo, textMeshLevelName, levelSelectScrollList, true);
	}

	/// <summary>
	/// The sender argument carries the use-local-prefs flag as a boxed bool and is cast directly,
	/// so callers must pass a bool there.
	/// </summary>
	private void OnServerCreated(object useLocalPrefs, System.EventArgs eventArgs)
	{
		ShowLocalMultiplayerMenu(false);
		
		iTween.StopByName(knightRed, "knightRedTween");
		iTweenExtensions.MoveTo(knightRed, knightRedPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "knightRedTween");
		iTween.StopByName(knightRed, "knightRedScaleTween");
		iTweenExtensions.ScaleTo(knightRed, knightRedPosOutside.lossyScale, 0.5f, 0f, EaseType.easeOutExpo, "knightRedScaleTween");
		
		iTween.StopByName(muffinLarge, "muffinLargeTween");
		iTweenExtensions.MoveTo(muffinLarge, muffinPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "muffinLargeTween");
		iTween.StopByName(knightBlue, "knightBlueTween");
		iTweenExtensions.MoveTo(knightBlue, knightBluePosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "knightBlueTween");
		
		ShowLevelSelectMenuWL(true, (bool)useLocalPrefs);
		levelSelectScrollListWL.touchScroll = true;
	}


	/// <summary>
	/// Like OnServerCreated, but for a Steam lobby. The host waits for a client, and the level
	/// preview stays hidden until one joins.
	/// </summary>
	private void OnSteamServerCreated(object useLocalPrefs, System.EventArgs eventargs)
	{
		//We don't want status message displaying anymore, we are in the lobby.
		purchaseStatusMessage.gameObject.SetActive(false);

		iTween.StopByName(knightRed, "knightRedTween");
		iTweenExtensions.MoveTo(knightRed, knightRedPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "knightRedTween");
		iTween.StopByName(knightRed, "knightRedScaleTween");
		iTweenExtensions.ScaleTo(knightRed, knightRedPosOutside.lossyScale, 0.5f, 0f, EaseType.easeOutExpo, "knightRedScaleTween");
		
		iTween.StopByName(muffinLarge, "muffinLargeTween");
		iTweenExtensions.MoveTo(muffinLarge, muffinPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "muffinLargeTween");
		iTween.StopByName(knightBlue, "knightBlueTween");
		iTweenExtensions.MoveTo(knightBlue, knightBluePosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "knightBlueTween");
		
		textMeshPlayerInfoSTEAM.SetText("WAITING_FOR_CLIENT", true);

		OnLobbyReady();
		levelPreviewSTEAMParent.gameObject.SetActive(false);
		ShowLevelSelectMenuSteam(true, (bool)useLocalPrefs);
		levelSelectScrollListSTEAM.touchScroll = true;
	}

	/// <summary>
	/// The client sees the same level select as the host, but with the play button hidden and touch
	/// scrolling off, so only the server drives the list. ScrollRemote runs as a coroutine.
	/// </summary>
	private void OnSuccessfullyConnectedToServer()
	{
		SetHostButtonsEnabled(true);
		ShowWifiLobby(false);

		ShowLevelSelectMenuWL(true, false);
		buttonPlayLevelSelectWL.gameObject.SetActive(false);
		levelSelectScrollListWL.touchScroll = false;
		StartCoroutine(ScrollRemote());
	}

	private void OnSuccessfullyConnectedToServerSTEAM()
	{
	}

	
	/// <summary>
	/// Re-enables the Steam host buttons disabled at join time so the player can try another lobby.
	/// </summary>
	private void OnConnectionToServerTimedOutSTEAM(object sender, System.EventArgs eventArgs)
	{
		TextMeshExtensions.DisplayTextMessage(textMeshNetworkRelatedMessages,this,2,Language.Instance.GetText("CANNOT_CONNECT_TO_SERVER"));
		SetSteamHostButtonsEnabled(true);
	}

	
	/// <summary>
	/// Re-enables the LAN host buttons that OnButtonHostClicked disabled.
	/// </summary>
	private void OnConnectionToServerTimedOut(object sender, System.EventArgs eventArgs)
	{
		TextMeshExtensions.DisplayTextMessage(textMeshNetworkRelatedMessages,this,2,Language.Instance.GetText("CANNOT_CONNECT_TO_SERVER"));
		SetHostButtonsEnabled(true);
	}
	

	private void OnFailedToCreateServer(object sender, System.EventArgs eventArgs)
	{
		TextMeshExtensions.DisplayTextMessage(textMeshNetworkRelatedMessages,this,2,Language.Instance.GetText("UNABLE_TO_CREATE_SERVER"));
	}

	/// <summary>
	/// Restores the Steam multiplayer menu that CreateServerSteam hid, and drops the "creating
	/// lobby" status.
	/// </summary>
	private void OnFailedToCreateServerSTEAM(object sender, System.EventArgs arg)
	{
		ActivateStatusMessage(false);
		ShowSteamMultiplayer(true);
		TextMeshExtensions.DisplayTextMessage(textMeshNetworkRelatedMessages,this,2,Language.Instance.GetText("UNABLE_TO_CREATE_SERVER"));
	}
	

	private void OnDisconnectedFromServerTooManyPlayers(object sender, System.EventArgs eventArgs)
	{
		TextMeshExtensions.DisplayTextMessage(textMeshNetworkRelatedMessages,this,3,Language.Instance.GetText("SERVER_FULL"));
	}	
	
	/// <summary>
	/// Shows the unauthorized-user message and starts a countdown. Clicking the message or letting
	/// the timer run out both open the FAQ page and quit. The coroutine is started by name, so it
	/// can also be stopped by name.
	/// </summary>
	public void IntruderAlert()
	{
		UnauthorizedUserMsg.clicked += OnUnauthorizedUserMsgClicked;
		
		StartCoroutine("ShutdownTimer");
		
		UnauthorizedUserMsg.gameObject.SetActive(true);
	}
	
	private void OnUnauthorizedUserMsgClicked(object sender, System.EventArgs eventArgs)
	{
		Application.OpenURL("http://www.studio.example/faq/");
		
		ConditionalCompile.ResetScreenTimeout();
		Application.Quit();
	}
	
	/// <summary>
	/// Counts down three seconds of frame time, one frame per yield, before quitting.
	/// </summary>
	private IEnumerator ShutdownTimer()
	{
		float T = 3;
		
		while(T > 0)
		{
			T -= Time.deltaTime;
			yield return null;
		}
		
		Application.OpenURL("http://www.studio.example/faq/");
		
		ConditionalCompile.ResetScreenTimeout();
		Application.Quit();
	}

	/// <summary>
	/// The server registers itself as player slot 0 with its device name, prestige flag and
	/// multiplayer version 9.
	/// </summary>
	private void OnServerInitialized()
	{
		serverInitialized = true;
		PrefsWriter.SetPlayerIDAndName(0, ConditionalCompile.DeviceName, PrefsWriter.GetValue<bool>("PrestigeMode", false), 9);
	}

	/// <summary>
	/// Clears the leaving player's buffered RPCs and network objects. When the connection count
	/// equals maxNetworkPlayers, LAN announcing restarts and the name stored at that count's slot
	/// in networkPlayersInfo is shown as disconnected.
	/// </summary>
	private void OnPlayerDisconnected(NetworkPlayer player)
	{
		textServerIP.gameObject.SetActive(true);
		Network.RemoveRPCs(player);
		Network.DestroyPlayerObjects(player);


		if( Network.connections.Length ==  maxNetworkPlayers )
		{
			lanBroadcastService.StartAnnounceBroadCasting();
			var playerName = PrefsWriter.networkPlayersInfo[Network.connections.Length].serverName;
			TextMeshExtensions.DisplayTextMessage(textMeshNetworkRelatedMessages, this, 3f, playerName +" - "+ Language.Instance.GetText("CLIENT_DISCONNECTED"));
		}


		textMeshMultiplayerStatus.SetText("WAITING_FOR_CLIENT", true);
	}
	
	/// <summary>
	/// Runs only on the server. A player over the limit is told by RPC to disconnect itself. When
	/// the limit is reached exactly, LAN announcing stops and the server IP label is hidden. An
	/// accepted client gets the level unlocks, the server's "name^9" string, its connection order,
	/// the server IP and prestige flag, then the current scroll position so its list matches.
	/// </summary>
	private void OnPlayerConnected(NetworkPlayer player)
	{
		if( Network.isServer )
		{
			if( Network.connections.Length > maxNetworkPlayers )
			{
				netView.RPC("DisconnectFromServerRPC", player);
			}
			else
			{
				if( Network.connections.Length == maxNetworkPlayers )
				{
					lanBroadcastService.StopBroadCasting();
					textServerIP.gameObject.SetActive(false);
				}

				SendLevelStatusesToPeer();
				
				string playerString = ConditionalCompile.DeviceName + "^" + 9;
				netView.RPC("SendServerDataToClientRPC", player, playerString, Network.connections.Length, Network.player.ipAddress, PrefsWriter.GetValue<bool>("PrestigeMode", false));
				netView.RPC("ScrollListIndexChangedRPC", RPCMode.Others,levelSelectScrollListWL.ScrollPosition);
			}
		}
	}
	
	/// <summary>
	/// Hosts are keyed by IP. A repeat announcement replaces the stored entry with a freshly parsed
	/// one, whatever its mode. A new host is added only when its mode is unknown or matches ours.
	/// </summary>
	private void OnServerFound(string serverIP, string message)
	{
		bool foundHost = false;
		
		for(int i = 0; i < hostInfoMessagesReceived.Count; i++)
		{
			if(hostInfoMessagesReceived[i].serverIP.Equals(serverIP))
			{
				foundHost = true;
				hostInfoMessagesReceived[i] = GetHostInfo(message, serverIP);
				break;
			}
		}
		
		if(!foundHost)
		{
			HostInfo hostInfo = GetHostInfo(message, serverIP);
			
			if(hostInfo.playerMode == PlayMode.Unknown || hostInfo.playerMode == PrefsWriter.PlayMode)
			{
				//only add if the mode is unknown or we are looking for this type of game
				hostInfoMessagesReceived.Add(hostInfo);		
			}
		}
	}

	/// <summary>
	/// Sent by the server to a player over the limit. It disconnects only if still connected, then
	/// shows the server-full message.
	/// </summary>
	[RPC]
	public void DisconnectFromServerRPC()
	{
		if(Network.peerType != NetworkPeerType.Disconnected)
		{
			MultiplayerDisconnect();
			OnDisconnectedFromServerTooManyPlayers(this, null);
		}
		else
		{
			DebugMuffin.LogError("should not receive this RPC unless one is connected... wtf ?");
		}
	}
	
	public void OnPopUpRestoreTransactionsHideClicked(object sender, System.EventArgs args)
	{
		ShowMainMenu(true);
		popUpWindow.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// The message is the localized "SERVER" or "CLIENT" prefix, the device name and the upgrade
	/// text joined together. Clicking the background runs OnPopUpHideClicked.
	/// </summary>
	private void ShowMultiplayerIncompatibleVersions(bool serverShouldUpgrade, string deviceName)
	{
		popUpWindow.SetBackGroundButtonAction(OnPopUpHideClicked);
		popUpWindow.SetTitle(Language.Instance.GetText("INCOMPATIBLE_MULTIPLAYER_VERSION"));
		
		if (serverShouldUpgrade)
		{
			popUpWindow.SetMessage(Language.Instance.GetText("SERVER") + deviceName + Language.Instance.GetText("SHOULD_UPGRADE_TO_LATEST_VERSION"));
		}
		else
		{
			popUpWindow.SetMessage(Language.Instance.GetText("CLIENT") + deviceName + Language.Instance.GetText("SHOULD_UPGRADE_TO_LATEST_VERSION"));
		}
		
		popUpWindow.gameObject.SetActive(true);
	}
	

	/// <summary>
	/// Runs on the client. It stores the server as player 0, saves its connection order and the
	/// server IP for the next manual connect, and sends its own level unlocks. It then announces
	/// its own index and "name^9" to every peer, itself included.
	/// </summary>
	[RPC]
	public void SendServerDataToClientRPC(string serverName, int aConnectionOrderIndex, string serverIP, bool aPrestigeMode)
	{
		string deviceName;
		int multiplayerVersionNumber;
		
		ExtractNameAndVersionNumber(serverName, out deviceName, out multiplayerVersionNumber);
		PrefsWriter.SetPlayerIDAndName(0, deviceName, aPrestigeMode, multiplayerVersionNumber);

		
		this.serverConnectedToInfo.serverName = serverName;
		
		PrefsWriter.SetValue<int>("ConnectionIndex", aConnectionOrderIndex);		
		serverConnectedToInfo.notSet = false;

		PrefsWriter.SetValue<string>("PR_LastUsedIp", serverIP);

		SendLevelStatusesToPeer();

		//Send yourself information back.
		netView.RPC("TellEveryonePlayerInfoRPC", RPCMode.All, aConnectionOrderIndex, ConditionalCompile.DeviceName + "^" + 9, PrefsWriter.GetValue<bool>("PrestigeMode", false));
	}

	private void  SendLevelStatusesToPeerGC(string s)
	{
		SteamController.Instance.SendStringMessage("UpdateRemoteLevelStatusGC", s);
	}

	/// <summary>
	/// Builds a comma-separated list of "1"/"0" for the first 9 levels, for example
	/// "1,1,0,0,0,0,0,0,0". In demo mode, levels from Level_Outback on always report "0". The
	/// trailing comma is removed before returning.
	/// </summary>
	private string GetLevelStatuses()
	{
		StringBuilder data = new StringBuilder(string.Empty);

		for (int i = 0; i < 9; i++)
		{
			data.Append(PrefsWriter.GetValueCSPM<bool>("LevelUnlocked" + GConst.levelInfo[(GConst.Level)i].sceneName, false) && (!GConst.DemoModeLevels || (GConst.Level)i < GConst.Level.Level_Outback) ? "1" : "0");
			data.Append(",");
		}
		if(data.Length > 1)
			data.Remove(data.Length - 1, 1);
		return data.ToString();
	}

	/// <summary>
	/// Entry i is read as the unlock flag of level i. Entries that do not parse are skipped, and
	/// extra entries past the level count are ignored. The flags are stored through the same path
	/// as the LAN RPC, then an acknowledgement is sent to all peers.
	/// </summary>
	public void  UpdateRemoteLevelStatusGC(string data)
	{
		string[] splitData = StringUtils.GetStringParamsFromString(data);

		for (int i = 0; i < splitData.Length && i < GConst.levelInfo.Count; i++)
		{
			int levelStatus;
			if (!int.TryParse(splitData[i], out levelStatus))
				continue;
			UpdateRemoteLevelStatusRPC("LevelUnlocked" + GConst.levelInfo[(GConst.Level)i].sceneName, levelStatus);
		}

		levelsReceivedFromPeer = true;
		TestGCWithRPC.Instance.SendMessageToAllPeersWithString("UpdateRemoteLevelStatusAckGC", string.Empty, true);
	}

	/// <summary>
	/// Set when the peer confirms it received this side's level unlocks.
	/// </summary>
	public void  UpdateRemoteLevelStatusAckGC(string data)
	{
		levelsReceivedFromPeerAck = true;
	}

	/// <summary>
	/// Sends one RPC per level, starting at index 2, using the same demo-mode rule as
	/// GetLevelStatuses. The server sends to all other peers, and a client sends only to the
	/// server.
	/// </summary>
	private void SendLevelStatusesToPeer()
	{
		if( Network.isServer ) //Server Sends data to peer
		{
			for (int i = 2; i < GConst.levelInfo.Count; i++)
			{
				netView.RPC("UpdateRemoteLevelStatusRPC", RPCMode.Others, "LevelUnlocked" + GConst.levelInfo[(GConst.Level)i].sceneName, 
					                                                                               (PrefsWriter.GetValueCSPM<bool>("LevelUnlocked" + GConst.levelInfo[(GConst.Level)i].sceneName, false) && (!GConst.DemoModeLevels || (GConst.Level)i < GConst.Level.Level_Outback)? 1 : 0));
			}
		}
		else //Client sends data to server
		{
			for (int i = 2; i < GConst.levelInfo.Count; i++)
			{
				netView.RPC("UpdateRemoteLevelStatusRPC", RPCMode.Server, "LevelUnlocked" + GConst.levelInfo[(GConst.Level)i].sceneName, 
				                                                                               (PrefsWriter.GetValueCSPM<bool>("LevelUnlocked" + GConst.levelInfo[(GConst.Level)i].sceneName, false) && (!GConst.DemoModeLevels || (GConst.Level)i < GConst.Level.Level_Outback)? 1 : 0));
			}
		}
	}


	[RPC]
	public void UpdateRemoteLevelStatusRPC(string level, int value)
	{
		RemotePrefs.UpdateLevelStatus(level, value);
	}


	/// <summary>
	/// Splits on '^'. The first piece is the device name, and the second, if it parses, is the
	/// version. For example, "Pad^9" gives ("Pad", 9), and "Pad" gives ("Pad", -1).
	/// </summary>
	private void ExtractNameAndVersionNumber(string originalString, out string deviceName, out int multiplayerVersionNumber)
	{
		multiplayerVersionNumber = -1;
		char[] separator = new char[1];
		separator[0] = '^';

		string[] results = originalString.Split(separator);

		deviceName = results[0];
		if(results.Length > 1)
		{
			int parsedVersion;
			if(int.TryParse(results[1], out parsedVersion))
			{
				multiplayerVersionNumber = parsedVersion;
			}
		}
	}
	
	/// <summary>
	/// Runs on every peer. A version other than 9 shows the incompatible-version popup and
	/// disconnects. Otherwise the player is stored under the sent index.
	/// </summary>
	[RPC]
	private void TellEveryonePlayerInfoRPC(int aIndex, string aName, bool aPrestigeMode)
	{
		string deviceName;
		int multiplayerVersionNumber;
		
		ExtractNameAndVersionNumber(aName, out deviceName, out multiplayerVersionNumber);
		
		textMeshMultiplayerStatus.SetText(deviceName +"\n"+ Language.Instance.GetText("CONNECTED"), true);
		
		if(multiplayerVersionNumber != 9)
		{
			ShowMultiplayerIncompatibleVersions(false, deviceName);
			MultiplayerDisconnect();
		}
		else
		{
			PrefsWriter.SetPlayerIDAndName(aIndex, deviceName, aPrestigeMode, multiplayerVersionNumber);

			if( Network.isServer )
			{
				//NEED THIS IF WE ARE CONECTING AFTER ALREADY ENTERING THE LVL SELECT.
				RefreshSliderElements(levelSelectScrollListWL, false);
			}
		}
	}
	
	private void MultiplayerDisconnect()
	{
		MultiPlayerVersus.Disconnect();
	}

	/// <summary>
	/// Expects at least two parameters: the scene name, then the level index as an integer.
	/// Anything shorter or unparseable is dropped without loading.
	/// </summary>
	public void LoadLevelAllPlayersGC(string data)
	{
		string[] parameters = StringUtils.GetStringParamsFromString(data);
		if (parameters == null || parameters.Length < 2)
			return;
		int levelToLoad;
		if (!int.TryParse(parameters[1], out levelToLoad))
			return;
		LoadLevelAllPlayersRPC(parameters[0], levelToLoad);
	}
	
	/// <summary>
	/// Stores the level index and shows the loading screen before the scene load starts, so the tip
	/// or stats chosen for that level are on screen during the load.
	/// </summary>
	[RPC]
	public void LoadLevelAllPlayersRPC(string aLevel, int aLevelToLoad)
	{
		PrefsWriter.SetValue<int>("LevelToLoad", aLevelToLoad);
		
		ShowLoadingScreen(aLevelToLoad);
		Application.LoadLevel(aLevel);
	}

	/// <summary>
	/// Creates a lobby for this game type and last unlocked level with version 9, then polls
	/// InLobby once a frame. The loop only breaks early once the timer passes
	/// STEAM_LOBBY_CREATE_TIMEOUT_LIMIT, so checking the timer afterwards tells a timeout from
	/// success. Success passes true as the use-local-prefs flag.
	/// </summary>
	public IEnumerator CreateServerSteam()
	{
		ShowSteamMultiplayer(false);
		purchaseStatusMessage.gameObject.SetActive(true);
		purchaseStatusMessage.text = Language.Instance.GetText("CREATING_LOBBY");
		uint gametype = GetGameType();
		int lastUnlockedLevel = GConst.GetLastUnlockedLevelIndex();
		

		SteamController.Instance.CreateLobby(gametype, lastUnlockedLevel, 9, false);
		float serverCreationTimer = 0;
		
		while(SteamController.Instance.InLobby == false)
		{
			serverCreationTimer += Time.deltaTime;
			
			if( serverCreationTimer > STEAM_LOBBY_CREATE_TIMEOUT_LIMIT )
			{
				break;
			}
			
			yield return null;
		}
		
		if( serverCreationTimer > STEAM_LOBBY_CREATE_TIMEOUT_LIMIT )
		{
			OnFailedToCreateServerSTEAM(this,null);
		}
		else
		{
			OnSteamServerCreated(true,null);
		}
	}
}
