/*
 * Runs the menu's multiplayer setup: hosting and finding LAN games, the GC and Steam peer
 * handshakes before level select, and store product and purchase callbacks. A LAN host announces
 * "name~levelKey~9~playMode". GetHostInfo parses each received announcement, and PollHostList
 * keeps the host buttons in step with the parsed list until StopLookingForServers clears its flag.
 * Online matches go from StartMatch to DecideWhoIsServer, then PrepareToEnterLevelSelectGC. Each
 * stage resends its message every tick until both a peer message and its acknowledgement flag are
 * set, so both devices move on together. Many flags are shared between the coroutines and the
 * message handlers, and ResetOnlineMultiplayerVariables clears them.
 */
using System;
using System.Collections;
using UnityEngine;
using static OuyaSDK;
using System.Collections.Generic;

public partial class MainMenuView : MonoBehaviour, IGetProductsListener, IPurchaseListener
{
	/// <summary>
	/// Returns 0 only for MultiplayerVSSteam and 1 for every other play mode.
	/// </summary>
	private uint GetGameType()
	{
		return (PrefsWriter.PlayMode != PlayMode.MultiplayerVSSteam) ? 1u : 0u;
	}

	/// <summary>
	/// Coroutine that drops any existing connection, starts a 32-connection server on LISTEN_PORT
	/// and polls serverInitialized each frame for up to 4 seconds.
	/// </summary>
	public IEnumerator CreateServer()
	{
		MultiplayerDisconnect();
		serverInitialized = false;
		Network.InitializeSecurity();
		Network.InitializeServer(32, MainMenuView.LISTEN_PORT, false);
		float serverCreationTimer = 0f;
		// serverInitialized is cleared just above, so this loop waits for a fresh initialization,
		// not one left over from an earlier session.
		while (!serverInitialized)
		{
			serverCreationTimer += Time.deltaTime;
			if (serverCreationTimer > 4f)
			{
				break;
			}
			yield return null;
		}
		// The timer only passes 4 through the break above, so this test tells a timeout apart from
		// a successful start.
		if (serverCreationTimer > 4f)
		{
			MultiplayerDisconnect();
			OnFailedToCreateServer(this, null);
		}
		else
		{
			// Fields are joined with '~' in the order GetHostInfo reads them: device name, level
			// name key, 9 (read as multiplayerVersionNumber), play mode as an int.
			lanBroadcastService.strToSend = ConditionalCompile.DeviceName + "~" + GConst.levelInfo[(GConst.Level)maxLevelUnlocked].levelNameKey + "~" + 9 + "~" + (int)PrefsWriter.PlayMode;
			lanBroadcastService.StartAnnounceBroadCasting();
			OnServerCreated(true, null);
		}
	}

	/// <summary>
	/// Refreshes the pooled host buttons whenever the count of received hosts changes, then prunes
	/// stale hosts, every HOST_LIST_REFRESH_RATE seconds while mustPollHostList is true.
	/// </summary>
	public IEnumerator PollHostList(ObjectPool<HostButton> aHostArray, TextMesh aStatusTextMesh)
	{
		// Starts at -1 so the first pass always refreshes, even when the list is empty.
		int currentCount = -1;
		while (this.mustPollHostList)
		{
			bool pollingStopped = false;
			if (currentCount != this.hostInfoMessagesReceived.Count)
			{
				currentCount = this.hostInfoMessagesReceived.Count;
				// Only as many buttons as the pool holds are filled. Extra hosts are not shown.
				for (int i = 0; i < Mathf.Min(currentCount, aHostArray.Items.Count); i++)
				{
					aHostArray.Items[i].gameObject.SetActive(true);
					aHostArray.Items[i].HostInfoProperty = this.hostInfoMessagesReceived[i];
					aHostArray.Items[i].buttonText.SetText(this.hostInfoMessagesReceived[i].serverName + "\n" + Language.Instance.GetText("MAX_LEVEL_UNLOCKED") + ": " + Language.Instance.GetText(this.hostInfoMessagesReceived[i].maxLevelUnlockedName), true);
				}
				// Hides the unused buttons. With 2 hosts and 5 pooled buttons, buttons 0 and 1
				// show and 2 to 4 are hidden.
				for (int i = currentCount; i < aHostArray.Items.Count; i++)
				{
					aHostArray.Items[i].gameObject.SetActive(false);
				}
			}
			// The searching message shows only while no host is listed.
			aStatusTextMesh.gameObject.SetActive(currentCount == 0);
			if (aStatusTextMesh.gameObject.activeInHierarchy)
			{
				base.StartCoroutine(this.AnimateSearchingForHostMessage(aStatusTextMesh, Language.Instance.GetText("SEARCHING_FOR_HOSTS")));
			}
			// Each foreach pass removes at most one host older than SERVER_SLOT_TIMEOUT_LIMIT
			// seconds. It then breaks, because the list was just changed. The loop repeats until a
			// pass reaches the last entry with nothing removed, or the list empties.
			while (!pollingStopped && this.hostInfoMessagesReceived.Count > 0)
			{
				foreach (HostInfo hostInfo in this.hostInfoMessagesReceived)
				{
					TimeSpan messageAge = DateTime.Now - hostInfo.messageReceivedTime;
					if (messageAge.TotalSeconds > MainMenuView.SERVER_SLOT_TIMEOUT_LIMIT)
					{
						this.hostInfoMessagesReceived.Remove(hostInfo);
						break;
					}
					if (this.hostInfoMessagesReceived[this.hostInfoMessagesReceived.Count - 1].Equals(hostInfo))
					{
						pollingStopped = true;
					}
				}
			}
			yield return new WaitForSeconds(MainMenuView.HOST_LIST_REFRESH_RATE);
		}
		// Runs once StopLookingForServers clears the flag. The list is emptied and broadcasting
		// stops, so the next search starts fresh.
		this.hostInfoMessagesReceived.Clear();
		this.lanBroadcastService.StopBroadCasting();
		aStatusTextMesh.gameObject.SetActive(false);
	}

	/// <summary>
	/// Redraws the message with 0, 1, 2, 3, then 0 again trailing ". " groups every half second,
	/// and ends once the text object is no longer active.
	/// </summary>
	private IEnumerator AnimateSearchingForHostMessage(TextMesh statusTextMsg, string originalMSG)
	{
		int dotCount = 0;
		// Waits one frame before the first activeInHierarchy check.
		yield return null;
		while (statusTextMsg.gameObject.activeInHierarchy)
		{
			statusTextMsg.SetText(originalMSG, true);
			for (int i = 0; i < dotCount; i++)
			{
				statusTextMsg.SetText(statusTextMsg.text + ". ", true);
			}
			dotCount++;
			if (dotCount > 3)
			{
				dotCount = 0;
			}
			yield return new WaitForSeconds(0.5f);
		}
	}

	/// <summary>
	/// Replaces only the first occurrence: ("abcabc", "bc", "X") gives "aXabc". If search is
	/// absent, text comes back unchanged. An empty search matches at 0 and so prefixes replace.
	/// </summary>
	public string ReplaceFirst(string text, string search, string replace)
	{
		int pos = text.IndexOf(search);
		if (pos < 0)
		{
			return text;
		}
		return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
	}

	/// <summary>
	/// The waiting flag makes a second call do nothing while one wait is already running.
	/// </summary>
	public IEnumerator WaitForServerData()
	{
		if (!this.waitingUntilClientReceivesServerPlayerType)
		{
			this.waitingUntilClientReceivesServerPlayerType = true;
			float connectionTimedOutTimer = 0f;
			// Waits until serverConnectedToInfo.notSet is cleared, and disconnects after
			// CONNECTION_TIMEOUT_LIMIT seconds.
			while (serverConnectedToInfo.notSet)
			{
				connectionTimedOutTimer += Time.deltaTime;
				if (connectionTimedOutTimer > MainMenuView.CONNECTION_TIMEOUT_LIMIT)
				{
					MultiplayerDisconnect();
					break;
				}
				yield return null;
			}
			if (connectionTimedOutTimer < MainMenuView.CONNECTION_TIMEOUT_LIMIT)
			{
				OnSuccessfullyConnectedToServer();
			}
			else
			{
				OnConnectionToServerTimedOut(this, null);
			}
			this.waitingUntilClientReceivesServerPlayerType = false;
		}
	}

	/// <summary>
	/// Parses a '~' separated announcement. Only the first field is required. A missing level field
	/// becomes empty. The version and play mode fields are set only when present and parsed as
	/// ints, and keep their constructor values otherwise. "A~B~9~2" gives name A, level B, version
	/// 9, play mode 2.
	/// </summary>
	private HostInfo GetHostInfo(string inputString, string serverIP)
	{
		char[] separator = new char[]
		{
			'~'
		};
		string[] fields = inputString.Split(separator);
		HostInfo hostInfo = new HostInfo(string.Empty, false)
		{
			serverName = fields[0],
			maxLevelUnlockedName = (fields.Length > 1) ? fields[1] : string.Empty
		};
		if (fields.Length > 2)
		{
			int versionNumber;
			if (int.TryParse(fields[2], out versionNumber))
			{
				hostInfo.multiplayerVersionNumber = versionNumber;
			}
			if (fields.Length > 3)
			{
				int playModeValue;
				if (int.TryParse(fields[3], out playModeValue))
				{
					hostInfo.playerMode = (PlayMode)playModeValue;
				}
			}
		}
		hostInfo.serverIP = serverIP;
		// The receive time is what PollHostList ages against SERVER_SLOT_TIMEOUT_LIMIT.
		hostInfo.messageReceivedTime = DateTime.Now;
		return hostInfo;
	}

	/// <summary>
	/// The list is cleared before the search callback is registered, so no old hosts mix with new
	/// ones.
	/// </summary>
	public void StartLookingForServers(ObjectPool<HostButton> aHostArray, TextMesh aStatusTextMesh)
	{
		this.hostInfoMessagesReceived.Clear();
		this.lanBroadcastService.StartSearchBroadCasting(new LanBroadcastService.delJoinServer(this.OnServerFound));
		// Must be set before the coroutine starts, or its loop exits on the first check.
		this.mustPollHostList = true;
		base.StartCoroutine(this.PollHostList(aHostArray, aStatusTextMesh));
	}

	public void StopLookingForServers()
	{
		// Polling does not stop at once. PollHostList notices after its current wait and then
		// cleans up.
		this.mustPollHostList = false;
	}

	public void ConnectToIP(string aIP)
	{
		// Marked unset before connecting, so WaitForServerData waits for this connection's data
		// and not an old one.
		this.serverConnectedToInfo.notSet = true;
		Network.Connect(aIP, MainMenuView.LISTEN_PORT);
		base.StartCoroutine(this.WaitForServerData());
	}

	public void LoadLevelAllPlayers(string aLevel, int aLevelToLoad)
	{
		// RPCMode.All also runs the RPC on this device, so every player, the sender included,
		// loads the level.
		this.netView.RPC("LoadLevelAllPlayersRPC", RPCMode.All, aLevel, aLevelToLoad);
	}

	/// <summary>
	/// Hides the popup. If the WL level select is open, it also stops LAN broadcasting and returns
	/// to the local multiplayer menu.
	/// </summary>
	public virtual void OnPopUpHideClicked(object sender, System.EventArgs args)
	{
		this.popUpWindow.gameObject.SetActive(false);
		if (this.buttonBackLevelSelectWL.gameObject.activeInHierarchy)
		{
			this.lanBroadcastService.StopBroadCasting();
			this.ShowLevelSelectMenuWL(false, false);
			this.ShowLocalMultiplayerMenu(true);
		}
	}

	public bool IsOnlineMultiPlayerServer
	{
		get
		{
			return this.isOnlineServer;
		}
		set
		{
			this.isOnlineServer = value;
		}
	}

	public bool InitiatedOnlineMultiplayer
	{
		get
		{
			return this.initiatedOnlineMultiplayer;
		}
		set
		{
			this.initiatedOnlineMultiplayer = value;
		}
	}

	private void OnRetrieveMathesBestScoresFinished(List<GameCenterScore> scores)
	{
		DebugMuffin.Log("OnRetrieveMathesBestScoresFinished");
	}

	private void OnRetrieveMatchesBestScoresFailed(string error)
	{
		DebugMuffin.Log("OnRetrieveMatchesBestScoresFailed");
	}

	/// <summary>
	/// If the GC level select is on screen, the player stays there with a notice and the play
	/// button hidden. Otherwise every match menu closes and the main menu returns. The online state
	/// is reset in both cases.
	/// </summary>
	private void OnPlayerDisconnectedGC(string data)
	{
		if (this.buttonBackLevelSelectGC.gameObject.activeInHierarchy)
		{
			this.textMeshServerInfoGC.SetText("OTHER_PLAYER_HAS_DISCONNECTED", true);
			this.buttonPlayLevelSelectGC.gameObject.SetActive(false);
			this.ResetOnlineMultiplayerVariables();
		}
		else
		{
			this.ShowLevelSelectMenu(false);
			this.ShowLevelSelectMenuWL(false, true);
			this.HideStatusMessage();
			this.ResetOnlineMultiplayerVariables();
			this.ShowMainMenu(true);
		}
	}

	private void OnPlayerConnectionFailed(string error)
	{
	}

	[RPC]
	public void OnPlayerConnectedGC(string data)
	{
		DebugConsole.LogRenrania("OnPlayerConnectedGC");
		// OnMatchmakerFoundMatch sets isGCInterface and starts the match itself, so this check
		// stops a second StartMatch. The flag is cleared afterwards, so later connections start
		// matches again.
		if (!this.isGCInterface)
		{
			this.StartMatch();
		}
		this.isGCInterface = false;
	}

	/// <summary>
	/// Two-stage handshake. It keeps resending device performance until the peer's value has
	/// arrived and the peer has acknowledged ours. It then keeps resending connection time until
	/// the peer says the decision is done.
	/// </summary>
	private IEnumerator DecideWhoIsServer()
	{
		while (this.otherDevicePerformance == -1 || !this.sentDevicePerformance)
		{
			yield return new WaitForSeconds(MainMenuView.HOST_LIST_REFRESH_RATE);
			TestGCWithRPC.Instance.SendMessageToAllPeersWithString("SendDevicePerformanceGC", ConditionalCompile.DevicePerformanceRank.ToString(), true);
		}
		TestGCWithRPC.Instance.SendMessageToAllPeersWithString("DecideWhoIsServerGC", this.connectionTime.ToString(), true);
		while (!this.serverDecided)
		{
			yield return new WaitForSeconds(MainMenuView.HOST_LIST_REFRESH_RATE);
			TestGCWithRPC.Instance.SendMessageToAllPeersWithString("DecideWhoIsServerGC", this.connectionTime.ToString(), true);
		}
		// Started by name, because StopCoroutine(string) only stops coroutines that were started
		// by name. This stops any earlier run before a new one begins.
		base.StopCoroutine("PrepareToEnterLevelSelectGC");
		base.StartCoroutine("PrepareToEnterLevelSelectGC");
	}

	public void SendDevicePerformanceGC(string data)
	{
		// int.Parse throws on a payload that is not an integer.
		this.otherDevicePerformance = int.Parse(data);
		TestGCWithRPC.Instance.SendMessageToAllPeersWithString("SentDevicePerformanceGC", string.Empty, true);
	}

	public void SentDevicePerformanceGC(string data)
	{
		this.sentDevicePerformance = true;
	}

	/// <summary>
	/// This device starts as server (set in StartMatch) and steps down if its rank is higher than
	/// the peer's, or equal with a later connection time. For ranks 2 and 2 with times 1000 and
	/// 1500, the 1000 side stays server and the 1500 side steps down.
	/// </summary>
	public void DecideWhoIsServerGC(string data)
	{
		double otherConnectionTime = double.Parse(data);
		if (ConditionalCompile.DevicePerformanceRank > this.otherDevicePerformance)
		{
			this.IsOnlineMultiPlayerServer = false;
		}
		else if (ConditionalCompile.DevicePerformanceRank == this.otherDevicePerformance && this.connectionTime > otherConnectionTime)
		{
			this.IsOnlineMultiPlayerServer = false;
		}
		TestGCWithRPC.Instance.SendMessageToAllPeersWithString("DecidedWhoIsServerGC", this.connectionTime.ToString(), true);
	}

	public void DecidedWhoIsServerGC(string s)
	{
		this.serverDecided = true;
	}

	public void GetOthersPlayModeGC(string s)
	{
		DebugConsole.LogRenrania("GetOthersPlayModeGC");
		// Replies with this device's play mode as an int, which SendPlayModeGC on the peer stores
		// as its own.
		TestGCWithRPC.Instance.SendMessageToAllPeersWithString("SendPlayModeGC", ((int)PrefsWriter.PlayMode).ToString(), true);
	}

	public void SendPlayModeGC(string s)
	{
		DebugConsole.LogRenrania("SendPlayModeGC " + (PlayMode)int.Parse(s));
		PrefsWriter.PlayMode = (PlayMode)int.Parse(s);
	}

	/// <summary>
	/// An invited player asks the peer for its play mode, so both sides end up on the inviter's
	/// mode. The invite flag is cleared so this is asked only once.
	/// </summary>
	private void OnMatchmakerFoundMatch(int count)
	{
		DebugConsole.LogRenrania("OnMatchmakerFoundMatch");
		this.isGCInterface = true;
		if (this.invitedToPlay)
		{
			TestGCWithRPC.Instance.SendMessageToAllPeersWithString("GetOthersPlayModeGC", string.Empty, true);
			this.invitedToPlay = false;
		}
		if (this.isProgrammaticRequest)
		{
			PrefsWriter.PlayMode = PlayMode.MultiplayerCOOPOnline;
		}
		this.StartMatch();
	}

	/// <summary>
	/// Turns off every menu panel, the main menu included, so that the caller can then show just
	/// one.
	/// </summary>
	private void HideAllMenus()
	{
		this.ShowOnlineModeMenu(false);
		this.ShowLocalMultiplayerMenu(false);
		this.ShowLevelSelectMenu(false);
		this.ShowWifiLobby(false);
		this.ShowSteamModeMenu(false);
		this.ShowSTEAMLobbySearch(false, 0u);
		this.ShowSteamMultiplayer(false);
		this.ShowOptionsMenu(false);
		this.ShowLevelSelectMenuWL(false, true);
		this.ShowLevelSelectMenuGC(false, true);
		this.buttonBackAwesomeGames.transform.parent.gameObject.SetActive(false);
		this.buttonBackCharacterSlots.transform.parent.gameObject.SetActive(false);
		this.buttonBackPlayerModes.transform.parent.gameObject.SetActive(false);
		this.buttonBluetoothHelpBack.transform.parent.gameObject.SetActive(false);
		this.ShowCreditsMenu(false);
		this.ShowMultiplayerHelpMenu(false);
		this.ShowCustomizeButtonsPositionsMenu(false);
		this.ShowMainMenu(false);
	}

	/// <summary>
	/// Slides the characters off screen and resets the handshake state before starting
	/// DecideWhoIsServer. A stale serverDecided or otherDevicePerformance would let the handshake
	/// skip ahead.
	/// </summary>
	private void StartMatch()
	{
		if (this.isProgrammaticRequest)
		{
			PrefsWriter.PlayMode = PlayMode.MultiplayerCOOPOnline;
		}
		this.HideAllMenus();
		iTween.StopByName(this.knightRed, "knightRedTween");
		this.knightRed.MoveTo(this.knightRedPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "knightRedTween");
		iTween.StopByName(this.knightRed, "knightRedScaleTween");
		this.knightRed.ScaleTo(this.knightRedPosOutside.lossyScale, 0.5f, 0f, EaseType.easeOutExpo, "knightRedScaleTween");
		iTween.StopByName(this.muffinLarge, "muffinLargeTween");
		this.muffinLarge.MoveTo(this.muffinPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "muffinLargeTween");
		iTween.StopByName(this.knightBlue, "knightBlueTween");
		this.knightBlue.MoveTo(this.knightBluePosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "knightBlueTween");
		this.ShowStatusMessage("Establishing Connection...");
		base.StopCoroutine("PrepareToEnterLevelSelectGC");
		this.ResetMultiplayerVariables();
		this.serverDecided = false;
		this.otherDevicePerformance = -1;
		this.sentDevicePerformance = false;
		// Milliseconds since the Unix epoch in UTC. The peers compare these as the tie-breaker in
		// DecideWhoIsServerGC.
		TimeSpan sinceUnixEpoch = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0);
		this.connectionTime = sinceUnixEpoch.TotalMilliseconds;
		this.IsOnlineMultiPlayerServer = true;
		base.StartCoroutine(this.DecideWhoIsServer());
	}

	/// <summary>
	/// Records that the peer reached the main menu and acknowledges it, which sets
	/// otherEnteredMainMenuAck on the peer.
	/// </summary>
	public void EnteredMainMenuGC(string s)
	{
		this.otherEnteredMainMenu = true;
		TestGCWithRPC.Instance.SendMessageToAllPeersWithString("EnteredMainMenuAckGC", string.Empty, false);
	}

	/// <summary>
	/// Steam counterpart of EnteredMainMenuGC. It replies with the same acknowledgement message
	/// name.
	/// </summary>
	public void EnteredMainMenuSTEAM(string s)
	{
		this.otherEnteredMainMenu = true;
		SteamController.Instance.SendStringMessage("EnteredMainMenuAckGC", string.Empty);
	}

	public void EnteredMainMenuAckGC(string s)
	{
		this.otherEnteredMainMenuAck = true;
	}

	/// <summary>
	/// Runs the stages in order, each waiting for both sides: main menu reached, the player name
	/// sent, level statuses swapped, then both agreeing to show level select.
	/// </summary>
	private IEnumerator PrepareToEnterLevelSelectGC()
	{
		yield return base.StartCoroutine(this.WaitToEnterInMainMenuCR());
		this.popupStatusMessage.SetMessage(Language.Instance.GetText("GATHERING_REMOTE_PLAYER_DATA"));
		this.SendPlayerNameToOpponent();
		yield return base.StartCoroutine(this.WaitToReceiveLevelsCR());
		this.popupStatusMessage.SetMessage(Language.Instance.GetText("GATHERING_UNLOCKED_LEVELS"));
		yield return base.StartCoroutine(this.WaitToShowLevelSelectGC());
		this.HideStatusMessage();
		this.ShowLevelSelectMenuGC(true, false);
	}

	/// <summary>
	/// Steam version of the same sequence. inPrepareToEnterLevelSelectSTEAM stays true for the
	/// whole run.
	/// </summary>
	private IEnumerator PrepareToEnterLevelSelectSTEAM()
	{
		this.inPrepareToEnterLevelSelectSTEAM = true;
		this.HideAllMenus();
		DebugConsole.Log("PrepareToEnterLevelSelectSTEAM START");
		this.buttonBackLevelSelectSTEAM.transform.parent.gameObject.SetActive(false);
		this.buttonBackSTEAMLobby.transform.parent.gameObject.SetActive(false);
		this.ShowStatusMessage("GATHERING_REMOTE_PLAYER_DATA");
		yield return base.StartCoroutine(this.WaitToEnterInMainMenuSteamCR());
		this.ShowStatusMessage("SYNCING_CHARACTER_STATS");
		// Waits 10 frames between the main menu stage and the level exchange.
		for (int i = 0; i < 10; i++)
		{
			yield return null;
		}
		yield return base.StartCoroutine(this.WaitToReceiveLevelsSteamCR());
		this.ShowStatusMessage("GATHERING_UNLOCKED_LEVELS");
		DebugConsole.Log("Phase 2");
		yield return base.StartCoroutine(this.WaitToShowLevelSelectSteamCR());
		DebugConsole.Log("Phase 3");
		this.HideStatusMessage();
		this.ShowLevelSelectMenuSteam(true, false);
		this.inPrepareToEnterLevelSelectSTEAM = false;
	}

	/// <summary>
	/// Only polls the flags. Unlike WaitToReceiveLevelsCR, it sends nothing itself.
	/// </summary>
	private IEnumerator WaitToReceiveLevelsSteamCR()
	{
		while (!this.levelsReceivedFromPeer || !this.levelsReceivedFromPeerAck)
		{
			DebugConsole.Log("lvlsReceived: " + this.levelsReceivedFromPeer + " lvlsReceivedAck: " + this.levelsReceivedFromPeerAck);
			yield return new WaitForSeconds(0.2f);
		}
	}

	private IEnumerator WaitToEnterInMainMenuSteamCR()
	{
		while (!this.otherEnteredMainMenu || !this.otherEnteredMainMenuAck)
		{
			DebugConsole.Log("otherEnteredMM: " + this.otherEnteredMainMenu + " otherEnteredMMAck: " + this.otherEnteredMainMenuAck);
			yield return new WaitForSeconds(0.2f);
			SteamController.Instance.SendStringMessage("EnteredMainMenuSTEAM", string.Empty);
		}
	}

	private IEnumerator WaitToShowLevelSelectGC()
	{
		while (!this.showLevelSelect || !this.showLevelSelectAck)
		{
			yield return new WaitForSeconds(0.2f);
			TestGCWithRPC.Instance.SendMessageToAllPeersWithString("ShowLevelSelectGC", string.Empty, false);
		}
	}

	private IEnumerator WaitToShowLevelSelectSteamCR()
	{
		while (!this.showLevelSelect || !this.showLevelSelectAck)
		{
			DebugConsole.Log("showLevel: " + this.showLevelSelect + " showlvlAck: " + this.showLevelSelectAck);
			yield return new WaitForSeconds(0.2f);
			SteamController.Instance.SendStringMessage("ShowLevelSelectSTEAM", string.Empty);
		}
	}

	/// <summary>
	/// Handlers like this one set the peer's request flag and reply with an acknowledgement that
	/// sets showLevelSelectAck on the other side. Level select opens only when both flags are set.
	/// </summary>
	public void ShowLevelSelectSTEAM(string s)
	{
		this.showLevelSelect = true;
		SteamController.Instance.SendStringMessage("ShowLevelSelectAckGC", string.Empty);
	}

	public void ShowLevelSelectGC(string s)
	{
		this.showLevelSelect = true;
		DebugConsole.Log("ShowLevelSelectGC");
		TestGCWithRPC.Instance.SendMessageToAllPeersWithString("ShowLevelSelectAckGC", string.Empty, false);
	}

	public void ShowLevelSelectAckGC(string s)
	{
		this.showLevelSelectAck = true;
	}

	/// <summary>
	/// Leaves the Steam lobby and clears both sets of multiplayer state before returning to the
	/// main menu.
	/// </summary>
	public void OnButtonForceDisconnectPressed(object sender, System.EventArgs ea)
	{
		this.HideStatusMessage();
		this.ShowMainMenu(true);
		SteamController.Instance.LeaveLobby();
		this.ResetOnlineMultiplayerVariables();
		this.ResetMultiplayerVariables();
	}

	/// <summary>
	/// Every status popup shown through here gets the force disconnect button wired to
	/// OnButtonForceDisconnectPressed.
	/// </summary>
	private void ShowStatusMessage(string message)
	{
		this.popupStatusMessage.SetMessage(message);
		this.popupStatusMessage.SetForceDisconnectButtonAction(new System.EventHandler(this.OnButtonForceDisconnectPressed));
		this.popupStatusMessage.SetActive(true);
	}

	public void HideStatusMessage()
	{
		this.popupStatusMessage.SetActive(false);
	}

	private void SendPlayerNameToOpponent()
	{
		TestGCWithRPC.Instance.SendMessageToAllPeersWithString("ReceiveOpponentNameGC", ConditionalCompile.DeviceName, true);
	}

	public void ReceiveOpponentNameGC(string data)
	{
		GeneralPurposeVariables.GCOpponentName = data;
	}

	private IEnumerator WaitToReceiveLevelsCR()
	{
		// The level statuses are built once and the same string is resent every 0.2 seconds until
		// both flags are set.
		string msg = this.GetLevelStatuses();
		while (!this.levelsReceivedFromPeer || !this.levelsReceivedFromPeerAck)
		{
			yield return new WaitForSeconds(0.2f);
			this.SendLevelStatusesToPeerGC(msg);
		}
	}

	private IEnumerator WaitToEnterInMainMenuCR()
	{
		while (!this.otherEnteredMainMenu || !this.otherEnteredMainMenuAck)
		{
			yield return new WaitForSeconds(0.2f);
			TestGCWithRPC.Instance.SendMessageToAllPeersWithString("EnteredMainMenuGC", string.Empty, false);
		}
	}

	/// <summary>
	/// Clears the online session flags. Steam flags are reset only in Steam builds.
	/// </summary>
	public void ResetOnlineMultiplayerVariables()
	{
		this.receivedScrollPos = 0f;
		this.invitedToPlay = false;
		this.initiatedOnlineMultiplayer = false;
		this.IsOnlineMultiPlayerServer = false;
		this.isOnlineServer = false;
		this.isGCInterface = false;
		this.findMatchPressed = false;
		this.showLevelSelect = false;
		this.showLevelSelectAck = false;
		if (GConst.SteamBuild)
		{
			SteamController.Instance.ResetFlags();
		}
	}

	private void OnMatchmakerCancelled()
	{
		DebugConsole.LogRenrania("OnMatchmakerCancelled");
		this.ResetOnlineMultiplayerVariables();
		this.ShowOnlineModeMenu(true);
	}

	private void OnInviteRequestWasReceived()
	{
		DebugConsole.LogRenrania("OnInviteRequestWasReceived");
		this.invitedToPlay = true;
	}

	private void OnFriendRequestControllerFinished()
	{
	}

	private void OnFindMatchFinished(int count)
	{
		DebugConsole.LogRenrania("OnFindMatchFinished");
		this.ResetOnlineMultiplayerVariables();
	}

	private void OnFindMatchFailed(string error)
	{
		DebugConsole.LogRenrania("OnFindMatchFailed");
		this.ResetOnlineMultiplayerVariables();
	}

	private void OnFindActivityForGroupFinished(int count)
	{
	}

	private void OnFindActivityForGroupFailed(string error)
	{
	}

	private void OnFindActivityFinished(int count)
	{
	}

	private void OnFindActivityFailed(string error)
	{
	}

	/// <summary>
	/// Stops LAN broadcasting and its coroutines, then unsubscribes button handlers. The Unity
	/// object checks skip buttons that are unassigned or already destroyed.
	/// </summary>
	public void OnDestroy()
	{
		if (GConst.SteamBuild)
		{
			this.RemoveSteamEventHandlers();
		}
		this.lanBroadcastService.StopBroadCasting();
		this.lanBroadcastService.StopAllCoroutines();
		this.customizeControlsMenu.buttonBack.OnButtonClick -= new GameButton.ClickEventHandler(this.OnButtonBackCustomizeKeysClicked);
		if (this.buttonLocalVersus)
		{
			this.buttonLocalVersus.clicked -= new EventHandler(this.OnButtonLocalVersusClicked);
		}
		if (this.buttonLocalCoop)
		{
			this.buttonLocalCoop.clicked -= new EventHandler(this.OnButtonLocalCoopClicked);
		}
		if (this.buttonBackLocalModeMenu)
		{
			this.buttonBackLocalModeMenu.clicked -= new EventHandler(this.OnButtonBackLocalModeMenuClicked);
		}
		if (this.buttonOnlineVersus)
		{
			this.buttonOnlineVersus.clicked -= new EventHandler(this.OnButtonOnlineVersusClicked);
		}
		if (this.buttonOnlineCoop)
		{
			this.buttonOnlineCoop.clicked -= new EventHandler(this.OnButtonOnlineCoopClicked);
		}
		if (this.buttonBackOnlineModeMenu)
		{
			this.buttonBackOnlineModeMenu.clicked -= new EventHandler(this.OnButtonBackOnlineModeMenuClicked);
		}
	}

	private void OnButtonBackOnlineModeMenuClicked(object sender, System.EventArgs e)
	{
		this.ShowOnlineModeMenu(false);
		this.ShowMainMenu(true);
	}

	/// <summary>
	/// The play mode is set before the shared online handler runs, so that handler sees co-op. The
	/// versus handler below does the same with versus.
	/// </summary>
	private void OnButtonOnlineCoopClicked(object sender, System.EventArgs e)
	{
		this.CancelProgrammaticRequest();
		PrefsWriter.PlayMode = PlayMode.MultiplayerCOOPOnline;
		this.OnButtonOnlineMultiplayerClicked(null, null);
	}

	private void OnButtonOnlineVersusClicked(object sender, System.EventArgs e)
	{
		this.CancelProgrammaticRequest();
		PrefsWriter.PlayMode = PlayMode.MultiplayerVSOnline;
		this.OnButtonOnlineMultiplayerClicked(null, null);
	}

	private void OnButtonBackLocalModeMenuClicked(object sender, System.EventArgs e)
	{
		this.ShowLocalModeMenu(false);
		this.ShowMainMenu(true);
	}

	private void OnButtonLocalCoopClicked(object sender, System.EventArgs e)
	{
		PrefsWriter.PlayMode = PlayMode.MultiplayerCOOPLocal;
		this.OnButtonLocalMultiplayerClicked(sender, e);
	}

	private void OnButtonLocalVersusClicked(object sender, System.EventArgs e)
	{
		PrefsWriter.PlayMode = PlayMode.MultiplayerVSLocal;
		this.OnButtonLocalMultiplayerClicked(sender, e);
	}

	private void OnButtonMoreGamesChinaMobilePressed(object sender, System.EventArgs eventArgs)
	{
		CmBillingAndroid.Instance.MoreGames();
	}

	/// <summary>
	/// During IAP initialization the product list is copied and the purchase menu opens. Otherwise
	/// the first product matching the remove ads identifier is kept, and the demo popup prices are
	/// filled.
	/// </summary>
	public void OuyaGetProductsOnSuccess(List<Product> products)
	{
		if (this.ouyaRequestType == OuyaRequestType.IAPInitialization)
		{
			this.ouyaProductsToBuy = new List<Product>(products);
			this.purchaseStatusMessage.SetText(string.Empty, true);
			this.ShowBuyPointsMenuOuya(true, products);
		}
		else
		{
			foreach (Product product in products)
			{
				if (product.identifier.Equals(GConst.GetRemoveAdsParamString()))
				{
					this.moreLevelsOuyaProduct = product;
					break;
				}
			}
			this.PopulateDemoPopUpPricesOuya(products);
		}
	}

	public void OuyaGetProductsOnFailure(int errorCode, string errorMessage)
	{
		// Stopped by name, matching how PurchaseWaitingTimer is stopped in each purchase callback
		// here.
		base.StopCoroutine("PurchaseWaitingTimer");
		this.purchaseStatusMessage.SetText("Initializing purchase failed! " + errorMessage, true);
		this.buttonPurchaseFinish.gameObject.SetActive(true);
	}

	public void OuyaGetProductsOnCancel()
	{
		base.StopCoroutine("PurchaseWaitingTimer");
		this.purchaseStatusMessage.SetText("Initializing purchase cancelled! ", true);
		this.buttonPurchaseFinish.gameObject.SetActive(true);
	}

	public void OuyaPurchaseOnSuccess(Product product)
	{
		Analytics.logPageView("PURCHASE", product.identifier);
		base.StopCoroutine("PurchaseWaitingTimer");
		// The two known unlock identifiers clear their demo preference. The finish button shows
		// only while the popup is hidden and the status message is visible. Any other product goes
		// to ShowTransactionStatusOuya.
		if (product.identifier.Equals("com.zenvavo.muffinknightfree.alllevels"))
		{
			this.purchaseStatusMessage.SetText("YOU_PURCHASED_MORE_LEVELS", true);
			PrefsWriter.SetValue<bool>("DEMO_MODE_LVLS", false);
			if (!this.popUpWindow.gameObject.activeInHierarchy && this.purchaseStatusMessage.gameObject.activeInHierarchy)
			{
				this.buttonPurchaseFinish.gameObject.SetActive(true);
			}
		}
		else if (product.identifier.Equals("com.zenvavo.muffinknightfree.allcharacters"))
		{
			this.purchaseStatusMessage.SetText("YOU_PURCHASED_OTHER_CHARACTERS", true);
			PrefsWriter.SetValue<bool>("DEMO_MODE_CHARACTERS", false);
			if (!this.popUpWindow.gameObject.activeInHierarchy && this.purchaseStatusMessage.gameObject.activeInHierarchy)
			{
				this.buttonPurchaseFinish.gameObject.SetActive(true);
			}
		}
		else
		{
			this.ShowTransactionStatusOuya(product.identifier, true);
		}
	}

	public void OuyaPurchaseOnFailure(int errorCode, string errorMessage)
	{
		base.StopCoroutine("PurchaseWaitingTimer");
		this.purchaseStatusMessage.SetText("Purchase failed! Err: " + errorMessage + " " + errorCode, true);
		this.buttonPurchaseFinish.gameObject.SetActive(true);
	}

	public void OuyaPurchaseOnCancel()
	{
		base.StopCoroutine("PurchaseWaitingTimer");
		this.purchaseStatusMessage.SetText("Purchase Cancelled!", true);
		this.buttonPurchaseFinish.gameObject.SetActive(true);
	}
}
