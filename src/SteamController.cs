/*
 * Connects two players over Steam: one side creates a two-slot lobby and becomes server, the other
 * finds it by search or invite and joins, and both then trade data through lobby and member keys
 * and through peer-to-peer packets. Steam results arrive as callbacks subscribed in Start, which
 * update the shared flags (isServer, inLobby, remoteUserConnected, p2pSessionOpen) and raise the
 * public Action events. Outgoing messages are a method name plus a string or byte payload, packed
 * by SerializeObject and sent reliably on channel 0. Update polls channel 0 while in a lobby or
 * session, unpacks each packet from the remote member and forwards it by name to the
 * "GamePlayController" object.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ManagedSteam;
using ManagedSteam.SteamTypes;
using UnityEngine;
using CB = ManagedSteam.CallbackStructures;

public class SteamController : MonoBehaviour
{
		#region Constants
		/// <summary>
		/// Keys written with SetLobbyData or SetLobbyMemberData and read back on the other side;
		/// both peers must use the same strings.
		/// </summary>
		public const string K_LAST_LEVEL = "KEY_LAST_LEVEL";
		public const string K_SELECTED_LEVEL = "K_LEVEL_SELECT";
		public const string K_LOBBY_NAME= "K_LOBBY_NAME";
		public const string K_GAME_TYPE = "K_GAME_TYPE";
		public const string K_USER_NAME = "K_USER_NAME";
		#endregion

		/// <summary>
		/// Single live instance, set in Awake; stays null on non-Steam builds because the object
		/// destroys itself there.
		/// </summary>
		private static SteamController _instance;
		public Action<string> onLobbyLevelSelectChanged;
		public Action onClientDisconnected;
		public Action onClientConnected;
		public Action onLobbyEnteredSuccessfully;
		public Action onLobbyEnterFailed;
		public Action onClientBecomeServer;
		public Action onRemoteLevelsReceived;
		public Action remoteUserDisconnected;
		public Action onLobbyCreated;
		public Action<string, SteamID> onlobbyInviteReceived;
		public Action<List<SteamLobbyData>> onLobbiesReceived;

		/// <summary>
		/// "-1" means no level choice seen yet, so the first selection read in OnLobbyDataUpdated
		/// always differs and raises onLobbyLevelSelectChanged.
		/// </summary>
		private string lastLevelSelected = "-1";
		private uint lobbyCount;
		private SteamID localUserID;
		private SteamID remoteUserID;

		private MemoryStream mStream;
		private SteamID lobbyId;
		private bool isServer;
		private bool inLobby;
		private bool remoteUserConnected;
		private bool searchForLobbies;
		private bool p2pSessionOpen;
		private uint gameType;
		private int lastUnlockedLevelIndex;
		private int compatibilityLevel;
		private string steamUserName;
		/// <summary>
		/// Set by SetLobbyJoinReady and cleared by the next invite, so it auto-accepts exactly one
		/// invite.
		/// </summary>
		private bool autoAcceptLobbyInvite;
		/// <summary>
		/// Set when the peer asks to leave (LeaveLobbySTEAM); while set, lobby data and
		/// member-count callbacks are ignored.
		/// </summary>
		private bool leaveLobbyInGame;
		/// <summary>
		/// Set when the peer acknowledges the leave request; together with leaveLobbyInGame it ends
		/// the WaitToLeaveLobby loop.
		/// </summary>
		private bool leaveLobbyInGameAck;
		private GameObject gcRef;

		public static SteamController Instance {
				get { return _instance; }
		}

		public bool IsServer {
				get { return isServer; }
		}

		public bool InLobby {
				get { return inLobby; }
		}

		public bool RemoteUserConnected {
				get { return remoteUserConnected; }
		}

		public string LobbyIdString {
				get { return lobbyId.AsUInt64.ToString(); }
		}

		private void Awake ()
		{
				// Subscribed before the build check, so OnDestroy removes it again even when this
				// object destroys itself below.
				Steamworks.CleanupLibrary += CleanUp;

				// Keeps the first instance across scene loads and destroys any later duplicate, as
				// well as every instance on non-Steam builds.
				if (GConst.SteamBuild) {
						if (_instance == null) {
								_instance = this;
								DontDestroyOnLoad (this);
						} else {
								Destroy (gameObject);
						}
				} else {
						Destroy (gameObject);
				}		
		}

		private void CleanUp ()
		{
				// Runs on the library's cleanup event so the lobby is left and the peer session
				// closed before Steam shuts down.
				if (inLobby) {
						Steamworks.SteamInterface.Matchmaking.LeaveLobby (lobbyId);
						inLobby = false;
						if (p2pSessionOpen) {
								CloseP2PConnection ();
						}
				}
		}

		public void Start ()
		{
				// Callback wiring needs the Steam interface to exist; without it no lobby or
				// networking result ever reaches this object.
				if (GConst.SteamBuild && Steamworks.SteamInterface != null) {
						Steamworks.SteamInterface.Matchmaking.LobbyChatUpdate += OnLobbyChatUpdated;
						Steamworks.SteamInterface.Matchmaking.LobbyMatchListResult += OnLobbiesReceived;
						Steamworks.SteamInterface.Matchmaking.LobbyEnterResult += OnLobbyEntered;
						Steamworks.SteamInterface.Matchmaking.LobbyCreatedResult += OnLobbyCreated;
						Steamworks.SteamInterface.Matchmaking.LobbyDataUpdate += OnLobbyDataUpdated;
						Steamworks.SteamInterface.Networking.P2PSessionRequest += OnP2PRequestArrived;
						Steamworks.SteamInterface.Networking.P2PSessionConnectFail += OnP2PconnectionFailed;
						Steamworks.SteamInterface.Matchmaking.LobbyInvite += OnLobbyInvite;
				}
		}

		public void OnDestroy ()
		{
				Steamworks.CleanupLibrary -= CleanUp;
				if (GConst.SteamBuild && Steamworks.SteamInterface != null) {
						Steamworks.SteamInterface.Matchmaking.LobbyChatUpdate -= OnLobbyChatUpdated;
						Steamworks.SteamInterface.Matchmaking.LobbyMatchListResult -= OnLobbiesReceived;
						Steamworks.SteamInterface.Matchmaking.LobbyEnterResult -= OnLobbyEntered;
						Steamworks.SteamInterface.Matchmaking.LobbyCreatedResult -= OnLobbyCreated;
						Steamworks.SteamInterface.Matchmaking.LobbyDataUpdate -= OnLobbyDataUpdated;
						Steamworks.SteamInterface.Networking.P2PSessionRequest -= OnP2PRequestArrived;
						Steamworks.SteamInterface.Networking.P2PSessionConnectFail -= OnP2PconnectionFailed;
						Steamworks.SteamInterface.Matchmaking.LobbyInvite -= OnLobbyInvite;
				}
		}

		public void ResetFlags ()
		{
				autoAcceptLobbyInvite = false;
				leaveLobbyInGame = false;
				leaveLobbyInGameAck = false;
				remoteUserConnected = false;
				inLobby = false;
				searchForLobbies = false;
				p2pSessionOpen = false;
		}

		/// <summary>
		/// Arms the auto-accept path in OnLobbyInvite so the next invite joins the lobby without
		/// raising onlobbyInviteReceived.
		/// </summary>
		public void SetLobbyJoinReady ()
		{
				autoAcceptLobbyInvite = true;
		}

		void OnLobbyInvite (CB.LobbyInvite value)
		{
				DebugConsole.Log ("Lobby Invite received user: " + value.SteamIDUser);
				if (autoAcceptLobbyInvite) {
						autoAcceptLobbyInvite = false;
						JoinLobby (value.SteamIDLobby);
				} else {
						string userName = Steamworks.SteamInterface.Friends.GetFriendPersonaName (value.SteamIDUser);
						DebugConsole.Log ("userName: " + userName);
						onlobbyInviteReceived.InvokeSafe (userName, value.SteamIDLobby);
				}
		}

		private void OnLobbyDataUpdated (CB.LobbyDataUpdate value)
		{
				// Reacts only while a peer is present and no in-game leave is in progress; the
				// peer's selected level is reported only when it changes.
				if (!leaveLobbyInGame && remoteUserConnected) {
						SetRemoteLevelPrefs ();

						string selectedLevelIndex = Steamworks.SteamInterface.Matchmaking.GetLobbyMemberData (value.SteamIDLobby, remoteUserID, K_SELECTED_LEVEL);
						string userName = Steamworks.SteamInterface.Matchmaking.GetLobbyMemberData (value.SteamIDLobby, remoteUserID, K_USER_NAME);
						GeneralPurposeVariables.STEAMopponentName = userName;
						if (selectedLevelIndex != null) {
								if (lastLevelSelected != selectedLevelIndex) {
										onLobbyLevelSelectChanged.InvokeSafe (selectedLevelIndex);
										lastLevelSelected = selectedLevelIndex;
								}
						}
				}
		}

		private void OnLobbyChatUpdated (CB.LobbyChatUpdate value)
		{
				if (!this.leaveLobbyInGame) {
						int memberCount = (int)Steamworks.SteamInterface.Matchmaking.GetNumLobbyMembers (value.SteamIDLobby);
						DebugConsole.Log ("STEAM -Lobby chat updated member count: " + memberCount);

						// With two members the server takes the member that is not itself as the
						// remote user; the joining side already found it in OnLobbyEntered.
						if (memberCount == 2) {
								if (isServer) {
										for (int i = 0; i < memberCount; i++) {
												SteamID memberId = Steamworks.SteamInterface.Matchmaking.GetLobbyMemberByIndex (value.SteamIDLobby, i);
												if (memberId != localUserID) {
														remoteUserID = memberId;
														remoteUserConnected = true;
														onClientConnected.InvokeSafe ();
														SetRemoteLevelPrefs ();
														break;		
												}
										}
								}
						} else if (memberCount == 1) {
								// One member left means the peer is gone; a client that had a peer
								// takes over as server and republishes its name and last level so
								// the lobby shows up in other players' searches.
								if (!leaveLobbyInGame || !leaveLobbyInGameAck) {
										if (!isServer && remoteUserConnected) {
												remoteUserConnected = false;
												isServer = true;
												steamUserName = Steamworks.SteamInterface.Friends.GetPersonaName ();
												Steamworks.SteamInterface.Matchmaking.SetLobbyData (value.SteamIDLobby, K_LOBBY_NAME, steamUserName);
												Steamworks.SteamInterface.Matchmaking.SetLobbyData (value.SteamIDLobby, K_LAST_LEVEL, lastUnlockedLevelIndex.ToString ());
												DebugConsole.Log ("Client became server");
												onClientBecomeServer.InvokeSafe ();
										} else {
												onClientDisconnected.InvokeSafe ();
												remoteUserConnected = false;
										}
										remoteUserConnected = false;
								}
						}
				}
		}

		private void SetRemoteLevelPrefs ()
		{
				// The peer publishes its highest unlocked level index; each level from index 2 up
				// to it is marked unlocked. Example: "4" unlocks levels 2, 3 and 4. A missing or
				// non-numeric value unlocks nothing and raises no event.
				string remoteLastLevel = Steamworks.SteamInterface.Matchmaking.GetLobbyMemberData (lobbyId, remoteUserID, K_LAST_LEVEL);
				int lastUnlockedIndex = 2;

				if (int.TryParse (remoteLastLevel, out lastUnlockedIndex)) {
						for (int i = 2; i <= lastUnlockedIndex; i++) {
								RemotePrefs.UpdateLevelStatus ("LevelUnlocked" + GConst.levelInfo [(GConst.Level)i].sceneName, 1);
						}
						onRemoteLevelsReceived.InvokeSafe ();
				}
		}

		void OnP2PconnectionFailed (CB.P2PSessionConnectFail value)
		{
				DebugConsole.Log ("STEAM -P2P Session Failed");
				// Raises remoteUserDisconnected only if a session had been opened, so a failed
				// first attempt stays silent.
				if (p2pSessionOpen) {
						remoteUserDisconnected.InvokeSafe ();
						p2pSessionOpen = false;
				}
		}

		void OnP2PRequestArrived (CB.P2PSessionRequest value)
		{
				DebugConsole.Log ("STEAM - P2P Session Requested");
				// Only the known lobby peer's session request is accepted; requests from anyone
				// else are left unanswered.
				if (value.SteamIDRemote == remoteUserID) {
						p2pSessionOpen = true;
						Steamworks.SteamInterface.Networking.AcceptP2PSessionWithUser (remoteUserID);
				}
		}

		/// <summary>
		/// Starts the leave handshake; LeaveLobbyInGame does the same.
		/// </summary>
		public void LeaveLobbySynced ()
		{
				StartCoroutine (WaitToLeaveLobby ());
		}

		public void LeaveLobbySTEAM ()
		{
				// Called when the peer's "LeaveLobbySTEAM" message arrives; replies with the
				// acknowledgement so the peer's wait loop can end.
				leaveLobbyInGame = true;
				SendStringMessage ("LeaveLobbySTEAMAck", string.Empty);
		}

		public void LeaveLobbySTEAMAck ()
		{
				leaveLobbyInGameAck = true;
		}

		private IEnumerator WaitToLeaveLobby ()
		{
				DebugConsole.Log ("Leave Lobby 1");
				// Sends "LeaveLobbySTEAM" every 0.3 seconds until both the request and the
				// acknowledgement flags are set, or until the peer has already left, and only then
				// leaves the lobby.
				while ((!leaveLobbyInGame || !leaveLobbyInGameAck) && Steamworks.SteamInterface.Matchmaking.GetNumLobbyMembers (lobbyId) > 1) {
						yield return new WaitForSeconds (0.3f);
						SendStringMessage ("LeaveLobbySTEAM", string.Empty);
				}
				Steamworks.SteamInterface.Matchmaking.LeaveLobby (lobbyId);
				DebugConsole.Log ("LOBBY LEFT");
		}

		public void LeaveLobbyInGame ()
		{
				StartCoroutine (WaitToLeaveLobby ());
		}

		private void OnLobbyCreated (CB.LobbyCreated value, bool ioFailure)
		{
				// On success this side becomes server and publishes game type, name and last level
				// as lobby data (read by searchers) and last level and name as member data (read
				// by the joining peer).
				if (!ioFailure) {
						isServer = true;
						inLobby = true;
						lastLevelSelected = "-1";
						lobbyId = value.SteamIDLobby;
						localUserID = Steamworks.SteamInterface.User.GetSteamID ();
						steamUserName = Steamworks.SteamInterface.Friends.GetPersonaName ();
						Steamworks.SteamInterface.Matchmaking.SetLobbyData (value.SteamIDLobby, K_GAME_TYPE, gameType.ToString ());
						Steamworks.SteamInterface.Matchmaking.SetLobbyData (value.SteamIDLobby, K_LOBBY_NAME, steamUserName);
						Steamworks.SteamInterface.Matchmaking.SetLobbyData (value.SteamIDLobby, K_LAST_LEVEL, lastUnlockedLevelIndex.ToString ());
						Steamworks.SteamInterface.Matchmaking.SetLobbyMemberData (value.SteamIDLobby, K_LAST_LEVEL, lastUnlockedLevelIndex.ToString ());
						Steamworks.SteamInterface.Matchmaking.SetLobbyMemberData (value.SteamIDLobby, K_USER_NAME, steamUserName);
						onLobbyCreated.InvokeSafe ();
						// Resets this side's selection to "2,0" so the peer starts from a known
						// value.
						SetSelectedLevelIndex ("2,0");
				}
		}

		private void OnLobbyEntered (CB.LobbyEnter value, bool ioFailure)
		{
				DebugConsole.Log ("STEAM -Lobby Entered");

				// Finds the other member, if any, as the remote user, publishes own member data,
				// imports the peer's unlocked levels and sets PlayMode from the lobby's game type;
				// values other than the two Steam modes fall back to SinglePlayer.
				if (!ioFailure) {
						inLobby = true;
						leaveLobbyInGameAck = false;
						leaveLobbyInGame = false;
						lobbyId = value.SteamIDLobby;
						localUserID = Steamworks.SteamInterface.User.GetSteamID ();
						int memberCount = (int)Steamworks.SteamInterface.Matchmaking.GetNumLobbyMembers (lobbyId);
						for (int i = 0; i < memberCount; i++) {
								SteamID memberId = Steamworks.SteamInterface.Matchmaking.GetLobbyMemberByIndex (lobbyId, i);
								if (memberId != localUserID) {
										remoteUserID = memberId;
										remoteUserConnected = true;
										break;		
								}
						}
						lastLevelSelected = "-1";
						Steamworks.SteamInterface.Matchmaking.SetLobbyMemberData (value.SteamIDLobby, K_LAST_LEVEL, lastUnlockedLevelIndex.ToString ());
						Steamworks.SteamInterface.Matchmaking.SetLobbyMemberData (value.SteamIDLobby, K_USER_NAME, Steamworks.SteamInterface.Friends.GetPersonaName ());
						SetRemoteLevelPrefs ();
						
						string lobbyGameType = Steamworks.SteamInterface.Matchmaking.GetLobbyData (value.SteamIDLobby, K_GAME_TYPE);
						if (lobbyGameType != null) {
								switch (uint.Parse (lobbyGameType)) {
								case (uint)PlayMode.MultiplayerCOOPSteam:
										PrefsWriter.PlayMode = PlayMode.MultiplayerCOOPSteam;
										break;
								case (uint)PlayMode.MultiplayerVSSteam:
										PrefsWriter.PlayMode = PlayMode.MultiplayerVSSteam;
										break;		      
								default:
										PrefsWriter.PlayMode = PlayMode.SinglePlayer;
										break;
								}
						} else {
								Debug.LogError ("No Gametype Data found in lobby");
						}
						SetSelectedLevelIndex ("2,0");
						onLobbyEnteredSuccessfully.InvokeSafe ();
				}
		}

		private void OnLobbiesReceived (CB.LobbyMatchList value, bool ioFailure)
		{
				// Results are used only while searching is enabled; otherwise the pending
				// re-search coroutine is stopped and the search loop ends.
				if (searchForLobbies) {
						List<SteamLobbyData> result = new List<SteamLobbyData> ();
						lobbyCount = value.LobbiesMatching;
						DebugConsole.Log ("STEAM -Lobby List Received, lobby count: " + lobbyCount);

						steamUserName = Steamworks.SteamInterface.Friends.GetPersonaName ();
						for (int i = 0; i < lobbyCount; i++) {
								SteamID foundLobbyId = Steamworks.SteamInterface.Matchmaking.GetLobbyByIndex (i);
								if (Steamworks.SteamInterface.Matchmaking.RequestLobbyData (foundLobbyId)) {
										int memberCount = (int)Steamworks.SteamInterface.Matchmaking.GetNumLobbyMembers (foundLobbyId);
										// Keeps lobbies with exactly one member, not named after
										// the local persona, whose last-level value parses as an
										// int.
										if (memberCount == 1) {
												string userName = Steamworks.SteamInterface.Matchmaking.GetLobbyData (foundLobbyId, K_LOBBY_NAME);
												if (!steamUserName.Equals (userName)) {
														string stringLastIndex = Steamworks.SteamInterface.Matchmaking.GetLobbyData (foundLobbyId, K_LAST_LEVEL);
														DebugConsole.Log ("STEAM - Last unlocked level: " + stringLastIndex + " Lobby name:  " + userName);
														int lastIndex = -1;
				
														if (int.TryParse (stringLastIndex, out lastIndex)) {
																result.Add (new SteamLobbyData (foundLobbyId, userName, lastIndex));
														}
												}
										}
								}
						}
						onLobbiesReceived.InvokeSafe (result);
						// Restarts the one-second delayed search, so while searching stays enabled
						// the lobby list refreshes about every second.
						StopCoroutine ("DelayedSearchLobbies");
						StartCoroutine ("DelayedSearchLobbies", 1f);
				} else {
						StopCoroutine ("DelayedSearchLobbies");
				}
		}

		IEnumerator DelayedSearchLobbies (float delay)
		{
				yield return new WaitForSeconds (delay);
				SearchForLobbies (gameType, GConst.GetLastUnlockedLevelIndex ());
		}

		public void CreateLobby (uint gameType, int lastUnlockedLevelIndex, int compatibilityLevel, bool privateLobby = false)
		{
				leaveLobbyInGameAck = false;
				leaveLobbyInGame = false;
				this.lastUnlockedLevelIndex = lastUnlockedLevelIndex;
				this.gameType = gameType;
				this.compatibilityLevel = compatibilityLevel;
				// A private request wins; otherwise the stored "PUBLIC_MATCHMAKING" setting, true
				// by default, picks public or friends-only.
				LobbyType type = LobbyType.Public;
				if (privateLobby) {
						type = LobbyType.Private;
				} else {
						if (PrefsWriter.GetValue<bool> ("PUBLIC_MATCHMAKING", true)) {
								type = LobbyType.Public;
						} else {
								type = LobbyType.FriendsOnly;
						}
				}
				// Requests a lobby of two slots; state is set only when OnLobbyCreated reports
				// success, so inLobby stays false until then.
				Steamworks.SteamInterface.Matchmaking.CreateLobby (type, 2);
				inLobby = false;
		}

		public void JoinLobby (SteamID lobbyID)
		{
				DebugConsole.Log ("Joining lobby");
				// A joining player is never server; it may become one later in OnLobbyChatUpdated
				// if the host leaves.
				isServer = false;
				Steamworks.SteamInterface.Matchmaking.JoinLobby (lobbyID);
		}

		public void LeaveLobby ()
		{
				if (inLobby) {
						LeaveLobbyInternal (lobbyId);		
				}
		}

		/// <summary>
		/// Closes the peer session first, then leaves and clears server and peer flags so PollData
		/// stops polling unless a session is still marked open.
		/// </summary>
		private void LeaveLobbyInternal (SteamID lobbyID)
		{
				if (p2pSessionOpen) {
						Steamworks.SteamInterface.Networking.CloseP2PSessionWithUser (remoteUserID);
				}
				Steamworks.SteamInterface.Matchmaking.LeaveLobby (lobbyID);
				inLobby = false;
				isServer = false;
				remoteUserConnected = false;
		}

		public void SetSelectedLevelIndex (string data)
		{
				// Written as member data under the local user, so the peer sees it in its
				// OnLobbyDataUpdated.
				Steamworks.SteamInterface.Matchmaking.SetLobbyMemberData (lobbyId, K_SELECTED_LEVEL, data);
		}

		public SteamID GetLobbyByIndex (int index)
		{
				return Steamworks.SteamInterface.Matchmaking.GetLobbyByIndex (index);
		}

		public void SearchForLobbies (uint gametype, int lastUnlockedLevelIndex)
		{
				gameType = gametype;
				this.lastUnlockedLevelIndex = lastUnlockedLevelIndex;
				// Filters the list to lobbies with at least one free slot and the same game type
				// before requesting it; results arrive in OnLobbiesReceived.
				Steamworks.SteamInterface.Matchmaking.AddRequestLobbyListFilterSlotsAvailable (1);
				Steamworks.SteamInterface.Matchmaking.AddRequestLobbyListNumericalFilter (K_GAME_TYPE, (int)gameType, LobbyComparison.Equal);
				Steamworks.SteamInterface.Matchmaking.RequestLobbyList ();
		}

		public void EnableLobbySearching ()
		{
				searchForLobbies = true;
		}

		public void StopSearchingLobbies ()
		{
				searchForLobbies = false;
		}

		void OnApplicationQuit ()
		{
				LeaveLobby ();
		}

		[Serializable]
		public class NetworkMessage
		{
				public string rpcMethod;
				public string rpcDataString;
				public byte[] rpcDataByte;
		}

		public void SendStringMessage (string methodName, string data)
		{
				NetworkMessage message = new NetworkMessage () { rpcMethod = methodName, rpcDataString = data };
				byte[] packet = SerializeObject (message);

				// Marshal.SizeOf of a byte is 1, so size equals packet.Length; the packet is never
				// empty because the flag bytes are always written.
				int size = Marshal.SizeOf (packet [0]) * packet.Length;
				IntPtr buffer = Marshal.AllocHGlobal (size);
				try {
						// Copy the packet to the buffer. 
						Marshal.Copy (packet, 0, buffer, packet.Length);
						// Sent to the remote user reliably on channel 0, the channel
						// PollNetworkData reads; the unmanaged copy is freed in finally even if
						// sending throws.
						Steamworks.SteamInterface.Networking.SendP2PPacket (remoteUserID, buffer, (uint)size, P2PSend.Reliable, 0);
				} finally {
						// Free the unmanaged memory.
						Marshal.FreeHGlobal (buffer);
				}
		}

		public void SendBytesMessage (string methodName, byte[] data)
		{
				NetworkMessage message = new NetworkMessage () { rpcMethod = methodName, rpcDataByte = data };
				byte[] packet = SerializeObject (message);

				int size = Marshal.SizeOf (packet [0]) * packet.Length;
				IntPtr buffer = Marshal.AllocHGlobal (size);
				try {
						// Copy the packet to the buffer. 
						Marshal.Copy (packet, 0, buffer, packet.Length);
						Steamworks.SteamInterface.Networking.SendP2PPacket (remoteUserID, buffer, (uint)size, P2PSend.Reliable, 0);
				} finally {
						// Free the unmanaged memory.
						Marshal.FreeHGlobal (buffer);
				}
		}

		public byte[] SerializeObject (object obj)
		{
				// Layout: presence flag and length-prefixed string for the method, the same for
				// the string payload, then a presence flag, an int32 length and the raw bytes.
				NetworkMessage message = obj as NetworkMessage ?? new NetworkMessage ();
				using (mStream = new MemoryStream ()) {
						BinaryWriter writer = new BinaryWriter (mStream);
						WriteNullableString (writer, message.rpcMethod);
						WriteNullableString (writer, message.rpcDataString);
						writer.Write (message.rpcDataByte != null);
						if (message.rpcDataByte != null) {
								writer.Write (message.rpcDataByte.Length);
								writer.Write (message.rpcDataByte);
						}
						writer.Flush ();
				}

				// MemoryStream.ToArray still returns the written bytes after the stream has been
				// disposed.
				return mStream.ToArray ();
		}

		/// <summary>
		/// Reads fields in the exact order SerializeObject wrote them; any change to one layout
		/// must be matched in the other.
		/// </summary>
		public NetworkMessage DeserializeObject (byte[] data)
		{
				NetworkMessage message = new NetworkMessage ();
				using (mStream = new MemoryStream (data)) {
						BinaryReader reader = new BinaryReader (mStream);
						message.rpcMethod = ReadNullableString (reader);
						message.rpcDataString = ReadNullableString (reader);
						if (reader.ReadBoolean ()) {
								message.rpcDataByte = reader.ReadBytes (reader.ReadInt32 ());
						}
				}
			
				return message;
		}

		private static void WriteNullableString (BinaryWriter writer, string value)
		{
				// The leading boolean lets null round-trip as null rather than as an empty string.
				writer.Write (value != null);
				if (value != null) {
						writer.Write (value);
				}
		}

		private static string ReadNullableString (BinaryReader reader)
		{
				return reader.ReadBoolean () ? reader.ReadString () : null;
		}
		#region P2P IO

		bool PollData {
				get {
						return inLobby || p2pSessionOpen;
				}
		}

		public void Update ()
		{
				if (GConst.SteamBuild) {
						if (PollData) {
								PollNetworkData ();
						}
				}
		}

		public void PollNetworkData ()
		{
				// Drains every packet waiting on channel 0 each frame, sizing the buffer from the
				// reported message size.
				while (Steamworks.SteamInterface.Networking.IsP2PPacketAvailable (0).Result) {
						uint p2pSize = Steamworks.SteamInterface.Networking.IsP2PPacketAvailable (0).MsgSize;
						SteamID messageSender;
						byte[] bytes = new byte[p2pSize];
						bool p2pResult = Steamworks.SteamInterface.Networking.ReadP2PPacket (bytes, out p2pSize, out messageSender, 0);
						if (p2pResult) {
								// Only accept messages from the remote lobby member
								if (messageSender == remoteUserID) {
										NetworkMessage data = DeserializeObject (bytes);
										ProcessMessage (data);
								}
						}
				}
		}

		private void ProcessMessage (NetworkMessage msgReceived)
		{
				// A byte payload takes precedence; otherwise the string payload, possibly null, is
				// passed. DontRequireReceiver means unknown method names are ignored.
				if (msgReceived.rpcDataByte != null) {
						GameplayControllerRef.SendMessage (msgReceived.rpcMethod, msgReceived.rpcDataByte, SendMessageOptions.DontRequireReceiver);
				} else {
						GameplayControllerRef.SendMessage (msgReceived.rpcMethod, msgReceived.rpcDataString, SendMessageOptions.DontRequireReceiver);
				}
		}

		public GameObject GameplayControllerRef {
				get {
						// Looked up by name once and cached; Unity's null check on a destroyed
						// object makes it search again after a scene change.
						if (gcRef == null) {
								gcRef = GameObject.Find ("GamePlayController");
						}
						return gcRef;
				}
		}

		#endregion


		public void CloseP2PConnection ()
		{
				// Closes only when both a session and a peer are known.
				if (p2pSessionOpen && remoteUserConnected) {
						Steamworks.SteamInterface.Networking.CloseP2PSessionWithUser (remoteUserID);
				}
		}

		internal void InviteRemotePlayer ()
		{
				DebugConsole.Log ("Inviting player");
				Steamworks.SteamInterface.Matchmaking.InviteUserToLobby (lobbyId, remoteUserID);
		}
}
