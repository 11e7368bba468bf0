/*
 * A match runs in one of these components on each side. OnLevelSetupReady builds both players and
 * wires the muffins, then LevelLoadedCR and StartWhenBothReadyCR exchange what the other side
 * needs and wait on handshakes. RestartLevel, InitPlayers and OnRestoreTimeScale then step every
 * run through respawn, countdown and the start of spawning. The BaseGameMode overrides act on the
 * local copy and, when the event belongs to this side, send a message whose name matches one of
 * the receivers in the message regions. A receiver applies the change through local calls:
 * PlayerChangeWeaponGC calls ChangeWeaponLocal rather than OnPlayerChangeWeapon, so the change is
 * not sent back. The per-run state is cleared in RestartLevel, and run numbers the per-run
 * handshakes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

// Two players, one per process: the host is player 0 (red), the client player 1 (blue). Each side owns
// its own player and tells the other what it did; the host runs the enemies and the muffins and the
// client mirrors them. This mode (LAN versus) sends its messages as RPCs of the GamePlayController's
// NetworkView and keeps positions in step with NetworkPlayerSync/NetworkEnemySync; the online modes
// derive from it and only change the transport (Send) and the position sync (MessageSync).
// Message payloads are floats (BitConverter, 4 bytes each, see Pack); the first value is usually the
// sender's player id. UpdatePlayerVariables is the JSON array NetworkPlayerSyncGC reads.
public class MultiPlayerVersus : BaseGameMode {
	/// <summary>
	/// Indexed by player id and filled by OnLevelSetupReady; players[localID] is the copy this side
	/// controls, the other follows the remote side's messages or sync.
	/// </summary>
	protected PlayerController[] players = new PlayerController[2];
	/// <summary>
	/// 0 on the host and 1 on the client, set in Awake; nearly every payload starts with it so the
	/// receiver knows which copy to change.
	/// </summary>
	protected int localID;
	/// <summary>
	/// This run's muffins per player id. The local entry grows in OnPlayerTouchedMuffin; the other
	/// is overwritten from SetScoreGC, PlayerTouchedMuffinGC and PlayerDiedGC, so it always holds
	/// the last count the other side reported.
	/// </summary>
	protected int[] muffins = new int[2];
	/// <summary>
	/// Beanstalk only: the best climb per player id, measured from the first initial spawn
	/// position; the local entry grows in Update, the other comes from SetRemoteHeightGC.
	/// </summary>
	protected float[] heights = new float[2];
	
	private int xpGathered;
	/// <summary>
	/// Counts RestartLevel calls and serves as the round of the per-run handshakes, so a message
	/// left over from run 1 cannot release a wait in run 2.
	/// </summary>
	private int run;
	/// <summary>
	/// runStarted is set on the first time-scale restore of a run, remoteReadyToSpawn when the
	/// client reports the same, and spawningStarted once TryStartSpawning has started the spawners;
	/// all three are cleared per run.
	/// </summary>
	private bool runStarted;
	private bool spawningStarted;
	private bool remoteReadyToSpawn;
	/// <summary>
	/// Whether each player is down in this run; CheckRunOver enters the death screen only when both
	/// are set. otherDead is also cleared when this side revives its partner in coop.
	/// </summary>
	private bool localDead;
	private bool otherDead;
	/// <summary>
	/// Keeps EnterDeathScreen to once per run and blocks revivals once the run has ended.
	/// </summary>
	private bool inDeathScreen;
	/// <summary>
	/// Set once this side starts leaving, so that the other side's disconnect or its level-select
	/// message does not start a second exit.
	/// </summary>
	private bool leaving;
	/// <summary>
	/// Set when an unlock popup has paused the game; dismissing the popup clears it and restarts
	/// the countdown on both sides.
	/// </summary>
	private bool pausedForUnlock;
	/// <summary>
	/// True from InitPlayers until ShowGUI; CountDownAfterSpawnCR waits on it.
	/// </summary>
	private bool spawning;
	private bool bossDead;
	/// <summary>
	/// The player whose slowdown ChangeGameSpeedCR applies; the coroutine reads it at once when
	/// started.
	/// </summary>
	private int speedPlayerID;
	/// <summary>
	/// How many Beanstalk modules this side has stacked since the last reset; SpawnPlatformGC
	/// compares it with the other side's total.
	/// </summary>
	private int modulesSpawned;
	/// <summary>
	/// The last payload Read accepted, compared by reference only.
	/// </summary>
	private object lastPayload;
	private double averageNetworkLag;
	private float nextPlayerSync, nextEnemySync, nextPing, nextHeightSync;
	/// <summary>
	/// Per message name, the highest round the other side has sent (otherRound) and the highest
	/// round it has acknowledged (ackRound); a missing name counts as round 0.
	/// </summary>
	private Dictionary<string, int> otherRound = new Dictionary<string, int>();
	private Dictionary<string, int> ackRound = new Dictionary<string, int>();
	/// <summary>
	/// Both players are added as they awake, so enemies may chase either one.
	/// </summary>
	private List<PlayerController> enemyTargets = new List<PlayerController>();
	
	#region mode traits and transport
	protected virtual bool IsHost {
		// The host is the Unity network server; derived modes may decide otherwise.
		get { return Network.isServer; }
	}
	
	protected virtual bool Coop {
		get { return false; }
	}
	
	protected virtual bool Beanstalk {
		get { return false; }
	}
	
	// true: positions travel as UpdatePlayerVariables/UpdateEnemyVariables messages (online modes)
	protected virtual bool MessageSync {
		get { return false; }
	}
	
	protected virtual void Send(string method, byte[] data) {
		// RPCMode.Others leaves out the sender, so a side never runs its own message in this mode.
		networkView.RPC(method, RPCMode.Others, data);
	}
	
	protected virtual void SendString(string method, string data) {
		networkView.RPC(method, RPCMode.Others, data);
	}
	
	// messages whose receivers take no argument
	protected virtual void SendSignal(string method) {
		// Used for receivers declared without parameters; those receivers skip Read and its check
		// for repeats.
		networkView.RPC(method, RPCMode.Others);
	}
	
	protected virtual void CloseConnection() {
		Disconnect();
	}
	
	public static void Disconnect() {
		// Only calls Network.Disconnect while a connection or server exists.
		if(Network.peerType != NetworkPeerType.Disconnected) {
			Network.Disconnect();
		}
	}
	
	public double AverageNetworkLag {
		get { return averageNetworkLag; }
	}
	
	/// <summary>
	/// Each float becomes 4 bytes at offset i * 4, so Pack(1, 3) gives 8 bytes. Ids, indices and
	/// counts travel as floats and are cast back with (int); a float holds every whole number up to
	/// 16777216 exactly.
	/// </summary>
	protected static byte[] Pack(params float[] values) {
		byte[] bytes = new byte[values.Length * 4];
		for(int i = 0; i < values.Length; i++) {
			Buffer.BlockCopy(BitConverter.GetBytes(values[i]), 0, bytes, i * 4, 4);
		}
		return bytes;
	}
	
	// Decodes a payload; null when this very payload was handled already (a message sent to the
	// GamePlayController object reaches both its static forwarder and this component).
	protected float[] Read(byte[] bytes) {
		// A null payload also yields null. Because only the last array is remembered, a new array
		// with the same bytes, such as a handshake resend, is decoded again.
		if(bytes == null || ReferenceEquals(bytes, lastPayload)) {
			return null;
		}
		lastPayload = bytes;
		// Integer division drops any trailing bytes that do not fill a whole float.
		float[] values = new float[bytes.Length / 4];
		for(int i = 0; i < values.Length; i++) {
			values[i] = BitConverter.ToSingle(bytes, i * 4);
		}
		return values;
	}
	
	protected PlayerController Local {
		get { return players[localID]; }
	}
	
	protected int OtherID {
		// Maps 0 to 1 and 1 to 0.
		get { return 1 - localID; }
	}
	
	protected PlayerController Remote {
		get { return players[OtherID]; }
	}
	#endregion
	
	protected override void Awake() {
		base.Awake();
		// Runs before any player exists, so every later use of Local and Remote already has its
		// id.
		localID = IsHost ? 0 : 1;
	}
	
	#region counters
	// XpSet resets the points once the XP is booked; the muffin counts and heights stay for the scores
	// until RestartLevel clears them for the next run
	public override void ResetPlayerPoints() {
		xpGathered = 0;
	}
	
	public override int XpGathered {
		get { return xpGathered; }
		set { xpGathered = value; }
	}
	
	public override int MuffinsGathered {
		// Only the local player's count is exposed to the base mode; the other entry changes only
		// through messages.
		get { return muffins[localID]; }
		set { muffins[localID] = value; }
	}
	
	public override float HeightReached {
		get { return heights[localID]; }
		set { heights[localID] = value; }
	}
	
	public override int MuffinsGatheredToChangeFormation {
		// Difficulty follows the coop total, but the leader's count in versus: with 3 and 5
		// muffins coop gives 8 and versus gives 5.
		get { return Coop ? muffins[0] + muffins[1] : Mathf.Max(muffins[0], muffins[1]); }
	}
	
	public override List<PlayerController> EnemyTargets {
		get { return enemyTargets; }
	}
	#endregion
	
	#region handshakes
	// Sends msg (with the round) until the other side acknowledges it, and waits until the other side
	// has sent the same message for this round too.
	protected IEnumerator Handshake(string msg, int round) {
		// Example for round 2: this side sends msg with round 2 every 0.3 s until an ack carrying
		// 2 arrives, and keeps waiting until the other side's own message for round 2 has come.
		// Both sides run the same loop, so each side's message is acknowledged by the other's
		// HandshakeReceived.
		while(Round(ackRound, msg) < round || Round(otherRound, msg) < round) {
			if(Round(ackRound, msg) < round) {
				Send(msg, Pack(localID, round));
			}
			// Real time keeps the resend interval running while Time.timeScale is 0.
			float until = Time.realtimeSinceStartup + 0.3f;
			while(Time.realtimeSinceStartup < until) {
				yield return null;
			}
		}
	}
	
	static int Round(Dictionary<string, int> rounds, string msg) {
		int r;
		// A message never seen counts as round 0, so any wait for round 1 or above blocks until
		// the first receipt.
		return rounds.TryGetValue(msg, out r) ? r : 0;
	}
	
	void HandshakeReceived(string msg, byte[] bytes, string ack) {
		float[] v = Read(bytes);
		if(v == null) {
			return;
		}
		// v[1] is the round. Max keeps a late copy of an older round from lowering what was
		// already received.
		otherRound[msg] = Mathf.Max(Round(otherRound, msg), (int)v[1]);
		// Every receipt is acknowledged, resends included, so a lost ack is made good by the
		// sender's next resend.
		Send(ack, Pack(localID, v[1]));
	}
	
	void AckReceived(string msg, byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			// Max again keeps a late ack of an older round from lowering the count.
			ackRound[msg] = Mathf.Max(Round(ackRound, msg), (int)v[1]);
		}
	}
	#endregion
	
	#region level setup
	public override void OnLevelSetupReady(LevelSetUp aLevelSetUp) {
		base.OnLevelSetupReady(aLevelSetUp);
		
		if(aLevelSetUp.easyLevelLayout && aLevelSetUp.hardLevelLayout) {
			// PlayerMode above 0 picks the hard layout; the unused layout is destroyed, and only
			// when the level has both.
			bool hard = prefsKeeper.PlayerMode > 0;
			GameObject.Destroy(hard ? aLevelSetUp.easyLevelLayout : aLevelSetUp.hardLevelLayout);
			(hard ? aLevelSetUp.hardLevelLayout : aLevelSetUp.easyLevelLayout).SetActive(true);
		}
		if(MessageSync) {
			// Positions travel as messages in the online modes, so the enemies' NetworkViews are
			// removed.
			inst.DestroyEnemyNetworkViews();
		}
		
		// The scene's player serves as the template for both copies; gc.playerController is
		// replaced by the local copy below.
		PlayerController prefab = gc.playerController;
		for(int i = 0; i < 2; i++) {
			// With a single spawn point, i % 1 is 0 and both players start at the same spot.
			players[i] = (PlayerController)Instantiate(prefab, gc.playerSpawnPositions[i % gc.playerSpawnPositions.Items.Count].position, Quaternion.identity);
			players[i].PlayerID = i;
			foreach(PlayerType character in players[i].characters) {
				if(character.playerMesh && character.playerMesh.renderer) {
					// Each copy of every character gets its player's outline colour, so the two
					// players tell apart on screen.
					character.playerMesh.renderer.material.SetColor("_OutlineColor", gc.playersColors[i]);
				}
			}
			// Only the other side's copy takes positions from the network; the local copy sends.
			SetSyncReceiving(players[i], i != localID);
		}
		// From here the shared controller code, such as the Beanstalk climb check, follows this
		// side's player.
		gc.playerController = Local;
		
		// Coop makes both pools shared (-1); versus gives pool 0 to player 0 and pool 1 to player
		// 1, which OnPlayerTouchedMuffin relies on when it compares the pool with localID.
		ConfigureMuffins(Coop ? -1 : 0, Coop ? -1 : 1);
		AttachRadarDots();
		
		gc.SetPrefsForLocalUnlockedCharacters();
		Local.InitCharacters();
		Remote.InitCharacters();
		InitializeMusicManager();
		
		StartCoroutine(LevelLoadedCR());
	}
	
	void SetSyncReceiving(PlayerController pc, bool receiving) {
		NetworkPlayerSync sync = pc.GetComponent<NetworkPlayerSync>();
		if(sync) {
			sync.enabled = receiving;
		}
		NetworkPlayerSyncGC syncGC = pc.GetComponent<NetworkPlayerSyncGC>();
		if(syncGC) {
			syncGC.SyncPosition = receiving;
		}
	}
	
	protected void ConfigureMuffins(int ownerOfPool0, int ownerOfPool1) {
		int[] owners = { ownerOfPool0, ownerOfPool1 };
		for(int i = 0; i < 2; i++) {
			// A null owner leaves the pool's muffins to both players, and such a pool keeps its
			// colour.
			inst.SetMuffinOwner(owners[i] >= 0 ? players[owners[i]] : null, i);
			if(owners[i] >= 0) {
				inst.SetMuffinColor(gc.playersColors[owners[i]], i);
			}
		}
	}
	
	void AttachRadarDots() {
		// Only the other player gets a radar dot, and only the first muffin of each used pool
		// carries a muffin dot.
		gc.AttachRadarDotToTransform(Remote.XForm, gc.playerRadarDotTransform, gc.playerRadarDot);
		if(Coop) {
			// Coop spawns from pool 0 alone, so one muffin dot is enough; versus marks the red and
			// the blue muffin.
			gc.AttachRadarDotToTransform(inst.muffinPools[0][0].transform, gc.muffinRadarDotTransform, gc.muffinRadarDot);
		} else {
			gc.AttachRadarDotToTransform(inst.muffinPools[0][0].transform, gc.muffinRadarDotTransform, gc.muffinRadarDotRed);
			gc.AttachRadarDotToTransform(inst.muffinPools[1][0].transform, gc.muffinRadarDotTransform, gc.muffinRadarDotBlue);
		}
		for(int type = 0; type < inst.enemyPools.Count; type++) {
			foreach(EnemyModel em in inst.enemyPools[type].Items) {
				// Enemies of pool 1 get the large dot, those of any other pool the small one.
				if(type == 1) {
					gc.AttachRadarDotToTransform(em.XForm, gc.enemyLargeRadarDotTransform, gc.enemyLargeRadarDot);
				} else {
					gc.AttachRadarDotToTransform(em.XForm, gc.enemyRadarDotTransform, gc.enemySmallRadarDot);
				}
			}
		}
	}
	
	// Both sides have the level and both players: exchange what the other side needs to show my player.
	IEnumerator LevelLoadedCR() {
		// Only after both sides have the level and both player copies do the character, prestige
		// and level messages go out, since their receivers index players.
		yield return StartCoroutine(Handshake("OtherPlayerFinishedLoadingGC", 1));
		
		Send("InstantiatePlayerControllerGC", Pack(localID, (int)Local.CurrentPlayerCharacterType));
		Send("SetRemotePrestigeModeGC", Pack(localID, Local.PrestigeModeLevel));
		// Payload [localID, level of character 0, level of character 1, …]; SetCharacterLevelGC
		// maps it back by position.
		float[] levels = new float[Local.characters.Length + 1];
		levels[0] = localID;
		for(int i = 0; i < Local.characters.Length; i++) {
			levels[i + 1] = Local.characters[i].CharacterLevel;
		}
		Send("SetCharacterLevelGC", Pack(levels));
		InitializePerks();
		
		// In the RPC mode the local copy gets a fresh NetworkView id and the other side is told to
		// put the same id on its copy; the host does likewise for the enemies.
		if(!MessageSync) {
			NetworkViewID viewID = Network.AllocateViewID();
			Local.networkView.viewID = viewID;
			networkView.RPC("SetPlayerNetworkViewRPC", RPCMode.Others, localID, viewID);
			if(IsHost) {
				inst.SetNetworkViewIDOnAllEnemies();
			}
		}
		// The host repeats the shared-muffin setup to the client.
		if(Coop && IsHost) {
			Send("ConfigureMuffinsGC", Pack(-1, -1));
		}
		
		// LevelWasLoaded(false) destroys the loading screen and then calls ReadyToStartLevel
		// through the handler, so both paths end in ReadyToStartLevel.
		if(gc.LoadingScreenObject) {
			gc.LoadingScreenObject.LevelWasLoaded(false);
		} else {
			ReadyToStartLevel();
		}
	}
	
	[RPC]
	void SetPlayerNetworkViewRPC(int playerID, NetworkViewID viewID) {
		players[playerID].networkView.viewID = viewID;
	}
	
	public override void ReadyToStartLevel() {
		GeneralPurposeVariables.CanReceiveCloudUpdates = true;
		gc.popUpSystem.ShowAllMessages();
		PrefsWriter.goingSoloMessage = string.Empty;
		// The run starts only when both sides have passed this point.
		StartCoroutine(StartWhenBothReadyCR());
	}
	
	IEnumerator StartWhenBothReadyCR() {
		gc.ShowWaitingMessage();
		// Its receiver sets the round to 1 directly and acks with a signal, so this handshake
		// never goes past round 1.
		yield return StartCoroutine(Handshake("OtherLevelSetupReadyGC", 1));
		RestartLevel();
	}
	#endregion
	
	#region runs
	protected override void RestartLevel() {
		// The first run is round 1, the second round 2, and so on; both sides restart the same
		// number of times, so their rounds stay equal.
		run++;
		runStarted = spawningStarted = remoteReadyToSpawn = false;
		localDead = otherDead = inDeathScreen = bossDead = false;
		for(int i = 0; i < 2; i++) {
			muffins[i] = 0;
			heights[i] = 0f;
			foreach(MuffinScript m in inst.muffinPools[i].Items) {
				m.gameObject.SetActive(false);
			}
		}
		// With no current point of pool 1, MuffinSpawnPosition takes the nearest spawn point again
		// on the next spawn of that pool.
		inst.CurrentMuffinSpawnPointType1 = null;
		
		base.RestartLevel();
		
		// Only the host resets the climb. The client resets and acks with
		// ResetToInitialStateAckGC, the host then stacks the first module in SpawnLevelModule,
		// which sends count 1, and the client stacks its first module from SpawnPlatformGC.
		if(Beanstalk && IsHost) {
			gc.LevelModuleController.ResetToInitialState();
			modulesSpawned = 0;
			Send("ResetToInitialStateGC", Pack(localID));
		}
	}
	
	protected override IEnumerator WaitToLoadPlayersCoroutine() {
		// Holds the run until the other side has also reached this run's restart.
		yield return StartCoroutine(Handshake("RemotePlayerIsReadyToRestartGC", run));
	}
	
	protected override IEnumerator InitPlayers() {
		// Raised here and lowered in ShowGUI, marking the window in which the HUD is being brought
		// back.
		spawning = true;
		PlayerController pc = Local;
		pc.CurrentPlayerType.StopAnimDie();
		pc.XForm.position = gc.playerSpawnPositions[localID % gc.playerSpawnPositions.Items.Count].position;
		pc.ClearParticles();
		pc.ShowAndSpawn();
		// The local player stays without control here.
		pc.controllable = false;
		
		Send("ClearParticlesAndShowGC", Pack(localID));
		Send("ActivatePlayerGC", Pack(localID, pc.XForm.position.x, pc.XForm.position.y, pc.XForm.position.z, (int)pc.CurrentPlayerCharacterType));
		Send("InitPlayerGC", Pack(localID, pc.ExtraLifesAvailable));
		
		// Neither side counts down before both have shown their player for this run.
		yield return StartCoroutine(Handshake("OtherPlayerFinishedActivatingGC", run));
		
		// The host starts the countdown on both sides; each side waits for its own HUD first.
		if(IsHost) {
			Send("CountDownAndStartGameGC", Pack(localID));
			StartCoroutine(CountDownAfterSpawnCR());
		}
	}
	
	// the HUD shown once the players are spawned hides the centred text: the countdown comes after it
	IEnumerator CountDownAfterSpawnCR() {
		// The do-while yields at least one frame, even when ShowGUI already cleared spawning.
		do {
			yield return null;
		} while(spawning);
		gc.StartCoroutine(gc.CountDownAndStartGame());
	}
	
	public override void OnRestoreTimeScale() {
		base.OnRestoreTimeScale();
		// Only the first restore of a run counts as its start; later restores, after a pause for
		// example, skip this block.
		if(!runStarted) {
			runStarted = true;
			if(IsHost) {
				TryStartSpawning();
			} else {
				SendSignal("OtherPlayerReadyToSpawnEnemiesGC");
			}
		}
		// Every restore on the host is mirrored; the client's receiver acts only while it is still
		// frozen.
		if(IsHost) {
			Send("RestoreTimeScaleGC", Pack(localID));
		}
	}
	
	void TryStartSpawning() {
		// Called when the host's run starts and when the client reports ready; whichever comes
		// second starts both spawners, and spawningStarted keeps that to once per run.
		if(runStarted && remoteReadyToSpawn && !spawningStarted) {
			spawningStarted = true;
			StartSpawningEnemies();
			StartSpawningMuffins();
		}
	}
	
	public override void StartSpawningEnemies() {
		// Only the host runs the enemy spawner, and only once per run; the client gets each spawn
		// through SpawnEnemyRemoteGC.
		if(IsHost && runStarted && !inst.StartedSpawningEnemies) {
			inst.StartCoroutine(inst.SpawnEnemiesCR(gc.MaxEnemiesAtATime, 1.5f));
		}
	}
	
	public override void InitializePerks() {
		// Payload [localID, six flags]; a perk counts as active when its prefs value PERK_i is 1,
		// and each flag travels as 1 or 0.
		float[] perks = new float[7];
		perks[0] = localID;
		for(int i = 0; i < 6; i++) {
			bool active = prefsKeeper.GetValueCSPM<int>("PERK_" + i, 0) == 1;
			Local.SetPerkActive(i, active);
			perks[i + 1] = active ? 1 : 0;
		}
		Send("InitializePerksGC", Pack(perks));
	}
	
	protected override void DeactivateEnemies() {
		// Walking from the end keeps every index in range should deactivating an enemy remove it
		// from activeEnemies; the list is cleared either way.
		for(int i = inst.activeEnemies.Count - 1; i >= 0; i--) {
			inst.activeEnemies[i].SimpleDeactivate();
		}
		inst.activeEnemies.Clear();
		if(IsHost) {
			Send("DeactivateEnemiesGC", Pack(localID));
		}
	}
	
	public override bool ShouldNOTSpawnNewEnemies() {
		// New enemies stop only when neither player is active.
		return !Local.gameObject.activeInHierarchy && !Remote.gameObject.activeInHierarchy;
	}
	
	public override bool IsPlayerInSuddenDeathZone() {
		return false;
	}
	
	void Update() {
		if(!Local) {
			return;
		}
		// Real time keeps the sync intervals running while the game is paused.
		float now = Time.realtimeSinceStartup;
		if(MessageSync) {
			// Every 0.05 s, up to 20 times a second, the local player's position, movement and
			// buttons go out.
			if(now >= nextPlayerSync) {
				nextPlayerSync = now + 0.05f;
				PlayerController pc = Local;
				// The invariant culture writes decimals with a dot, and the booleans are written
				// as JSON's lowercase literals, so NetworkPlayerSyncGC can read the array as JSON.
				string json = string.Format(CultureInfo.InvariantCulture, "[{0},{1},{2},{3},{4},{5}]",
					pc.Position.x, pc.Position.y, pc.movementVector.x, pc.movementVector.y,
					pc.shootButton ? "true" : "false", pc.jumpStartButton ? "true" : "false");
				Send("UpdatePlayerVariables", Encoding.UTF8.GetBytes(json));
			}
			// The host sends every 0.1 s, five floats per active enemy: type, pool index, x, y and
			// the direction sign.
			if(IsHost && now >= nextEnemySync && inst.activeEnemies != null && inst.activeEnemies.Count > 0) {
				nextEnemySync = now + 0.1f;
				List<float> values = new List<float>();
				foreach(EnemyModel em in inst.activeEnemies) {
					values.AddRange(new float[] { em.EnemyType(), em.PoolIndex, em.Position.x, em.Position.y, em.MovementDirectionSign });
				}
				Send("UpdateEnemyVariables", Pack(values.ToArray()));
			}
			// Once a second this side sends its own clock; the echo in PingResponse measures the
			// round trip.
			if(now >= nextPing) {
				nextPing = now + 1f;
				Send("PingReceived", Pack(now));
			}
		}
		// Each side measures only its own climb and sends it every 0.5 s.
		if(Beanstalk && Local.Alive && gc.initialPlayerSpawnPositions != null) {
			// Example: spawned at y 2 and now at y 14.5 gives a height of 12.5; the height only
			// grows, so falling back leaves it unchanged.
			float height = Local.XForm.position.y - gc.initialPlayerSpawnPositions[0].y;
			if(height > heights[localID]) {
				heights[localID] = height;
				UpdateInGameMuffinCount();
			}
			if(now >= nextHeightSync) {
				nextHeightSync = now + 0.5f;
				Send("SetRemoteHeightGC", Pack(localID, heights[localID]));
			}
		}
	}
	#endregion
	
	#region muffins
	public override Vector3 GetValidMuffinSpawnPosition() {
		return MuffinSpawnPosition(0);
	}
	
	Vector3 MuffinSpawnPosition(int type) {
		MuffinSpawnPoint current = type == 0 ? inst.CurrentMuffinSpawnPoint : inst.CurrentMuffinSpawnPointType1;
		MuffinSpawnPoint other = type == 0 ? inst.CurrentMuffinSpawnPointType1 : inst.CurrentMuffinSpawnPoint;
		// With no current point for this pool, the nearest spawn point to that pool's player, or
		// to this side's player when that one is down, is the base. With the other pool also
		// placed, the next point must differ from the other muffin's; otherwise the next point
		// follows the difficulty.
		if(!current) {
			// The pool index doubles as the owning player's id, as ConfigureMuffins sets in
			// versus.
			PlayerController pc = players[type].Alive ? players[type] : Local;
			float distance = float.MaxValue;
			foreach(MuffinSpawnPoint point in inst.muffinSpawnPositions.Items) {
				float d = (point.transform.position - pc.XForm.position).sqrMagnitude;
				if(d < distance) {
					distance = d;
					current = point;
				}
			}
			current = current.GetNextSpawnPoint(DifficultyManager.GetCurrentDifficulty(0));
		} else if(other) {
			current = current.GetNextSpawnPointDifferentFromOtherMuffinPosition(other);
		} else {
			current = current.GetNextSpawnPoint(DifficultyManager.GetCurrentDifficulty(MuffinsGatheredToChangeFormation));
		}
		if(type == 0) {
			inst.CurrentMuffinSpawnPoint = current;
		} else {
			inst.CurrentMuffinSpawnPointType1 = current;
		}
		// The x and y of a point on the unit sphere lie within the unit circle, so the muffin
		// lands at most spawnPointRadius from the point, on the point's z.
		Vector3 random = UnityEngine.Random.onUnitSphere * current.spawnPointRadius;
		return current.transform.position + new Vector3(random.x, random.y, 0f);
	}
	
	// host only: the next muffin of that pool, on both sides
	void SpawnNextMuffin(int type) {
		// The host picks the position once and sends the same coordinates, so both sides place the
		// muffin at the same spot.
		Vector3 p = MuffinSpawnPosition(type);
		inst.SpawnMuffin(type, 0, p.x, p.y, p.z);
		Send("SpawnMuffinGC", Pack(type, 0, p.x, p.y, p.z));
	}
	
	protected override IEnumerator SpawnFirstMuffin() {
		if(IsHost) {
			yield return new WaitForSeconds(0.5f);
			// Coop uses pool 0 alone; versus places one muffin for each player.
			for(int type = 0; type < (Coop ? 1 : 2); type++) {
				SpawnNextMuffin(type);
			}
		}
	}
	
	/// <summary>
	/// The pool that holds the muffin gives its type; a muffin found in none counts as pool 0.
	/// </summary>
	int MuffinType(MuffinScript aMuffin) {
		for(int i = 0; i < inst.muffinPools.Count; i++) {
			if(inst.muffinPools[i].Items.Contains(aMuffin)) {
				return i;
			}
		}
		return 0;
	}
	
	public override void OnPlayerTouchedMuffin(PlayerController aPC, MuffinScript aMuffin) {
		int type = MuffinType(aMuffin);
		// Each side counts only its own player's touches; in versus the muffin must also be from
		// the player's own pool, so touching the rival's muffin does nothing.
		if(aPC != Local || !aPC.Alive || (!Coop && type != localID)) {
			return;
		}
		if(gc.Diablo) {
			gc.Diablo.OneMuffinWasPicked();
		}
		inst.SpawnScoreText(aMuffin.transform.position, 30);
		aMuffin.gameObject.SetActive(false);
		
		// Each muffin gives 30 XP, the same amount its score text shows.
		xpGathered += 30;
		muffins[localID]++;
		MuffinsGatheredWithoutEnemyDead++;
		MuffinsGatheredWithoutEnemyKill++;
		// Payload [localID, pool, pool index, new count]; the receiver hides that muffin and takes
		// the count as sent.
		Send("PlayerTouchedMuffinGC", Pack(localID, type, aMuffin.PoolIndex, muffins[localID]));
		Send("SetScoreGC", Pack(localID, muffins[localID]));
		// Only the host places muffins; the client asks it to.
		if(IsHost) {
			SpawnNextMuffin(type);
		} else {
			Send("SpawnNextMuffinGC", Pack(type));
		}
		
		AudioUtils.PlaySoundClip(aPC.AudioSource, aPC.transformSound);
		PlayerType.CharacterType nextType = GetNewRandomCharacterType(aPC);
		if(gc.ChristmasLevelLoaded) {
			aPC.ShowSantaSack(false);
		}
		// A Bull keeps its form and only records the next character as the one to return to.
		if(aPC.CurrentPlayerCharacterType == PlayerType.CharacterType.Bull) {
			((Bull)aPC.CurrentPlayerType).PreviousPlayerCharacterType = nextType;
		} else {
			OnPlayerChangeWeapon((int)nextType, localID);
		}
		if(aPC.characters[(int)nextType].soundAppear) {
			VoiceManager.PlayLadyTaunt(aPC.AudioSource, aPC.characters[(int)nextType].soundAppear);
		}
		
		gc.inGameMuffinIcon.PunchScale(Vector3.one * 0.06f, 1f, 0f, true);
		UpdateInGameMuffinCount();
		CheckIfUnlockOccured();
		
		// In coop, picking a muffin brings a downed partner back at a random spawn position,
		// unless the run has already ended.
		if(Coop && otherDead && !inDeathScreen) {
			otherDead = false;
			Vector3 p = gc.GetRndSpawnPosition();
			Send("ReviveDeadPlayerGC", Pack(OtherID, p.x, p.y, p.z));
		}
	}
	
	PlayerType.CharacterType GetNewRandomCharacterType(PlayerController aPC) {
		// An unlock from the previous muffin makes this muffin turn the player into the new
		// character.
		if(gc.UnlockedCharacterIndex != -1) {
			return (PlayerType.CharacterType)gc.UnlockedCharacterIndex;
		}
		List<PlayerType.CharacterType> temp = new List<PlayerType.CharacterType>(aPC.unlockedCharacters);
		// With more than one character unlocked, the current one, or the Bull's previous one, is
		// left out: unlocked A, B and C while playing B picks A or C.
		if(temp.Count > 1) {
			temp.Remove(aPC.CurrentPlayerCharacterType == PlayerType.CharacterType.Bull
				? ((Bull)aPC.CurrentPlayerType).PreviousPlayerCharacterType : aPC.CurrentPlayerCharacterType);
		}
		return temp[UnityEngine.Random.Range(0, temp.Count)];
	}
	
	void CheckIfUnlockOccured() {
		// Character unlocks compare the stored total plus this run's muffins with each character's
		// requirement.
		int total = prefsKeeper.MuffinCount + muffins[localID];
		gc.CheckIfBullUnlocked(total);
		bool unlocked = false;
		
		int nextLevel = gc.LEVEL_ACTUALLY_LOADED + 1;
		// Equality fires only once, at the muffin that reaches the level's requirement; later
		// muffins pass it.
		if(gc.LEVEL_ACTUALLY_LOADED < GConst.levelInfo.Count - 1
			&& muffins[localID] == DifficultyManager.MuffinsRequiredToUnlockLevel(nextLevel)) {
			string levelKey = "LevelUnlocked" + GConst.levelInfo[(GConst.Level)nextLevel].sceneName;
			if(!prefsKeeper.GetLevelUnlock(levelKey) && !GConst.UseChineseLmMob) {
				prefsKeeper.SetValueCSPM(levelKey, true);
				prefsKeeper.SetLevelUnlock(levelKey, true);
				OnUpdateRemoteLevelStatus(levelKey, 1);
				gc.popUpSystem.AddLevelUnlockedMessage(gc.levelThumbsMaterials[gc.LEVEL_ACTUALLY_LOADED - 2].GetTexture("_MainTex"), nextLevel,
					Language.Instance.GetText(GConst.levelInfo[(GConst.Level)nextLevel].levelNameKey) + "\n" + Language.Instance.GetText("LEVEL_UNLOCKED"),
					OnPopUpHideOnClickClicked, gc.popUpSystem.popupLevelUnlocked, gc.popUpSystem.soundUnlock);
				unlocked = true;
			}
		}
		
		// Cleared before the loop, so an unlock set by the previous muffin lasts for one
		// transformation only. Example: the total reaches the requirement of X, the index is set,
		// the next muffin turns the player into X, and this line clears it again.
		gc.UnlockedCharacterIndex = -1;
		// The loop begins at unlock order index 4.
		for(int i = 4; i < GConst.UNLOCK_ORDER.Length; i++) {
			PlayerType.CharacterType character = GConst.UNLOCK_ORDER[i];
			if(total != gc.pauseMenuController.characterUpgradeMenus[(int)character].muffinsRequiredToUnlock
				|| character == PlayerType.CharacterType.Bull || character == PlayerType.CharacterType.Health
				|| character == PlayerType.CharacterType.PerkSlots
				|| (GConst.DemoModeCharacters && i >= GConst.DEMO_MAX_UNLOCKED_CHARACTER_ORDER_INDEX)) {
				continue;
			}
			gc.UnlockedCharacterIndex = (int)character;
			string key = "CharacterUnlocked" + character;
			prefsKeeper.SetValueCSPM(key, true);
			prefsKeeper.SetCharacterUnlock(key, true);
			Local.unlockedCharacters.Add(character);
			Send("LocalPlayerWithIDUnlockedNewCharGC", Pack(localID, (int)character));
			gc.popUpSystem.AddCharacterUnlockWithDescriptionMessage(ResourceLoader.LoadCharacterTexture(character, false), (int)character,
				ResourceLoader.LoadCharacterTexture(character, true), Language.Instance.GetText("CHARACTER_DESCRIPTION_" + (int)character),
				Language.Instance.GetText("CHARACTER_NAME_" + (int)character) + " " + Language.Instance.GetText("UNLOCKED"),
				OnPopUpHideOnClickClicked, gc.popUpSystem.popupWithThumbAndDescription, gc.popUpSystem.soundUnlock, true);
			unlocked = true;
		}
		
		// Any unlock freezes both games; dismissing the popups resumes them through
		// OnHidePopUpMessage.
		if(unlocked) {
			pausedForUnlock = true;
			Time.timeScale = 0f;
			Send("PauseRemoteGameBecauseLocalPlayerUnlockedSomethingGC", Pack(localID));
			gc.popUpSystem.ShowAllMessages();
		}
	}
	
	public override void UpdateInGameMuffinCount() {
		gc.inGameMuffinCount.SetText(GetMuffinCountText(), true);
	}
	
	protected override string GetMuffinCountText() {
		if(Beanstalk) {
			// Example in versus Beanstalk: heights 12.34 and 8 show as "12.3   8.0", red first;
			// coop shows only the best height.
			return Coop ? Mathf.Max(heights[0], heights[1]).ToString("0.0")
				: heights[0].ToString("0.0") + "   " + heights[1].ToString("0.0");
		}
		return Coop ? (muffins[0] + muffins[1]).ToString() : muffins[0] + "   " + muffins[1];
	}
	
	public override void ShowGUI() {
		// Clearing spawning lets CountDownAfterSpawnCR start the countdown.
		spawning = false;
		gc.playerLivesUI[0].transform.parent.localPosition = gc.playerLivesPositionInMultiplayer
			? gc.playerLivesPositionInMultiplayer.localPosition : gc.initialPlayerLivesParentPosition;
		int material = gc.ChristmasLevelLoaded ? 3 : (gc.BeanStalkLevelLoaded ? 6 : 0);
		gc.inGameMuffinIcon.renderer.material = gc.muffinIconMaterials[material];
		// The blue muffin icon appears only in versus, where each player has a muffin.
		gc.inGameMuffinIconBlue.SetActive(!Coop);
	}
	#endregion
	
	#region enemies
	public override void OnInstantiatorSpawnedEnemy(int enemyType, int enemyPoolIndex, int spawnPointIndex, bool angryEnemy) {
		if(!IsHost) {
			return;
		}
		int dir = 0;
		// The spawner's point is turned into a spawn index and a direction, which both sides then
		// use unchanged.
		int spawnIndex = inst.GetSpawnPointIndexAndMovementDirection(spawnPointIndex, out dir);
		if(gc.HalloweenLevelLoaded || (gc.ChristmasLevelLoaded && spawnPointIndex == 1)) {
			dir = UnityEngine.Random.Range(-1f, 1f) > 0f ? 1 : -1;
		}
		if(gc.HalloweenLevelLoaded) {
			// On Halloween a randomly chosen player decides the side: one left of x 0 uses spawn
			// 0, otherwise spawn 1.
			spawnIndex = players[UnityEngine.Random.Range(0, 2)].XForm.position.x < 0f ? 0 : 1;
		}
		inst.SpawnEnemySimple(enemyType, enemyPoolIndex, spawnIndex, dir, angryEnemy);
		// The client gets the same type, pool index, spawn index and direction, so both sides run
		// the same enemy.
		Send("SpawnEnemyRemoteGC", Pack(enemyType, enemyPoolIndex, spawnIndex, dir, angryEnemy ? 1 : 0));
	}
	
	public override void OnEnemyDeactivated(EnemyModel enemyModel) {
		// Each side removes the enemy on its own; only the host's removal goes out to the other
		// side.
		enemyModel.SimpleDeactivate();
		inst.activeEnemies.Remove(enemyModel);
		if(IsHost) {
			Send("DeactivateEnemyGC", Pack(enemyModel.EnemyType(), enemyModel.PoolIndex));
		}
	}
	
	// a kill is decided on the side of the player who made it (the host's for ownerless damage)
	public override void OnEnemyReceivedFatalDamage(EnemyModel enemyModel, WeaponTable.AttackInfo sendData) {
		// Example: a client's weapon deals the killing blow, so only the client calls Die and
		// sends KillFallEnemyGC with killer id 1; the host then plays the same death. Damage
		// without an owner is decided by the host, and killer -1 is sent.
		if(sendData.weaponOwner ? sendData.weaponOwner == Local : IsHost) {
			enemyModel.Die(sendData);
			Send("KillFallEnemyGC", Pack(enemyModel.EnemyType(), enemyModel.PoolIndex,
				sendData.weaponOwner ? sendData.weaponOwner.PlayerID : -1, sendData.direction, (int)sendData.weaponType));
		}
	}
	
	public override void OnEnemyKilled(bool mustDeactivate, PlayerController pc, EnemyModel aEnemy) {
		// A kill without a killer gives no score.
		if(pc == null) {
			return;
		}
		inst.SpawnScoreText(aEnemy.XForm.position, aEnemy.XPPoints);
		// Score text shows on both sides, but XP, kill count and stats go only to the side whose
		// player made the kill.
		if(pc == Local) {
			xpGathered += aEnemy.XPPoints;
			KillCount++;
			MuffinsGatheredWithoutEnemyKill = 0;
			pc.CurrentPlayerType.STATS_KILL_COUNT++;
			// Sends the muffin count, not the XP, so the other side's display stays current.
			Send("SetScoreGC", Pack(localID, muffins[localID]));
		}
	}
	
	public override void OnEnemyHitCollider(EnemyModel enemyModel, int newDir) {
		enemyModel.ChangeDirectionLocal(newDir);
	}
	
	public override void OnEnemyFallThroughHole(EnemyModel aEnemy) {
		OnEnemyDeactivated(aEnemy);
		// Both sides remove the fallen enemy; only the host decides what follows.
		if(!IsHost) {
			return;
		}
		if(aEnemy is EnemyLavaBall) {
			if(gc.Diablo) {
				gc.Diablo.ThrowABallOnBossHead();
				Send("ThrowABallOnBossHeadGC", Pack(localID));
			}
			return;
		}
		// Flying enemies falling on Demon Gates are not sent back.
		if(aEnemy is EnemyFlying && gc.LEVEL_ACTUALLY_LOADED == (int)GConst.Level.DEMON_GATES) {
			return;
		}
		// Any other fallen enemy comes back angry; the int Range gives a spawn point index of -1,
		// 0 or 1.
		OnInstantiatorSpawnedEnemy(aEnemy.EnemyType(), aEnemy.PoolIndex, UnityEngine.Random.Range(-1, 2), true);
	}
	
	public override void OnFlyEnabled(EnemyFlying enemyFlying) {
		enemyFlying.StartCoroutine(enemyFlying.UpdateCR());
	}
	
	public override void OnLavaBallExplode(EnemyLavaBall enemyLavaBall) {
		if(IsHost) {
			ExplodeLavaBall(enemyLavaBall);
			Send("ExplodeLavaBallGC", Pack(enemyLavaBall.EnemyType(), enemyLavaBall.PoolIndex));
		}
	}
	
	void ExplodeLavaBall(EnemyLavaBall enemyLavaBall) {
		// A dead ball, or one without fragments, does not burst.
		if(!enemyLavaBall.IsDead && enemyLavaBall.fragmentsBouncer) {
			enemyLavaBall.fragmentsBouncer.transform.position = enemyLavaBall.XForm.position;
			enemyLavaBall.fragmentsBouncer.transform.rotation = enemyLavaBall.XForm.rotation;
			enemyLavaBall.fragmentsBouncer.gameObject.SetActive(true);
			enemyLavaBall.fragmentsBouncer.ExplodeFragments(enemyLavaBall.CharacterController.velocity);
		}
	}
	
	public override void OnFreezeEnemy(EnemyModel enemy, float frostLength, PlayerController owner) {
		// The freezing player's side freezes the enemy and tells the other side to do the same.
		if(owner == Local) {
			Freeze(enemy, owner);
			Send("FreezeEnemyGC", Pack(enemy.EnemyType(), enemy.PoolIndex, localID));
		}
	}
	
	void Freeze(EnemyModel enemy, PlayerController owner) {
		SnowMan snowMan = (SnowMan)owner.characters[(int)PlayerType.CharacterType.SnowMan];
		// The frost time comes from the owner's SnowMan level. Large enemies get the large cube,
		// small and flying ones the small cube, and any other kind none.
		float frost = WeaponTable.FROST_LENGTH_YETI[snowMan.CharacterLevel];
		if(enemy is EnemyLarge) {
			snowMan.SpawnLargeIceCube(enemy, frost, owner);
		} else if(enemy is EnemySmall || enemy is EnemyFlying) {
			snowMan.SpawnSmallIceCube(enemy, frost, owner);
		}
	}
	
	public override void OnSpawnIceWall(Vector3 position, int characterLvl, PlayerController owner) {
		((SnowMan)owner.characters[(int)PlayerType.CharacterType.SnowMan]).SpawnIceWall(position, characterLvl);
		// Only the owner's side sends; its receiver builds the wall without sending again.
		if(owner == Local) {
			Send("SpawnIceWallGC", Pack(position.x, position.y, position.z, characterLvl, localID));
		}
	}
	
	public override void OnNetworkSyncScriptAwake(MonoBehaviour networkSync) {
		// Positions are kept in step by the GC scripts only in the online modes, where the enemy
		// GC script sends only on the host. In the RPC mode the GC scripts go and the
		// NetworkView-based ones stay, with NetworkEnemySync enabled only on the client; the
		// online modes remove those and their NetworkViews.
		if(networkSync is NetworkPlayerSyncGC || networkSync is NetworkEnemySyncGC) {
			if(!MessageSync) {
				Destroy(networkSync);
			} else if(networkSync is NetworkEnemySyncGC) {
				((NetworkEnemySyncGC)networkSync).SendUpdates = IsHost;
			}
		} else if(MessageSync) {
			Destroy(networkSync);
			Destroy(networkSync.networkView);
		} else if(networkSync is NetworkEnemySync) {
			networkSync.enabled = !IsHost;
		}
	}
	#endregion
	
	#region players
	public override void OnPlayerHasAwaken(PlayerController playerController) {
		// Both copies register, so enemyTargets ends with both players.
		enemyTargets.Add(playerController);
	}
	
	public override void OnPlayerChangeWeapon(int newCharacterType, int playerID) {
		players[playerID].ChangeWeaponLocal((PlayerType.CharacterType)newCharacterType);
		// Both sides change the copy; only the owner sends, and the receiver uses
		// ChangeWeaponLocal, so the change is not sent back.
		if(playerID == localID) {
			Send("PlayerChangeWeaponGC", Pack(localID, newCharacterType));
		}
	}
	
	public override void OnGodModeTimer(PlayerController player) {
		// Stopping first restarts the one-second god mode rather than running two timers.
		player.StopCoroutine("GodModeTimer");
		player.StartCoroutine("GodModeTimer", 1f);
		if(player == Local) {
			Send("GodModeTimerGC", Pack(localID));
		}
	}
	
	public override void OnPlayerHitByEnemy(EnemyModel aEnemy, PlayerController aPC) {
		if(aEnemy.Anim != null) {
			aEnemy.Anim["HitPlayer"].time = 0f;
			aEnemy.Anim.Play("HitPlayer");
		}
		// The enemy's hit animation plays on both sides, but damage is taken only on the side that
		// owns the player.
		if(aPC != Local) {
			return;
		}
		if(gc.Diablo) {
			gc.Diablo.StartLaughing();
			Send("DiabloStartLaughingGC", Pack(localID));
		}
		aPC.TouchedByEnemy(aEnemy);
		CheckLocalKilled();
	}
	
	void CheckLocalKilled() {
		// A hit or fall that took the last life makes the other side play the death on its copy.
		if(!Local.Alive) {
			Send("StartKillPlayerGC", Pack(localID));
		}
	}
	
	public override void OnPlayerTurnEdgesRedForImmunity(float injuryImmunityTime, int playerId) {
		players[playerId].TurnEdgesRedForImmunity(injuryImmunityTime);
		if(playerId == localID) {
			Send("PlayerTurnEdgesRedForImmunityGC", Pack(localID, injuryImmunityTime));
		}
	}
	
	public override void OnPlayerFallThroughHole(PlayerController aPlayerController, Vector3 respawnPosition) {
		// Only the owning side burns its player; the other side gets the pit flames through
		// DeadFallGC.
		if(aPlayerController == Local) {
			Send("DeadFallGC", Pack(localID));
			aPlayerController.FallInFire(respawnPosition);
			CheckLocalKilled();
		}
	}
	
	public override void OnPlayerControllerSurvivedFire(PlayerController aPlayerController, Vector3 respawnPosition) {
		aPlayerController.XForm.position = respawnPosition;
		aPlayerController.StartCoroutine("GodModeTimer", 1f);
		Send("RespawnAtPositionGC", Pack(localID, respawnPosition.x, respawnPosition.y, respawnPosition.z));
	}
	
	void PlaceRemote(PlayerController pc, Vector3 position) {
		pc.XForm.position = position;
		// The synced copy restarts from the new spot rather than moving from its last position.
		NetworkPlayerSyncGC sync = pc.GetComponent<NetworkPlayerSyncGC>();
		if(sync) {
			sync.ResetPosition(new Vector2(position.x, position.y));
		}
	}
	
	public override void OnPlayerShootHeavyWeapon(PlayerController aPlayer, Vector2 shakeData) {
		// Only the shooter's own screen shakes.
		if(aPlayer == Local) {
			gc.currCamera.StartShaker(shakeData);
		}
	}
	
	public override void OnShakeCameraVertical(PlayerController aPlayer, Vector2 shakeData) {
		if(aPlayer == Local) {
			gc.currCamera.StartVerticalShaker(shakeData);
		}
	}
	
	public override void OnPumpkinHitCollider(Pumpkin pumpkin, float p) {
		pumpkin.ChangeDirectionLocal(p);
	}
	
	public override void OnBananaHitPlayer(PlayerController playerController, BoomerangScript boomerangScript) {
		AudioUtils.StopLoopingSound(boomerangScript.audio, boomerangScript.spinSound);
		if(playerController == Local) {
			HitWithStars(playerController, boomerangScript.transform.position.x);
			Send("OnBananaHitPlayerGC", Pack(localID, boomerangScript.transform.position.x));
		}
	}
	
	public override void OnPumkinHitPlayer(PlayerController playerController, Pumpkin pumpkinScript) {
		if(playerController == Local) {
			HitWithStars(playerController, pumpkinScript.transform.position.x);
			Send("OnPumpkinHitPlayerGC", Pack(localID, pumpkinScript.transform.position.x));
		}
	}
	
	void HitWithStars(PlayerController pc, float fromX) {
		// The stars appear one unit above the player; the flag tells whether the hit came from its
		// left, that is from a smaller x.
		inst.SpawnStarsHitEffect(pc.XForm.position + Vector3.up, fromX - pc.XForm.position.x < 0f);
		pc.Stun();
	}
	
	public override void OnPlayerEnterPortal(PlayerController pc, Portal portal) {
		portal.StartDeactivationTimer();
		// All portals start their deactivation timers together.
		foreach(Portal p in gc.Portals) {
			p.StartDeactivationTimer();
		}
		pc.transform.position = portal.destinationPortal.transform.position;
		pc.StopCoroutine("GodModeTimer");
		pc.StartCoroutine("GodModeTimer", 1f);
		// The other side's copy of this player arrives by position sync; the message only restarts
		// the other side's portal timers.
		if(pc == Local) {
			Send("DeactivatePortalsGC", Pack(localID));
		}
	}
	
	public override void OnPlayerEnterChimney(PlayerController pc) {
		if(gc.PlayerTeleportPoint) {
			pc.transform.position = new Vector3(gc.PlayerTeleportPoint.position.x, gc.PlayerTeleportPoint.position.y, pc.transform.position.z);
			pc.StopCoroutine("GodModeTimer");
			pc.StartCoroutine("GodModeTimer", 1f);
		}
		if(gc.DoorAnimation) {
			gc.DoorAnimation["Take 001"].time = 0f;
			gc.DoorAnimation.Play();
			if(gc.SoundDoorSlam) {
				StartCoroutine(PlaySoundDelayed(1f, gc.SoundDoorSlam, gc.DoorAnimation.transform.position));
			}
		}
	}
	
	public override void OnPlayerTouchedGift(PlayerController aPc, SantaGiftScript gift) {
		if(aPc == Local) {
			CarryGift(aPc, gift);
			// Coop and versus use differently named messages with the same effect:
			// PlayerTouchedGiftGCCOOP forwards to PlayerTouchedGiftGC.
			Send(Coop ? "PlayerTouchedGiftGCCOOP" : "PlayerTouchedGiftGC", Pack(localID));
		}
	}
	
	void CarryGift(PlayerController aPc, SantaGiftScript gift) {
		gift.SetCarrier(aPc);
		StopCoroutine("BlinkLights");
		StartCoroutine("BlinkLights");
		gift.MakeInvisible(true);
		// The gift becomes a child of the carrier at its origin, so it moves with that player.
		gift.transform.parent = aPc.transform;
		gift.transform.localPosition = Vector3.zero;
		aPc.ShowSantaSack(true);
	}
	
	public override void UpdateCharacterLevels(PlayerController playerController) {
		if(playerController == Local) {
			playerController.UpdateCharacterLevelsLocal();
		}
	}
	
	public override void OnCharacterLevelUpdate(int characterType, int level) {
		base.OnCharacterLevelUpdate(characterType, level);
		Send("CharacterLevelUpdateGC", Pack(localID, characterType, level));
	}
	
	public override void OnWritePerksToPrefs(string perkKey, int value) {
		base.OnWritePerksToPrefs(perkKey, value);
		// The perk index follows the "PERK_" prefix: "PERK_3" sends 3.
		Send("PerkUpdateGC", Pack(localID, int.Parse(perkKey.Substring("PERK_".Length)), value));
	}
	
	public override void OnUpdateRemoteLevelStatus(string levelKey, int value) {
		// Sends the number of the level whose unlock key matches; a key matching no level sends
		// nothing.
		foreach(KeyValuePair<GConst.Level, GConst.LevelInfo> level in GConst.levelInfo) {
			if(levelKey == "LevelUnlocked" + level.Value.sceneName) {
				Send("UpdateRemoteLevelStatusGC", Pack((int)level.Key, value));
			}
		}
	}
	
	public override void OnUpdateRageProgressBar(float value, Bull aBull) {
		// Only a Bull of this side's player updates the rage bar.
		if(Array.IndexOf(Local.characters, aBull) >= 0) {
			gc.RageProgressBar.UpdateProgressBar(value);
		}
	}
	
	public override IEnumerator OnBlinkOneRound(Bull bull, float blinkLength) {
		yield return bull.StartCoroutine(bull.BlinkOneRoundSimple(blinkLength));
	}
	
	public override void ChangeGameSpeed(float slowdownTime, float enemySlowSpeed, bool slowedDownByPerk, int playerID = 0) {
		speedPlayerID = playerID;
		// StartCoroutine runs the body up to its first yield at once, so ChangeGameSpeedCR reads
		// speedPlayerID before a later call can change it.
		StartCoroutine(ChangeGameSpeedCR(slowdownTime, enemySlowSpeed, slowedDownByPerk));
		if(slowedDownByPerk && playerID == localID) {
			Send("ChangeGameSpeedGC", Pack(localID, slowdownTime, enemySlowSpeed));
		}
	}
	
	protected override IEnumerator ChangeGameSpeedCR(float slowdownTime, float enemySlowSpeed, bool slowedDownByPerk) {
		PlayerController pc = players[speedPlayerID];
		inSlowDownByPerk = slowedDownByPerk;
		gc.SetGlobalEnemyAnimationSpeed(enemySlowSpeed, slowedDownByPerk);
		if(slowedDownByPerk) {
			gc.musicManager.FadePitch(0.5f, 0.5f);
			if(pc == Local) {
				gc.inputController.SetPerkButtonActive(false);
			}
			pc.SetPlayerSpeedTrailEnabled(true);
		}
		foreach(EnemyModel enemy in inst.activeEnemies) {
			enemy.RefreshEnemyAnimationSpeed();
		}
		// Scaled time, so a pause lengthens the slowdown by the time spent paused.
		yield return new WaitForSeconds(slowdownTime);
		gc.SetGlobalEnemyAnimationSpeed(1f, slowedDownByPerk);
		if(slowedDownByPerk) {
			gc.musicManager.FadePitch(1f, 0.5f);
			pc.SetPlayerSpeedTrailEnabled(false);
		}
		foreach(EnemyModel enemy in inst.activeEnemies) {
			enemy.RefreshEnemyAnimationSpeed();
		}
		inSlowDownByPerk = false;
	}
	#endregion
	
	#region death and the end of a run
	public override void OnPlayerDied(PlayerController aPC) {
		// A player of the other side, or a second death in the same run, is ignored.
		if(aPC != Local || localDead) {
			return;
		}
		localDead = true;
		gc.StopCoroutine("DisplayPerkButtonWhenSlowdownIsAvailableAgain");
		if(inSlowDownByPerk) {
			gc.SetGlobalEnemyAnimationSpeed(1f, true);
			gc.musicManager.FadePitch(1f, 0.1f);
			inSlowDownByPerk = false;
		}
		if(gc.ChristmasLevelLoaded) {
			aPC.ShowSantaSack(false);
			ChangeChimneyState(false);
		}
		MuffinsGatheredWithoutEnemyKill = 0;
		AchievementManager.EnemyLoadingTipsUpdate();
		AchievementManager.PlayerDeadLoadingTipsUpdate(aPC.CurrentPlayerType);
		AchievementManager.PlayerKillLoadingTipsUpdate(aPC.CurrentPlayerType);
		AchievementsCheck();
		
		Send("PlayerDiedGC", Pack(localID, muffins[localID]));
		// A fall ends a versus climb for both: the other side is forced down, and this side counts
		// it as down at once.
		if(Beanstalk) {
			Send("PlayerDiedBSGC", Pack(localID, heights[localID]));
			if(!Coop) {
				Send("ForceEnterDeathScreenGC", Pack(localID));
				otherDead = true;
			}
		}
		CheckRunOver();
	}
	
	// the run ends for both when both players are dead
	void CheckRunOver() {
		// While the partner still plays, this side waits and shows a notice.
		if(localDead && otherDead) {
			EnterDeathScreen();
		} else if(localDead) {
			TextMeshExtensions.DisplayTextMessage(gc.textMultiplayerNotifications, this, 3f, Language.Instance.GetText("WAITING_FOR_PLAYERS"));
		}
	}
	
	void EnterDeathScreen() {
		// Both the death of the second player and the boss's death lead here.
		if(inDeathScreen) {
			return;
		}
		inDeathScreen = true;
		DifficultyManager.LastRunMuffinsCollected = muffins[localID];
		bool newHighScore = gc.pauseMenuController.MuffinCountSet(muffins[localID]);
		StartCoroutine(SendAchievements());
		ShowPerkSelectionMenu();
		if(newHighScore) {
			int level = gc.LEVEL_ACTUALLY_LOADED;
			gc.popUpSystem.AddHighScoreMessage(DifficultyManager.StarsToShowBasedOnLevelHighscore(level, prefsKeeper.LevelHighScore),
				prefsKeeper.LevelHighScore,
				Language.LevelNumberLanguageOrder(Language.Instance.GetText(GConst.levelInfo[(GConst.Level)level].levelNameKey), " ", Language.Instance.GetText("SCENE")) + ":",
				prefsKeeper.LevelHighScore.ToString(), OnPopUpHideOnClickClicked, gc.popUpSystem.popupHighScore, gc.popUpSystem.soundAchivement);
			gc.popUpSystem.ShowAllMessages();
		}
	}
	
	IEnumerator SendAchievements() {
		yield return null;
		AchievementManager.SendCachedAchivements();
	}
	
	public override void ShowPerkSelectionMenu() {
		// Outside the pause menu the run is torn down: camera, XP booking, HUD, this player and
		// the enemies.
		if(!gc.InPauseMenu) {
			Local.ForceExitJapaneseEffect(false);
			inst.ResetEnemySpawner = true;
			gc.currCamera.EnterPauseMenu(true);
			gc.pauseMenuController.pauseCamera.enabled = true;
			gc.pauseMenuController.XpSet(xpGathered);
			gc.ShowGamePlayGUI(false);
			InitializeMusicManager();
			Local.Deactivate();
			Send("DeactivatePlayerGC", Pack(localID));
			DeactivateEnemies();
		}
		PauseMenuController pmc = gc.pauseMenuController;
		pmc.ShowPerkSelectionMenu();
		pmc.currentScore.transform.parent.gameObject.SetActive(false);
		pmc.scorePlayerRed.transform.parent.gameObject.SetActive(true);
		// Coop shows the joint total in the red field and hides the blue one.
		pmc.scorePlayerRed.SetText(Coop ? (muffins[0] + muffins[1]).ToString() : muffins[0].ToString(), true);
		pmc.scorePlayerBlue.gameObject.SetActive(!Coop);
		pmc.scorePlayerBlue.SetText(muffins[1].ToString(), true);
		if(pmc.playerLevelTextPositionInMultiplayer) {
			pmc.playerLevelText.transform.localPosition = pmc.playerLevelTextPositionInMultiplayer.localPosition;
		}
		if(pmc.buttonBackToMainMenuFromMultiplayerGC) {
			// The back-to-menu button shows only in the online modes.
			pmc.buttonBackToMainMenuFromMultiplayerGC.gameObject.SetActive(MessageSync);
		}
	}
	
	public override void OnFinishedUpdatingXPBar(PauseMenuController pauseMenuController, int displayPlayerLevel) {
	}
	
	public override void OnLavaBossKilled() {
		// Example: the host's boss dies, so the host sets bossDead and sends DiabloHasDiedGC; the
		// client calls this method, sets its own flag and sends back, and the host stops here,
		// ending the echo.
		if(bossDead) {
			return;
		}
		bossDead = true;
		Send("DiabloHasDiedGC", Pack(localID));
		localDead = otherDead = true;
		EnterDeathScreen();
	}
	
	public override void OnButtonRestartPressed() {
		// While a popup shows, each of these buttons only closes it.
		if(gc.popUpSystem.IsShowingMessage) {
			gc.popUpSystem.HidePopUpMessage();
		} else {
			RestartLevel();
		}
	}
	
	public override void OnCharacterUpgradeMenuPressed(PauseMenuController pauseMenuController) {
		if(gc.popUpSystem.IsShowingMessage) {
			gc.popUpSystem.HidePopUpMessage();
		} else {
			pauseMenuController.ShowCharacterUpgradeMenu(true);
			pauseMenuController.HidePerkSelectionMenu();
			pauseMenuController.ShowPauseMenu(false);
			pauseMenuController.scrollListCamera.gameObject.SetActive(true);
		}
	}
	#endregion
	
	#region pause, popups, leaving
	public override void OnButtonPausePressed(System.Object sender, EventArgs ea) {
		if(gc.popUpSystem.IsShowingMessage) {
			gc.popUpSystem.HidePopUpMessage();
		} else if(!gc.InPauseMenu) {
			gc.musicManager.StopCoroutine("FadeGameplayMusic");
			gc.musicManager.StopMusic();
			gc.pauseMenuController.pauseCamera.enabled = true;
			gc.pauseMenuController.mainCameraGrayscaleEffect.enabled = true;
			gc.pauseMenuController.ShowPauseMenu(true);
			gc.popUpSystem.HidePopUpMessage();
			gc.StopCoroutine("RealTimePause");
			gc.ShowGamePlayGUI(false);
			// Pausing freezes both games; the other side shows its waiting message.
			Time.timeScale = 0f;
			Send("PausePressedGC", Pack(localID));
		}
	}
	
	public override void OnResumeGamePrepare() {
		base.OnResumeGamePrepare();
		Send("OtherPlayerResumedGameGC", Pack(localID));
	}
	
	public override void OnHidePopUpMessage(PopUpSystem popUpSystem) {
		if(popUpSystem.ShowingMessage) {
			popUpSystem.WindowCurrentlyShowing.ClearAllEvents();
			iTween.ScaleTo(popUpSystem.WindowCurrentlyShowing.gameObject, Vector3.zero,
				popUpSystem.fadeTime, true, popUpSystem.gameObject, "OnCompleteFadeOut");
		}
		Send("HidePopUpGC", Pack(localID));
		// Dismissing an unlock popup resumes both games through a countdown.
		if(pausedForUnlock) {
			pausedForUnlock = false;
			Send("ResumeRemoteGameBecauseLocalPlayerDismissedHisNewUnlockPopUpGC", Pack(localID));
			gc.StartCoroutine(gc.CountDownAndStartGame());
		}
	}
	
	void OnApplicationPause(bool paused) {
		if(Local) {
			Send("ApplicationPauseOrFocusGC", Pack(localID, paused ? 1 : 0));
		}
	}
	
	void SaveZoomAndPerks() {
		// The time scale goes back to 1 before the perks and the camera zoom are saved and the
		// scene changes.
		Time.timeScale = 1f;
		gc.pauseMenuController.WritePerksToPrefs();
		if(gc.currCamera) {
			prefsKeeper.SetValueCSPM("ZoomValue_" + gc.LEVEL_ACTUALLY_LOADED, gc.currCamera.ZoomInPercent);
		}
	}
	
	// back to the level select, together: the host decides
	public override void OnButtonBackToMenuPressed() {
		if(gc.popUpSystem.IsShowingMessage) {
			gc.popUpSystem.HidePopUpMessage();
		} else if(IsHost) {
			Send("LoadLevelMainMenuGC", Pack(localID));
			GoToLevelSelect();
		} else {
			Send("RequestApprovalForChangingLevelGC", Pack(localID));
		}
	}
	
	void GoToLevelSelect() {
		leaving = true;
		SaveZoomAndPerks();
		ApplicationTools.LoadLevelMainMenu(true);
	}
	
	public override void OnButtonBackToMenuFromGCPressed() {
		gc.pauseMenuController.SaveGameProgress();
		Send("BackToMenuGC", Pack(localID));
		StartCoroutine(LeaveCR(0.3f));
	}
	
	public override void OnbuttonQuitYesPressed(object sender, EventArgs ea) {
		SendString("DisconnectFromGameGC", localID.ToString());
		StartCoroutine(LeaveCR(0.3f));
	}
	
	public override void OnButtonForceDisconnectPressed(object sender, EventArgs ea) {
		gc.popUpSystem.HideStatusMessage(true);
		OnbuttonQuitYesPressed(sender, ea);
	}
	
	// lets the last message go out (or the player read why), then leaves the session for the menu
	IEnumerator LeaveCR(float delay) {
		leaving = true;
		SaveZoomAndPerks();
		// Real time lets the wait run while the game is frozen.
		float until = Time.realtimeSinceStartup + delay;
		while(Time.realtimeSinceStartup < until) {
			yield return null;
		}
		CloseConnection();
		ApplicationTools.LoadLevelMainMenu(false);
	}
	
	protected void OtherPlayerLeft() {
		// This side's own exit also ends the connection; the flag keeps that from showing the
		// disconnect message.
		if(leaving) {
			return;
		}
		gc.popUpSystem.HideStatusMessage(false);
		// Every popup still showing is faded out before the disconnect message is shown.
		while(gc.popUpSystem.ShowingMessage) {
			gc.popUpSystem.OnCompleteFadeOut();
		}
		gc.popUpSystem.AddSimpleMessage(Language.Instance.GetText("OTHER_PLAYER_HAS_DISCONNECTED"),
			OnPopUpHideOnClickClicked, gc.popUpSystem.popupSimple, false);
		gc.popUpSystem.ShowAllMessages();
		gc.pauseMenuController.SaveGameProgress();
		StartCoroutine(LeaveCR(3f));
	}
	
	void OnPlayerDisconnected(NetworkPlayer player) {
		OtherPlayerLeft();
	}
	
	void OnDisconnectedFromServer(NetworkDisconnection info) {
		OtherPlayerLeft();
	}
	#endregion
	
	#region beanstalk
	public override void SpawnLevelModule() {
		gc.LevelModuleController.SpawnNextModule();
		modulesSpawned++;
		// Sends the new total rather than one step, so the receiver knows how many it is behind.
		Send("SpawnPlatformGC", Pack(modulesSpawned));
	}
	#endregion
	
	#region messages: players
	[RPC]
	public void PlayerChangeWeaponGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			players[(int)v[0]].ChangeWeaponLocal((PlayerType.CharacterType)(int)v[1]);
		}
	}
	
	[RPC]
	public void StunGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			players[(int)v[0]].Stun();
		}
	}
	
	[RPC]
	public void PerkUpdateGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			players[(int)v[0]].SetPerkActive((int)v[1], v[2] == 1f);
		}
	}
	
	[RPC]
	public void InitializePerksGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			for(int i = 0; i < 6; i++) {
				players[(int)v[0]].SetPerkActive(i, v[i + 1] == 1f);
			}
		}
	}
	
	[RPC]
	public void GodModeTimerGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			players[(int)v[0]].StopCoroutine("GodModeTimer");
			players[(int)v[0]].StartCoroutine("GodModeTimer", 1f);
		}
	}
	
	// [id]: the remote Unicorn lays one mine
	[RPC]
	public void UnicornShootAmmoGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			players[(int)v[0]].characters[(int)PlayerType.CharacterType.Unicorn].SendMessage("Shoot");
		}
	}
	
	[RPC]
	public void CharacterLevelUpdateGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			players[(int)v[0]].characters[(int)v[1]].CharacterLevel = (int)v[2];
		}
	}
	
	[RPC]
	public void SetCharacterLevelGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			PlayerController pc = players[(int)v[0]];
			// Stops at whichever is shorter, the payload or this copy's characters, so a mismatch
			// in character count cannot index past either.
			for(int i = 1; i < v.Length && i <= pc.characters.Length; i++) {
				pc.characters[i - 1].CharacterLevel = (int)v[i];
			}
		}
	}
	
	[RPC]
	public void SetRemotePrestigeModeGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			players[(int)v[0]].PrestigeModeLevel = (int)v[1];
		}
	}
	
	[RPC]
	public void InstantiatePlayerControllerGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			players[(int)v[0]].ChangeWeaponLocal((PlayerType.CharacterType)(int)v[1]);
		}
	}
	
	[RPC]
	public void LocalPlayerWithIDUnlockedNewCharGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			players[(int)v[0]].unlockedCharacters.Add((PlayerType.CharacterType)(int)v[1]);
			TextMeshExtensions.DisplayTextMessage(gc.textMultiplayerNotifications, this, 3f,
				Language.Instance.GetText("CHARACTER_NAME_" + (int)v[1]) + " " + Language.Instance.GetText("UNLOCKED"));
		}
	}
	
	[RPC]
	public void ClearParticlesAndShowGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			players[(int)v[0]].ClearParticles();
		}
	}
	
	[RPC]
	public void ActivatePlayerGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			PlayerController pc = players[(int)v[0]];
			pc.CurrentPlayerType.StopAnimDie();
			PlaceRemote(pc, new Vector3(v[1], v[2], v[3]));
			pc.ShowAndSpawn();
			pc.ChangeWeaponLocal((PlayerType.CharacterType)(int)v[4]);
		}
	}
	
	[RPC]
	public void InitPlayerGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			players[(int)v[0]].ExtraLifesAvailable = (int)v[1];
		}
	}
	
	[RPC]
	public void DeactivatePlayerGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			players[(int)v[0]].Deactivate();
		}
	}
	
	[RPC]
	public void StartKillPlayerGC(byte[] bytes) {
		float[] v = Read(bytes);
		// A copy already dead does not die again.
		if(v != null && players[(int)v[0]].Alive) {
			players[(int)v[0]].SendMessage("Die");
		}
	}
	
	[RPC]
	public void PlayerDiedGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			// The sender is taken to be the other player, so otherDead is set whatever the id.
			muffins[(int)v[0]] = (int)v[1];
			otherDead = true;
			UpdateInGameMuffinCount();
			CheckRunOver();
		}
	}
	
	[RPC]
	public void RespawnAtPositionGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			PlaceRemote(players[(int)v[0]], new Vector3(v[1], v[2], v[3]));
			players[(int)v[0]].StartCoroutine("GodModeTimer", 1f);
		}
	}
	
	// [id]: the pit flames nearest that player burst
	[RPC]
	public void DeadFallGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v == null || !gc.FlamesPitOneShotLeft) {
			return;
		}
		float x = players[(int)v[0]].XForm.position.x;
		ParticleEmitter flames = gc.FlamesPitOneShotLeft;
		if(gc.FlamesPitOneShotRight && Mathf.Abs(gc.FlamesPitOneShotRight.transform.position.x - x) < Mathf.Abs(flames.transform.position.x - x)) {
			flames = gc.FlamesPitOneShotRight;
		}
		flames.Emit();
	}
	
	[RPC]
	public void PlayerTurnEdgesRedForImmunityGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			players[(int)v[0]].TurnEdgesRedForImmunity(v[1]);
		}
	}
	
	[RPC]
	public void MineExplodedGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			players[(int)v[0]].DetonateMine((int)v[1]);
		}
	}
	
	[RPC]
	public void OnBananaHitPlayerGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			HitWithStars(players[(int)v[0]], v[1]);
		}
	}
	
	[RPC]
	public void OnPumpkinHitPlayerGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			HitWithStars(players[(int)v[0]], v[1]);
		}
	}
	
	[RPC]
	public void SetScoreGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			muffins[(int)v[0]] = (int)v[1];
			UpdateInGameMuffinCount();
		}
	}
	
	[RPC]
	public void ChangeGameSpeedGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			speedPlayerID = (int)v[0];
			StartCoroutine(ChangeGameSpeedCR(v[1], v[2], true));
		}
	}
	
	[RPC]
	public void UpdateRemoteLevelStatusGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			RemotePrefs.UpdateLevelStatus("LevelUnlocked" + GConst.levelInfo[(GConst.Level)(int)v[0]].sceneName, (int)v[1]);
		}
	}
	
	// [playerID, x, y, z]: COOP, the partner revives that (dead) player
	[RPC]
	public void ReviveDeadPlayerGC(byte[] bytes) {
		float[] v = Read(bytes);
		// Only the downed player named in the payload is revived, and not once the run has ended.
		if(v == null || (int)v[0] != localID || !localDead || inDeathScreen) {
			return;
		}
		localDead = false;
		Local.CurrentPlayerType.StopAnimDie();
		Local.XForm.position = new Vector3(v[1], v[2], v[3]);
		Local.ShowAndSpawn();
		Send("ActivatePlayerGC", Pack(localID, v[1], v[2], v[3], (int)Local.CurrentPlayerCharacterType));
		Send("InitPlayerGC", Pack(localID, Local.ExtraLifesAvailable));
		gc.UpdateExtraLivesUI(Local.ExtraLifesAvailable);
	}
	
	[RPC]
	public void UpdatePlayerVariables(byte[] bytes) {
		// The raw UTF-8 JSON goes to the other player's sync script without Read.
		NetworkPlayerSyncGC sync = Remote ? Remote.GetComponent<NetworkPlayerSyncGC>() : null;
		if(sync) {
			sync.UpdatePlayerVariables(bytes);
		}
	}
	#endregion
	
	#region messages: enemies and bosses
	[RPC]
	public void SpawnEnemyRemoteGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			inst.SpawnEnemySimple((int)v[0], (int)v[1], (int)v[2], (int)v[3], v[4] == 1f);
		}
	}
	
	[RPC]
	public void DeactivateEnemyGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			EnemyModel em = inst.enemyPools[(int)v[0]][(int)v[1]];
			em.SimpleDeactivate();
			inst.activeEnemies.Remove(em);
		}
	}
	
	[RPC]
	public void DeactivateEnemiesGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			for(int i = inst.activeEnemies.Count - 1; i >= 0; i--) {
				inst.activeEnemies[i].SimpleDeactivate();
			}
			inst.activeEnemies.Clear();
		}
	}
	
	[RPC]
	public void KillFallEnemyGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			// Killer -1 means no owner; the damage is 0 because the kill was decided on the
			// sending side.
			PlayerController killer = v[2] >= 0f ? players[(int)v[2]] : null;
			inst.enemyPools[(int)v[0]][(int)v[1]].Die(new WeaponTable.AttackInfo(0f, killer, v[3], (PlayerType.CharacterType)(int)v[4]));
		}
	}
	
	[RPC]
	public void EnemyInRageModeGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			inst.enemyPools[(int)v[0]][(int)v[1]].IsInRageMode = true;
		}
	}
	
	[RPC]
	public void ExplodeLavaBallGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			ExplodeLavaBall((EnemyLavaBall)inst.enemyPools[(int)v[0]][(int)v[1]]);
		}
	}
	
	[RPC]
	public void FreezeEnemyGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			Freeze(inst.enemyPools[(int)v[0]][(int)v[1]], players[(int)v[2]]);
		}
	}
	
	[RPC]
	public void SpawnIceWallGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			((SnowMan)players[(int)v[4]].characters[(int)PlayerType.CharacterType.SnowMan]).SpawnIceWall(new Vector3(v[0], v[1], v[2]), (int)v[3]);
		}
	}
	
	[RPC]
	public void DiabloStartLaughingGC(byte[] bytes) {
		if(Read(bytes) != null && gc.Diablo) {
			gc.Diablo.StartLaughing();
		}
	}
	
	[RPC]
	public void ThrowABallOnBossHeadGC(byte[] bytes) {
		if(Read(bytes) != null && gc.Diablo) {
			gc.Diablo.ThrowABallOnBossHead();
		}
	}
	
	[RPC]
	public void DiabloHasDiedGC(byte[] bytes) {
		if(Read(bytes) != null) {
			OnLavaBossKilled();
		}
	}
	
	// [type, poolIndex, x, y, direction] for each active enemy (online modes, from the host)
	[RPC]
	public void UpdateEnemyVariables(byte[] bytes) {
		float[] v = Read(bytes);
		if(v == null || IsHost) {
			return;
		}
		// Reads whole groups of five only: 12 floats give the groups at 0 and 5, and the two extra
		// floats are ignored.
		for(int i = 0; i + 4 < v.Length; i += 5) {
			EnemyModel em = inst.enemyPools[(int)v[i]][(int)v[i + 1]];
			if(!em.gameObject.activeInHierarchy || em.IsDead) {
				continue;
			}
			em.Position = new Vector2(v[i + 2], v[i + 3]);
			int dir = (int)v[i + 4];
			if(dir != em.MovementDirectionSign) {
				em.ChangeDirectionLocal(dir);
				em.MovementDirectionSign = dir;
				em.UpdateLocalScale();
			}
		}
	}
	#endregion
	
	#region messages: muffins and the world
	[RPC]
	public void PlayerTouchedMuffinGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v == null) {
			return;
		}
		MuffinScript muffin = inst.muffinPools[(int)v[1]][(int)v[2]];
		if(gc.Diablo) {
			gc.Diablo.OneMuffinWasPicked();
		}
		inst.SpawnScoreText(muffin.transform.position, 30);
		muffin.gameObject.SetActive(false);
		// The count is set as sent, so a repeated message cannot count the muffin twice.
		muffins[(int)v[0]] = (int)v[3];
		UpdateInGameMuffinCount();
	}
	
	[RPC]
	public void SpawnMuffinGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			inst.SpawnMuffin((int)v[0], (int)v[1], v[2], v[3], v[4]);
		}
	}
	
	[RPC]
	public void SpawnNextMuffinGC(byte[] bytes) {
		float[] v = Read(bytes);
		// Only the host places muffins.
		if(v != null && IsHost) {
			SpawnNextMuffin((int)v[0]);
		}
	}
	
	[RPC]
	public void PlayerTouchedGiftGC(byte[] bytes) {
		float[] v = Read(bytes);
		// The gift is looked up in the scene, and the message does nothing when there is none.
		SantaGiftScript gift = (SantaGiftScript)FindObjectOfType(typeof(SantaGiftScript));
		if(v != null && gift) {
			CarryGift(players[(int)v[0]], gift);
		}
	}
	
	[RPC]
	public void PlayerTouchedGiftGCCOOP(byte[] bytes) {
		PlayerTouchedGiftGC(bytes);
	}
	
	// [ownerOfPool0, ownerOfPool1], -1: a muffin both players may take
	[RPC]
	public void ConfigureMuffinsGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			ConfigureMuffins((int)v[0], (int)v[1]);
		}
	}
	
	[RPC]
	public void DeactivatePortalsGC(byte[] bytes) {
		if(Read(bytes) != null) {
			foreach(Portal p in gc.Portals) {
				p.StartDeactivationTimer();
			}
		}
	}
	#endregion
	
	#region messages: sequencing, pause, leaving
	[RPC]
	public void OtherPlayerFinishedLoadingGC(byte[] bytes) {
		HandshakeReceived("OtherPlayerFinishedLoadingGC", bytes, "OtherPlayerFinishedLoadingAckGC");
	}
	
	[RPC]
	public void OtherPlayerFinishedLoadingAckGC(byte[] bytes) {
		AckReceived("OtherPlayerFinishedLoadingGC", bytes);
	}
	
	[RPC]
	public void OtherLevelSetupReadyGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			// Set straight to 1, which is the only round this handshake uses.
			otherRound["OtherLevelSetupReadyGC"] = 1;
			SendSignal("OtherLevelSetupReadyAckGC");
		}
	}
	
	[RPC]
	public void OtherLevelSetupReadyAckGC() {
		// The ack carries no round.
		ackRound["OtherLevelSetupReadyGC"] = 1;
	}
	
	[RPC]
	public void OtherPlayerFinishedActivatingGC(byte[] bytes) {
		HandshakeReceived("OtherPlayerFinishedActivatingGC", bytes, "OtherPlayerFinishedActivatingAckGC");
	}
	
	[RPC]
	public void OtherPlayerFinishedActivatingAckGC(byte[] bytes) {
		AckReceived("OtherPlayerFinishedActivatingGC", bytes);
	}
	
	[RPC]
	public void RemotePlayerIsReadyToRestartGC(byte[] bytes) {
		HandshakeReceived("RemotePlayerIsReadyToRestartGC", bytes, "RemotePlayerIsReadyToRestartAckGC");
	}
	
	[RPC]
	public void RemotePlayerIsReadyToRestartAckGC(byte[] bytes) {
		AckReceived("RemotePlayerIsReadyToRestartGC", bytes);
	}
	
	[RPC]
	public void OtherPlayerReadyToSpawnEnemiesGC() {
		// The client's run has started; the host starts spawning if its own run has too.
		remoteReadyToSpawn = true;
		TryStartSpawning();
	}
	
	[RPC]
	public void CountDownAndStartGameGC(byte[] bytes) {
		if(Read(bytes) != null) {
			StartCoroutine(CountDownAfterSpawnCR());
		}
	}
	
	[RPC]
	public void RestoreTimeScaleGC(byte[] bytes) {
		// Skipped on a side that is in its pause menu or showing its own unlock popup, and when
		// the game is not frozen; base.OnRestoreTimeScale is used so the client does not mirror
		// back.
		if(Read(bytes) != null && Time.timeScale == 0f && !gc.InPauseMenu && !pausedForUnlock) {
			base.OnRestoreTimeScale();
		}
	}
	
	[RPC]
	public void PausePressedGC(byte[] bytes) {
		if(Read(bytes) != null) {
			Time.timeScale = 0f;
			gc.ShowWaitingMessage();
		}
	}
	
	[RPC]
	public void OtherPlayerResumedGameGC(byte[] bytes) {
		if(Read(bytes) != null && !gc.InPauseMenu) {
			gc.StartCoroutine(gc.CountDownAndStartGame());
		}
	}
	
	[RPC]
	public void HidePopUpGC(byte[] bytes) {
		if(Read(bytes) != null) {
			gc.popUpSystem.HideStatusMessage(false);
		}
	}
	
	[RPC]
	public void PauseRemoteGameBecauseLocalPlayerUnlockedSomethingGC(byte[] bytes) {
		PausePressedGC(bytes);
	}
	
	[RPC]
	public void ResumeRemoteGameBecauseLocalPlayerDismissedHisNewUnlockPopUpGC(byte[] bytes) {
		OtherPlayerResumedGameGC(bytes);
	}
	
	// [id, 1 paused / 0 back]
	[RPC]
	public void ApplicationPauseOrFocusGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v == null) {
			return;
		}
		// 1 freezes this side until the other comes back; on 0 the countdown resumes unless the
		// pause menu is open.
		if(v[1] == 1f) {
			Time.timeScale = 0f;
			gc.ShowWaitingMessage();
		} else if(!gc.InPauseMenu) {
			gc.StartCoroutine(gc.CountDownAndStartGame());
		}
	}
	
	[RPC]
	public void RequestApprovalForChangingLevelGC(byte[] bytes) {
		if(Read(bytes) == null) {
			return;
		}
		// The host refuses while its own player is alive and the run is on; otherwise both go.
		if(Local.Alive && !inDeathScreen) {
			Send("NotAllowLevelSelectGC", Pack(localID));
		} else {
			Send("LoadLevelMainMenuGC", Pack(localID));
			GoToLevelSelect();
		}
	}
	
	[RPC]
	public void NotAllowLevelSelectGC(byte[] bytes) {
		if(Read(bytes) != null) {
			TextMeshExtensions.DisplayTextMessage(gc.textMultiplayerNotifications, this, 3f, Language.Instance.GetText("ONLY_SERVER_CAN_START_GAME"));
		}
	}
	
	[RPC]
	public void LoadLevelMainMenuGC(byte[] bytes) {
		// A side already leaving ignores it.
		if(Read(bytes) != null && !leaving) {
			GoToLevelSelect();
		}
	}
	
	[RPC]
	public void BackToMenuGC(byte[] bytes) {
		if(Read(bytes) != null) {
			OtherPlayerLeft();
		}
	}
	
	[RPC]
	public void DisconnectFromGameGC(string s) {
		OtherPlayerLeft();
	}
	
	[RPC]
	public void PingReceived(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			Send("PingResponse", Pack(v[0]));
		}
	}
	
	[RPC]
	public void PingResponse(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			// v[0] is this side's own clock from the ping, so the difference is the round trip:
			// sent at 100.00 s and back at 100.08 s gives 80 ms.
			double lag = (Time.realtimeSinceStartup - v[0]) * 1000.0;
			// The first sample is taken as it is, later ones weigh 0.2: an average of 80 ms and a
			// new 130 ms give 90 ms.
			averageNetworkLag = averageNetworkLag == 0.0 ? lag : averageNetworkLag * 0.8 + lag * 0.2;
		}
	}
	#endregion
	
	#region messages: beanstalk
	[RPC]
	public void SetRemoteHeightGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			heights[(int)v[0]] = v[1];
			UpdateInGameMuffinCount();
		}
	}
	
	[RPC]
	public void PlayerDiedBSGC(byte[] bytes) {
		SetRemoteHeightGC(bytes);
	}
	
	// [id]: versus Beanstalk, the other player fell; the climb is over for both
	[RPC]
	public void ForceEnterDeathScreenGC(byte[] bytes) {
		if(Read(bytes) == null) {
			return;
		}
		otherDead = true;
		// A living local player dies as if killed; one already down goes straight to the check for
		// the end of the run.
		if(Local.Alive) {
			Local.SendMessage("Die");
		} else {
			CheckRunOver();
		}
	}
	
	// [modules]: the other side stacked that many modules; stack as many
	[RPC]
	public void SpawnPlatformGC(byte[] bytes) {
		float[] v = Read(bytes);
		// A count at or below modulesSpawned, such as a repeat, stacks nothing; a count of 3
		// against 1 stacks two modules.
		while(v != null && modulesSpawned < (int)v[0]) {
			gc.LevelModuleController.SpawnNextModule();
			modulesSpawned++;
		}
	}
	
	[RPC]
	public void ResetToInitialStateGC(byte[] bytes) {
		float[] v = Read(bytes);
		if(v != null) {
			// The client clears its stack and acks; the host then stacks the first module of the
			// run.
			gc.LevelModuleController.ResetToInitialState();
			modulesSpawned = 0;
			Send("ResetToInitialStateAckGC", Pack(localID));
		}
	}
	
	[RPC]
	public void ResetToInitialStateAckGC(byte[] bytes) {
		if(Read(bytes) != null) {
			// The host stacks one module and sends the new count.
			SpawnLevelModule();
		}
	}
	#endregion
}
