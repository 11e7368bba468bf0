/*
 * Sets up and runs one gameplay scene, acting as the hub other scripts reach through the static
 * Instance and Handler. Awake registers the component as the singleton and picks the level number
 * from a debug override or a stored preference. It then adds a game-mode component chosen by the
 * stored play mode and by whether the beanstalk level is loaded, and loads that level additively,
 * so Handler is only usable after Awake. Dozens of static methods forward raw byte payloads to
 * that handler when it is of the matching multiplayer type, and otherwise drop them. The rest
 * drives the HUD (extra-life icons, rage and boss bars, countdown), the slowdown perk, spawn
 * positions, and the Steam invite and lobby callbacks that save progress and switch to co-op mode
 * before reloading the main menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Start subscribes to two SteamController events and OnDestroy removes the same two handlers, so
/// every subscription made here is undone when the scene object goes away.
/// </summary>
public class GamePlayController : MonoBehaviour {
	#region variables
	/// <summary>
	/// Wired in the scene; its characterUpgradeMenus pool is indexed by the integer value of a
	/// character type throughout this class, so the pool must be stored in enum order.
	/// </summary>
	public PauseMenuController pauseMenuController = null;
	public InputController inputController = null;
	/// <summary>
	/// Debug overrides use -1 as "not set": Awake applies each one only when it is above zero, then
	/// overwrites all three with the values read back from storage.
	/// </summary>
	public int debugMuffinCount = -1;
	public int debugPoints = -1;
	public int debugPlayerLevel = -1;
	[HideInInspector]
	public int LEVEL_ACTUALLY_LOADED;
	/// <summary>
	/// Only values whose integer form is greater than 1 override the stored level; 0 and 1 fall
	/// through to the "LevelToLoad" preference.
	/// </summary>
	public GConst.Level DebugLoadLevel;

	/// <summary>
	/// Assigned in Awake; read by Exists and Instance.
	/// </summary>
	private static GamePlayController singleInstance = null;
	/// <summary>
	/// Defaults to -1 and is only stored and returned through UnlockedCharacterIndex in this class.
	/// </summary>
	private int unlockedCharacterIndex = -1;
	
	public Transform badConnectionIcon = null;	
	public Transform suppedDeathIcon = null;
	public PlayerController playerController = null;
	public Transform playerControllerMeshes = null;
	public Color[] playersColors = null;
	public Camera2D	currCamera = null;
	public Camera cameraShowingOnlyPlayer = null;
	
	private Camera mainCamera = null;
	public AudioSource oldLadyAudioSource = null;
	public AudioClip soundPop = null;
	
	public Transform muffinRadarDotTransform = null;
	public Transform enemyRadarDotTransform = null;
	public Transform enemyLargeRadarDotTransform = null;
	public Transform playerRadarDotTransform = null;

	public RadarDot muffinRadarDot = null;
	public RadarDot muffinRadarDotRed = null;
	public RadarDot muffinRadarDotBlue = null;
	public RadarDot enemySmallRadarDot = null;
	public RadarDot enemyLargeRadarDot = null;
	public RadarDot playerRadarDot = null;
	
	public TextMesh textMultiplayerNotifications = null;
	public TextMesh multiplayerLoadingTextMesh = null;
	/// <summary>
	/// Awake reads index 0, and UpdateExtraLivesUI and HideAllExtraLives use indices 0 to 2, so the
	/// array needs at least three entries.
	/// </summary>
	public GameObject[] playerLivesUI = null;
	public Transform playerLivesPositionInMultiplayer = null;
	public GameObject inGameMuffinIcon = null;
	public GameObject highscoreMuffinIcon = null;
	public GameObject inGameMuffinIconBlue = null;
	public Material[] muffinIconMaterials = null;
	public TextMesh inGameMuffinCount = null;
	public TextMesh inGameMessageTextCentered = null;
	public ProgressBar RageProgressBar = null;
	public ProgressBar BossHealthBar = null;
	public PopUpSystem popUpSystem = null;
	public List<Material> characterMaterials = null;
	public List<Material> levelThumbsMaterials = null;
	public MusicManager musicManager = null;
	/// <summary>
	/// Built together with initialPlayerSpawnPositions by InitializePlayerSpawnPositions; both
	/// lists share the same item order, which ResetToInitialPlayerSpawnPosition relies on.
	/// </summary>
	public ObjectPool<Transform> playerSpawnPositions = null;
	public List<Vector3> initialPlayerSpawnPositions = null;
	public GameObject testGC = null;
	
	private ParticleEmitter flamesPitOneShotLeft = null;
	private ParticleEmitter flamesPitOneShotRight = null;
	private LavaBoss lavaBoss = null;
	private int maxEnemiesAtATime = 0;
	private float playerControllerRadius = 0f;
	/// <summary>
	/// Set to true only by CheckIfBullUnlocked and never cleared here; ShowGamePlayGUI reads it to
	/// decide whether the rage bar is shown.
	/// </summary>
	private bool rageModeEnabled = false;
	private DoubleRainbow doubleRainbow = null;
	private LoadingScreen loadingScreen = null;
	private TutorialGUI tutorialGUI = null;
	/// <summary>
	/// Cleared in Awake so a new scene starts without a pending sound reactivation; otherwise
	/// changed only through WaitingSoundReactivation.
	/// </summary>
	private bool waitingSoundReactivation = false;
	/// <summary>
	/// Created in Awake before the level is loaded additively, so RegisterPortals needs Awake to
	/// have run first.
	/// </summary>
	private List<Portal> portals = null;
	private Dracula dracula = null;
	private LevelModuleController levelModuleController = null;
	
	#region Christmas Level;
	private Animation santaIsComingAnime = null;
	private GameObject chimneyON;
	private GameObject chimneyOFF;
	
	#region perks
    /// <summary>
    /// Records how many extra lives the icons show, starting at -1 before the first update;
    /// UpdateExtraLivesUI compares against it to animate a one-step drop instead of snapping.
    /// </summary>
    private int currentExtraLivesToShow = -1;
	/// <summary>
	/// Captured in Awake from the x scale of the first life icon and used to restore icon scale
	/// after a hide tween is stopped partway.
	/// </summary>
	private float extraLivesInitialScale = 1f;
	/// <summary>
	/// Starts at -10 so the ten-second cooldown check in OnButtonUsePerkPressed passes from the
	/// first frame: at Time.time 0.5 the gap is 10.5, which is over 10.
	/// </summary>
	private float lastSlowDownTime = -10f;
	#endregion	

	bool waitSoundFxActive = true;
	#region enemy slow
	/// <summary>
	/// Both multipliers start at 1 and change only through SetGlobalEnemyAnimationSpeed; the
	/// perk-driven value and the other value are kept apart so one does not overwrite the other.
	/// </summary>
	private float globalEnemyPerkSlowdown = 1f;
	private float globalEnemySlowdown = 1f;
	/// <summary>
	/// Filled in Awake with the game-mode component picked for the current play mode; the static
	/// Handler returns it.
	/// </summary>
	public BaseGameMode eventsHandler;

	#endregion	
	#endregion

	#region multiplayer_specific
	/// <summary>
	/// Set by OnInviteRequestWasReceived and consumed by StartMultiplayerGCMatch, which resets it
	/// after using it.
	/// </summary>
	private bool invitedToPlay = false;
	/// <summary>
	/// Set when a peer's play mode arrives in SendPlayModeGC; WaitToReceiveOthersPlayMode polls it
	/// and resets it.
	/// </summary>
	private bool receivedPlayMode = false;
	#endregion
	#region debug only
	/// <summary>
	/// Recorded in Awake from the local position of the first life icon's parent.
	/// </summary>
	public Vector3 initialPlayerLivesParentPosition;
	#endregion

	#region static getters
	/// <summary>
	/// Unlike Instance, this never searches the scene; the test uses Unity's object-to-bool
	/// conversion, so a destroyed controller counts as absent.
	/// </summary>
	public static bool Exists()
	{
		if (singleInstance)
			return true;
		return false;
	}

	/// <summary>
	/// Falls back to FindObjectOfType and caches the result when Awake has not yet set the
	/// singleton, logging a warning each time that fallback runs.
	/// </summary>
	static public GamePlayController Instance {
		get {
			if (singleInstance == null) {
				DebugMuffin.LogWarning("this call should be made only from editor mode");
				singleInstance = (GamePlayController)FindObjectOfType(
					typeof(GamePlayController));
						
			}
			return singleInstance;
		}
	}

	#endregion

	#region dynamic accesors
	/// <summary>
	/// Goes through Instance, so it stays null until Awake has added the game-mode component.
	/// </summary>
	public static BaseGameMode Handler {
	
		get {
			return Instance.eventsHandler;
		}
	}
	
	public bool HalloweenLevelLoaded {
		get {
			return LEVEL_ACTUALLY_LOADED == (int)GConst.Level.HALLOWEEN;
		}
	}

	public bool BeanStalkLevelLoaded {
		get {
			return LEVEL_ACTUALLY_LOADED == (int)GConst.Level.BEANSTALK;
		}
	}

	public bool ChristmasLevelLoaded {
		get {
			return LEVEL_ACTUALLY_LOADED == (int)GConst.Level.CHRISTMAS;
		}
	}
	
	public ParticleEmitter FlamesPitOneShotLeft {
		get {
			return flamesPitOneShotLeft;
		}
		set {
			flamesPitOneShotLeft = value;
		}
	}
	public ParticleEmitter FlamesPitOneShotRight {
		get {
			return flamesPitOneShotRight;
		}
		set {
			flamesPitOneShotRight = value;
		}
	}
	/// <summary>
	/// Another name for the lava boss reference; ShowGamePlayGUI and ShowBossHealthBar show the
	/// boss bar only while this is set.
	/// </summary>
	public LavaBoss Diablo {
		get {
			return lavaBoss;
		}
		set {
			lavaBoss = value;
		}
	}
	public int UnlockedCharacterIndex {
		get {
			return unlockedCharacterIndex;
		}
		set {
			unlockedCharacterIndex = value;
		}
	}
	public int MaxEnemiesAtATime {
		get {
			return maxEnemiesAtATime;
		}
		set {
			maxEnemiesAtATime = value;
		}
	}
	public float PlayerControllerRadius {
		get {
			return playerControllerRadius;
		}
		set {
			playerControllerRadius = value;
		}
	}
	public float LastSlowDownTime {
		get {
			return lastSlowDownTime;
		}
		set {
			lastSlowDownTime = value;
		}
	}
	/// <summary>
	/// Read-only from outside; only CheckIfBullUnlocked turns it on.
	/// </summary>
	public bool RageModeEnabled {
		get {
			return rageModeEnabled;
		}
	}
	public DoubleRainbow DoubleRainbowEffect {
		get {
			return doubleRainbow;
		}
		set {
			doubleRainbow = value;
		}
	}
	public bool WaitingSoundReactivation {
		get {
			return waitingSoundReactivation;
		}
		set {
			waitingSoundReactivation = value;
		}
	}
	public Transform PlayerTeleportPoint { set; get; }
	public Animation DoorAnimation { set; get; }
	public AudioClip SoundSantaIsComing { set; get; }
	public AudioClip SoundDoorSlam { get; set; }
	public TutorialGUI TutorialGUIManager {
		get {
			return tutorialGUI;
		}
	}
	public LoadingScreen LoadingScreenObject {
		get {
			return loadingScreen;
		}
	}
	/// <summary>
	/// Returns the live list that RegisterPortals adds to, not a copy.
	/// </summary>
	public List<Portal> Portals {
		get {
			return portals;
		}
	}
	public Dracula Dracula {
		get {
			return dracula;
		}
	}
	public LevelModuleController LevelModuleController {
		get {
			return levelModuleController;
		}
		set {
			levelModuleController = value;
		}
	}
	public Animation SantaIsComingAnime {
		get {
			return santaIsComingAnime;
		}
		set {
			santaIsComingAnime = value;
		}
	}
	public GameObject ChimneyON {
		set { chimneyON = value; }
		get { return chimneyON; }
	}
	public GameObject ChimneyOFF {
		set { chimneyOFF = value; }
		get { return chimneyOFF; }
	}
	#endregion
	

	
	#region properties
	/// <summary>
	/// Cached from Camera.main during Awake.
	/// </summary>
	public Camera MainCamera {
		get {
			return mainCamera;
		}
	}
	#endregion
	#endregion

	/// <summary>
	/// Creates the dot at the template's position and rotation. It first parents the dot under the
	/// template's parent so the template's local scale gives the same world scale, then moves it
	/// under the main camera. Unity keeps world position, rotation and scale when the parent
	/// changes, so the pose survives the move. Initialize runs last, after target and camera are
	/// assigned.
	/// </summary>
	public RadarDot AttachRadarDotToTransform(Transform aTarget, Transform aInitialTransform, RadarDot aRadarDotPrefab)
	{
		RadarDot theRadarDot = Instantiate(aRadarDotPrefab, aInitialTransform.position, aInitialTransform.rotation) as RadarDot;
		theRadarDot.target = aTarget;
		theRadarDot.theCamera = Camera.main;
		theRadarDot.transform.parent = aInitialTransform.parent;
		theRadarDot.transform.localScale = aInitialTransform.localScale;
		theRadarDot.transform.parent = Camera.main.transform;
		theRadarDot.Initialize();

		return theRadarDot;
	}

	/// <summary>
	/// Rebuilds the player's unlocked list from the stored muffin total. Each character in unlock
	/// order whose menu requirement is met is marked unlocked in both stores and added to the list,
	/// except the Bull, Health, PerkSlots and Unknown entries. For example, with 120 muffins, a
	/// character requiring 100 is unlocked and one requiring 150 is not.
	/// </summary>
	public void SetPrefsForLocalUnlockedCharacters()
	{
		playerController.unlockedCharacters.Clear();
		// The initial 4 is always replaced by one of the two branches below: the demo limit or the
		// full unlock order length.
		int nCharacters = 4;
		if(GConst.DemoModeCharacters) {
			nCharacters = GConst.DEMO_MAX_UNLOCKED_CHARACTER_ORDER_INDEX;
		} else {
			nCharacters = GConst.UNLOCK_ORDER.Length;
		}
		int muffinCount = PrefKeeper.MuffinCount;


		for(int i = 0; i < nCharacters; i++) {
			 
			// The upgrade menu is looked up by the character's enum value, so this depends on the
			// menus pool being in enum order.
			if(muffinCount >= pauseMenuController.characterUpgradeMenus[(int)GConst.UNLOCK_ORDER[i]].muffinsRequiredToUnlock
			  && GConst.UNLOCK_ORDER[i] != PlayerType.CharacterType.Bull
			  && GConst.UNLOCK_ORDER[i] != PlayerType.CharacterType.Health
			  && GConst.UNLOCK_ORDER[i] != PlayerType.CharacterType.PerkSlots
			  && GConst.UNLOCK_ORDER[i] != PlayerType.CharacterType.Unknown) {
				
				// The key embeds the enum name of the character type, so renaming an enum member
				// changes the stored key.
				string key = "CharacterUnlocked" + GConst.UNLOCK_ORDER[i];

				// unlocked characters
				PrefKeeper.SetValueCSPM<bool>(key,true);
		
				// local current unlocks
				PrefKeeper.SetCharacterUnlock(key,true);
				playerController.unlockedCharacters.Add(GConst.UNLOCK_ORDER[i]);
			}
		}

		// Run after the list is rebuilt so the character levels are computed for the final set of
		// unlocks.
		playerController.UpdateCharacterLevelsLocal();
	}

	// Use this for initialization
	void Start() {
		// A non-empty going-solo message is queued as a simple popup whose click is handled by the
		// current game mode; an empty message shows nothing.
		if(!PrefsWriter.goingSoloMessage.Equals(String.Empty)) {
			popUpSystem.AddSimpleMessage(PrefsWriter.goingSoloMessage
				, new EventHandler(eventsHandler.OnPopUpHideOnClickClicked)
				, popUpSystem.popupSimple,
				false);
		}

		// On that platform a coroutine watches the phone's slide state and calls OnPhoneSlidOpen
		// or OnPhoneSlidClose.
		if(ConditionalCompile.IS_PLAYSTATION_PHONE) {
			StartCoroutine(ConditionalCompile.CheckForPhoneSlidedStatus(
					new EventHandler(OnPhoneSlidOpen),
					new EventHandler(OnPhoneSlidClose),
					this
				));
		}
	
		// These subscriptions are paired with the removals in OnDestroy.
		SteamController.Instance.onLobbiesReceived += OnSteamLobbiesReceived;
		SteamController.Instance.onlobbyInviteReceived += OnSTEAMLobbyInviteReceived;
	}

	void OnDestroy()
	{
		// Removes the handlers so the SteamController does not keep calling into a destroyed scene
		// object.
		SteamController.Instance.onLobbiesReceived -= OnSteamLobbiesReceived;
		SteamController.Instance.onlobbyInviteReceived -= OnSTEAMLobbyInviteReceived;
	}
	
	/// <summary>
	/// The lobby id is stored even when already in a lobby, but the confirm popup is only shown
	/// when not in one; the inviter name replaces the {0} placeholder in the localized text.
	/// </summary>
	void OnSTEAMLobbyInviteReceived( string inviter,ManagedSteam.SteamTypes.SteamID lobbyID)
	{
		DebugConsole.Log("Invite Show 1");
		GeneralPurposeVariables.lobbyInviteId = lobbyID;
		if( !SteamController.Instance.InLobby )
		{
			DebugConsole.Log("Invite Show 2, iniviter: "+inviter );
			string inviteMessage = Language.Instance.GetText("INVITED_MESSAGE").Replace("{0}",inviter);
			popUpSystem.AddPrestigeConfirmWithButtonsMessage( Localization.Get("GAME_INIVTE_TITLE"),inviteMessage,
			                                                 OnAcceptInvite,OnDeclineInvite,
			                                                 popUpSystem.popupWithDescriptionAndConfirmButtons,
			                                                 soundPop);
			popUpSystem.ShowAllMessages();
			
		}
	}
	/// <summary>
	/// Saves progress, removes the loading screen and switches the stored play mode to Steam co-op
	/// before reloading the main menu, so the new mode is in place when the menu starts.
	/// </summary>
	void OnAcceptInvite(object sender, EventArgs ea)
	{
		GeneralPurposeVariables.MultiInvitation = true;
		pauseMenuController.SaveGameProgress();
		if(LoadingScreenObject) {
			Destroy(LoadingScreenObject.gameObject);
		}		
		PrefsWriter.PlayMode = PlayMode.MultiplayerCOOPSteam;
		ApplicationTools.LoadLevelMainMenu(true);
	}
	/// <summary>
	/// Clears the invitation flag and hides the popup without touching the stored lobby id.
	/// </summary>
	void OnDeclineInvite(object sender, EventArgs ea)
	{
		GeneralPurposeVariables.MultiInvitation = false;
		popUpSystem.HidePopUpMessage();
	}
	
	/// <summary>
	/// Joins only from single player and only when at least one lobby came back; it takes the first
	/// lobby's id and follows the same path as accepting an invite. An empty list does nothing.
	/// </summary>
	private void OnSteamLobbiesReceived( List<SteamLobbyData> lobbyData)
	{
		if(lobbyData.Count > 0) {
			if(PrefsWriter.PlayMode == PlayMode.SinglePlayer){
				GeneralPurposeVariables.MultiInvitation = true;
				GeneralPurposeVariables.lobbyInviteId = lobbyData[0].lobbyID;

				pauseMenuController.SaveGameProgress();
				if(LoadingScreenObject) {
					Destroy(LoadingScreenObject.gameObject);
				}		
				PrefsWriter.PlayMode = PlayMode.MultiplayerCOOPSteam;
				ApplicationTools.LoadLevelMainMenu(true);		
			}
		}
	}

	/// <summary>
	/// Marks that this side was invited, which changes the path StartMultiplayerGCMatch takes.
	/// </summary>
	void OnInviteRequestWasReceived() {
		invitedToPlay = true;
	}

	/// <summary>
	/// Saves progress before handing off to StartMultiplayerGCMatch with no sender or arguments.
	/// </summary>
	void OnMatchmakerFoundMatch(int playersCount)	{
		pauseMenuController.SaveGameProgress();		
		StartMultiplayerGCMatch(null, null);
	}

	/// <summary>
	/// Answers a peer's request by sending this side's play mode, as its integer text, back to all
	/// peers as "SendPlayModeGC"; the incoming string is ignored.
	/// </summary>
	public void GetOthersPlayModeGC(string s) {
		DebugConsole.LogRenrania(" GamePlayController GetOthersPlayModeGC");
		TestGCWithRPC.Instance.SendMessageToAllPeersWithString(
			"SendPlayModeGC",
			((int)PrefsWriter.PlayMode).ToString(), true);		
	}

	/// <summary>
	/// Adopts the peer's play mode and sets the flag that releases WaitToReceiveOthersPlayMode;
	/// int.Parse throws if the text is not an integer.
	/// </summary>
	public void SendPlayModeGC(string s) {
		DebugConsole.LogRenrania("GamePlayController SendPlayModeGC " + (PlayMode)int.Parse(s));
		PrefsWriter.PlayMode = (PlayMode)int.Parse(s);
		receivedPlayMode = true;
	}
	
	/// <summary>
	/// An invited player asks the peers for their play mode and waits for it, so it enters the
	/// match in the inviter's mode; a player who was not invited defaults to online co-op and loads
	/// the menu right away.
	/// </summary>
	void StartMultiplayerGCMatch(object sender, EventArgs args)	{
		if(LoadingScreenObject) {
			Destroy(LoadingScreenObject.gameObject);
		}		
		GeneralPurposeVariables.MultiInvitation = true;
		if(invitedToPlay) {
			TestGCWithRPC.Instance.SendMessageToAllPeersWithString(
				"GetOthersPlayModeGC",
				String.Empty, true);

			invitedToPlay = false;
			StartCoroutine(WaitToReceiveOthersPlayMode());
		} else {
			PrefsWriter.PlayMode = PlayMode.MultiplayerCOOPOnline;
			ApplicationTools.LoadLevelMainMenu(true);
		}
	}
	

	void OnApplicationQuit() {
	}
	
	public void SendPlayerPrefs() {
		iCloudPrefsManager.SetPlayerPrefs();
	}
	
	/// <summary>
	/// Checks the flag once per frame with no timeout, then resets it so the next exchange starts
	/// clean, and loads the main menu.
	/// </summary>
	IEnumerator WaitToReceiveOthersPlayMode(){
		while(!receivedPlayMode) {
			yield return null;
		}
		receivedPlayMode = false;
		ApplicationTools.LoadLevelMainMenu(true);
	}
	
	/// <summary>
	/// Saves progress and queues a "match found" popup whose click calls StartMultiplayerGCMatch.
	/// </summary>
	void OnPlayerConnectedGC(string data) {
		if(LoadingScreenObject) {
			Destroy(LoadingScreenObject.gameObject);
		}

		pauseMenuController.SaveGameProgress();
		// start match here
		popUpSystem.AddSimpleMessage(Language.Instance.GetText("FOUND_ONLINE_MATCH")
			, new EventHandler(StartMultiplayerGCMatch)
			, popUpSystem.popupSimple, false);
		
		popUpSystem.ShowAllMessages();
	}	
	
	/// <summary>
	/// The steps run in an order that matters: the level number must be set before the game mode is
	/// chosen, because BeanStalkLevelLoaded reads it, and the portal list must exist before the
	/// level is loaded.
	/// </summary>
	void Awake() {
		JoyStickInputHelper.InitializeControls();
		// Caps the frame rate at 60.
		Application.targetFrameRate = 60;
		
		// static stuff
		singleInstance = this;
		// Cleared along with the singleton assignment above so a reloaded scene does not inherit a
		// pending sound reactivation.
		waitingSoundReactivation = false;

		// forcing fixed screen orientations 
		ConditionalCompile.SetScreenOrientation(false);

		// setting actual level, and initializing graphic components

		if((int)DebugLoadLevel > 1) {
			// Example: a DebugLoadLevel whose integer value is 5 loads level 5; any value of 1 or
			// less uses the stored "LevelToLoad", or 2 when nothing is stored.
			LEVEL_ACTUALLY_LOADED = (int)DebugLoadLevel;
		} else {
			LEVEL_ACTUALLY_LOADED = PrefsWriter.GetValue<int>("LevelToLoad", 2);
		}
		DebugConsole.LogRenrania(PrefsWriter.PlayMode.ToString());
		// inserting proper EventsHandler
		switch(PrefsWriter.PlayMode) {
			// NotSet is treated as single player. Each mode has a separate beanstalk component, so
			// the handler type depends on both the play mode and the level chosen above.
			case PlayMode.NotSet:
			case PlayMode.SinglePlayer:	
				if(BeanStalkLevelLoaded) {
					eventsHandler = gameObject.AddComponent<SinglePlayerBeanstalk>();
				} else {
					eventsHandler = gameObject.AddComponent<SinglePlayer>();
				}
			break;
			case PlayMode.MultiplayerVSLocal:
				if(BeanStalkLevelLoaded) {
					eventsHandler = gameObject.AddComponent<MultiPlayerVersusBeanstalk>();
				} else {
					eventsHandler = gameObject.AddComponent<MultiPlayerVersus>();
				}
			break;
			case PlayMode.MultiplayerCOOPLocal:
				if(BeanStalkLevelLoaded) {
					eventsHandler = gameObject.AddComponent<MultiPlayerCOOPLocalBeanstalk>();
				} else {
					eventsHandler = gameObject.AddComponent<MultiPlayerCOOPLocal>();
				}
			break;
			
			case PlayMode.MultiplayerVSOnline:
				if(BeanStalkLevelLoaded) {
					eventsHandler = gameObject.AddComponent<MultiPlayerGCBeanstalk>();
				} else {
					eventsHandler = gameObject.AddComponent<MultiPlayerGC>();
				}
			break;
			case PlayMode.MultiplayerCOOPOnline:
				if(BeanStalkLevelLoaded) {
					eventsHandler = gameObject.AddComponent<MultiPlayerCOOPGCBeanstalk>();
				} else {
					eventsHandler = gameObject.AddComponent<MultiPlayerCOOPGC>();
				}
			break;
			case PlayMode.MultiplayerVSSteam:
				if(BeanStalkLevelLoaded) {
					eventsHandler = gameObject.AddComponent<MultiplayerSTEAMBeanstalk>();
				} else {
					eventsHandler = gameObject.AddComponent<MultiplayerSTEAM>();
				}
			break;
			case PlayMode.MultiplayerCOOPSteam:
				if(BeanStalkLevelLoaded) {
					eventsHandler = gameObject.AddComponent<MultiPlayerCOOPSTEAMBeanstalk>();
				} else {
					eventsHandler = gameObject.AddComponent<MultiplayerCOOPSTEAM>();
				}
			break;
		}
		// getting reference to main camera
		mainCamera = Camera.main;
		
		// saving initial player lives position
		initialPlayerLivesParentPosition = playerLivesUI[0].transform.parent.localPosition;
		
		#region tutorial gui registration
		 // Taken from this same GameObject; null if no TutorialGUI component is attached there.
		 tutorialGUI = GetComponent<TutorialGUI>();
		#endregion		
		
		#region loading screen registration
		// The loading screen is found by tag; when it is missing only a warning is logged, and the
		// callers that destroy it check for null first.
		GameObject loadingScreenGO = GameObject.FindGameObjectWithTag("LoadingScreen");
		if(loadingScreenGO) {
			loadingScreen = loadingScreenGO.GetComponent<LoadingScreen>();
		} else {
						DebugMuffin.LogWarning("gameplay controller didn't find an object with the 'LoadingScreen' tag");
		}
		#endregion

		#region debug only
		// Each debug value is written to storage and to the live PrefKeeper property, but only
		// when it is above zero.
		if(debugPlayerLevel > 0) {
			PrefKeeper.SetValueCSPM<int>("PLAYER_LEVEL", debugPlayerLevel);
			PrefKeeper.PlayerLevel = debugPlayerLevel;
		} 
		if(debugMuffinCount > 0) {
			PrefKeeper.SetValueCSPM<int>("TOTAL_COUNT", debugMuffinCount);
			PrefKeeper.MuffinCount = debugMuffinCount;
		}
		if(debugPoints > 0) {
			PrefKeeper.SetValueCS<int>("L.U.P.", debugPoints);
			PrefKeeper.LevelUpPoints = debugPoints;
		}	
		
		//read user settings
		debugPlayerLevel = PrefKeeper.GetValueCSPM<int>("PLAYER_LEVEL", 1);
		// Along with the player level read just above, these reload the debug fields from storage,
		// with defaults of 1, 0 and 0, so after Awake they show the stored values rather than the
		// -1 markers.
		debugMuffinCount = PrefKeeper.GetValueCSPM<int>("TOTAL_COUNT", 0);
		debugPoints = PrefKeeper.GetValueCS<int>("L.U.P.", 0);

		
		#endregion
		// When the first icon is missing, the restore scale stays at its default of 1.
		if(playerLivesUI[0])
		{
			extraLivesInitialScale = playerLivesUI[0].transform.localScale.x;
		} 

		#region registering input controller pause button pressed
		// Input events are routed to this controller, which forwards pause to the game mode and
		// checks the perk conditions itself.
		inputController.onPauseButtonPressed += OnButtonPausePressed;
		#endregion 
		
		#region perk registration
		inputController.onPerkButtonPressed += OnButtonUsePerkPressed;
		#endregion 

		// Passing false only hides the perk button's root and the notification text; the game mode
		// calls it with true later.
		ShowGamePlayGUI(false);

		#region portal initialization
		portals = new List<Portal>();
		#endregion

		// Loads the selected level into the current scene additively instead of replacing it.
		Application.LoadLevelAdditive(GConst.LevelByNumber(LEVEL_ACTUALLY_LOADED));
        #region Analitics
        // The stored "R.I.P." flag picks which analytics page name is logged; both use the level's
        // name key from GConst.levelInfo.
        if (PrefsWriter.GetValue<bool>("R.I.P.", false))
        {
            Analytics.logPageView("LEVELD", GConst.levelInfo[(GConst.Level)LEVEL_ACTUALLY_LOADED].levelNameKey);
        }
        else
        {
            Analytics.logPageView("LEVEL", GConst.levelInfo[(GConst.Level)LEVEL_ACTUALLY_LOADED].levelNameKey);
        }
		#endregion
		
		// in case game was paused the last time we left, resume it
		Time.timeScale = 1f;

		#region initializing achievment manager
		// Initialized after the level load request and the time-scale reset.
		AchievementManager.InitAchManager();
		#endregion
		
			// Renames the GameObject to the class name.
			gameObject.name = this.GetType().ToString();
	}
	
	#region events-handlers		
	/// <summary>
	/// The static entry points below each receive a raw byte payload and pass it on only when the
	/// current handler is of the checked type; otherwise the message is dropped without error. They
	/// reach the handler through Instance, so they rely on Awake having set eventsHandler.
	/// </summary>
	[UsedImplicitlyAttribute]
	static public void PlayerChangeWeaponGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).PlayerChangeWeaponGC(bytes);
		}
	}
	
	[UsedImplicitlyAttribute]
	static public void StunGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).StunGC(bytes);
		}
	}
	
	[UsedImplicitlyAttribute]
	static public void PerkUpdateGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).PerkUpdateGC(bytes);
		}
	}
	
	[UsedImplicitlyAttribute]
	static public void GodModeTimerGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).GodModeTimerGC(bytes);
		}
	}	
	
	[UsedImplicitlyAttribute]
	static public void EnemyInRageModeGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).EnemyInRageModeGC(bytes);
		}
	}	
	
	
	[UsedImplicitlyAttribute]
	static public void RestoreTimeScaleGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).RestoreTimeScaleGC(bytes);
		}
	}	
	
	[UsedImplicitlyAttribute]
	static public void DiabloHasDiedGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).DiabloHasDiedGC(bytes);
		}
	}
	
	[UsedImplicitlyAttribute]
	static public void UpdateRemoteLevelStatusGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).UpdateRemoteLevelStatusGC(bytes);
		}
	}
  
	[UsedImplicitlyAttribute]
	static public void OtherPlayerResumedGameGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).OtherPlayerResumedGameGC(bytes);
		}
	}
	
	[UsedImplicitlyAttribute]
	static public void CountDownAndStartGameGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).CountDownAndStartGameGC(bytes);
		}
	}

	[UsedImplicitlyAttribute]
	static public void PlayerTouchedGiftGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).PlayerTouchedGiftGC(bytes);
		}	
	}
	
	[UsedImplicitlyAttribute]
	static public void UnicornShootAmmoGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).UnicornShootAmmoGC(bytes);
		}	
	}
	
	[UsedImplicitlyAttribute]
	static public void CharacterLevelUpdateGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).CharacterLevelUpdateGC(bytes);
		}	
	}
	
	[UsedImplicitlyAttribute]
	static public void SetRemotePrestigeModeGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).SetRemotePrestigeModeGC(bytes);
		}
	}
	
	[UsedImplicitlyAttribute]
	static public void InstantiatePlayerControllerGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).InstantiatePlayerControllerGC(bytes);
		}
	}	
	
	[UsedImplicitlyAttribute]
	static public void PlayerDiedGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).PlayerDiedGC(bytes);
		}
	}
	
	[UsedImplicitlyAttribute]
	static public void PlayerDiedBSGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			((MultiPlayerGCBeanstalk)Handler).PlayerDiedBSGC(bytes);
		}
	}

	[UsedImplicitlyAttribute]
	static public void KillFallEnemyGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).KillFallEnemyGC(bytes);
		}		
	}

	[UsedImplicitlyAttribute]
	static public void RespawnAtPositionGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).RespawnAtPositionGC(bytes);
		}				
	}

	[UsedImplicitlyAttribute]
	static public void MineExplodedGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).MineExplodedGC(bytes);
		}				
	}
	
	[UsedImplicitlyAttribute]
	static public void DiabloStartLaughingGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).DiabloStartLaughingGC(bytes);
		}				
	}
	
	[UsedImplicitlyAttribute]
	static public void DeadFallGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).DeadFallGC(bytes);
		}				
	}

	[UsedImplicitlyAttribute]
	static public void PlayerTouchedMuffinGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).PlayerTouchedMuffinGC(bytes);
		}		
	}

	[UsedImplicitlyAttribute]
	static public void PlayerTouchedGiftGCCOOP(byte[] bytes) {
		// Unlike most entries here, this one checks for the co-op online handler type rather than
		// the versus one.
		if(Handler is MultiPlayerCOOPGC) {
			(Handler as MultiPlayerCOOPGC).PlayerTouchedGiftGCCOOP(bytes);
		}
	}
	
	[UsedImplicitlyAttribute]
	static public void PlayerTurnEdgesRedForImmunityGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).PlayerTurnEdgesRedForImmunityGC(bytes);
		}				
	}
	
	[UsedImplicitlyAttribute]
	static public void PausePressedGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).PausePressedGC(bytes);
		}				
	}

	[UsedImplicitlyAttribute]
	static public void HidePopUpGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).HidePopUpGC(bytes);
		}						
	}

	[UsedImplicitlyAttribute]
	static public void OnBananaHitPlayerGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).OnBananaHitPlayerGC(bytes);
		}	
	}

	[UsedImplicitlyAttribute]
	static public void OnPumpkinHitPlayerGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).OnPumpkinHitPlayerGC(bytes);
		}		
	}

	[UsedImplicitlyAttribute]
	static public void ChangeGameSpeedGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).ChangeGameSpeedGC(bytes);
		}	
	}

    [UsedImplicitlyAttribute]
    static public void SpawnMuffinGC(byte[] bytes) {
		// Also serves the Steam versus handler; the first matching type wins and the else-if
		// prevents a second call.
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).SpawnMuffinGC(bytes);
		} else if(Handler is MultiplayerSTEAM) {
			(Handler as MultiplayerSTEAM).SpawnMuffinGC(bytes);
		}
	}

	[UsedImplicitlyAttribute]
	static public void ThrowABallOnBossHeadGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).ThrowABallOnBossHeadGC(bytes);
		}
	}

	[UsedImplicitlyAttribute]
	static public void ActivatePlayerGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).ActivatePlayerGC(bytes);
		}
	}

	[UsedImplicitlyAttribute]
	static public void OtherPlayerFinishedActivatingGC(byte[] bytes){
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).OtherPlayerFinishedActivatingGC(bytes);
		}		
	}

	[UsedImplicitlyAttribute]
	static public void InitPlayerGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).InitPlayerGC(bytes);
		}		
	}
	
	[UsedImplicitlyAttribute]
	static public void RequestApprovalForChangingLevelGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).RequestApprovalForChangingLevelGC(bytes);
		}
	}

	[UsedImplicitlyAttribute]
	static public void LoadLevelMainMenuGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).LoadLevelMainMenuGC(bytes);
		}
	}

	[UsedImplicitlyAttribute]
	static public void ClearParticlesAndShowGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).ClearParticlesAndShowGC(bytes);
		}
	}

	[UsedImplicitlyAttribute]
	static public void ResumeRemoteGameBecauseLocalPlayerDismissedHisNewUnlockPopUpGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).ResumeRemoteGameBecauseLocalPlayerDismissedHisNewUnlockPopUpGC(bytes);
		}		
	}

	[UsedImplicitlyAttribute]
	static public void NotAllowLevelSelectGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).NotAllowLevelSelectGC(bytes);
		}		
	}	

	[UsedImplicitlyAttribute]
	static public void PauseRemoteGameBecauseLocalPlayerUnlockedSomethingGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).PauseRemoteGameBecauseLocalPlayerUnlockedSomethingGC(bytes);
		}				
	}

	[UsedImplicitlyAttribute]
	static public void DeactivateEnemyGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).DeactivateEnemyGC(bytes);
		}						
	}

	[UsedImplicitlyAttribute]
	static public void RemotePlayerIsReadyToRestartGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).RemotePlayerIsReadyToRestartGC(bytes);
		}
	}

	[UsedImplicitlyAttribute]
	static public void OtherLevelSetupReadyGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).OtherLevelSetupReadyGC(bytes);
		}		
	}

	[UsedImplicitlyAttribute]
	static public void DeactivateEnemiesGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).DeactivateEnemiesGC(bytes);
		}		
	}
	
	[UsedImplicitlyAttribute]
	static public void OtherPlayerFinishedLoadingGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).OtherPlayerFinishedLoadingGC(bytes);
		}		
	}

	[UsedImplicitlyAttribute]
	static public void InitializePerksGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).InitializePerksGC(bytes);
		}		
	}
	
	[UsedImplicitlyAttribute]
	static public void SpawnEnemyRemoteGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).SpawnEnemyRemoteGC(bytes);
		}		
	}
	
	[UsedImplicitlyAttribute]
	static public void OtherLevelSetupReadyAckGC(byte[] bytes) {
		// The payload is not passed on; the handler method takes no arguments.
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).OtherLevelSetupReadyAckGC();
		}		
	}
	
	[UsedImplicitlyAttribute]
	static public void LocalPlayerWithIDUnlockedNewCharGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).LocalPlayerWithIDUnlockedNewCharGC(bytes);
		}		
	}
	
	[UsedImplicitlyAttribute]
	static public void SetCharacterLevelGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).SetCharacterLevelGC(bytes);
		}		
	}
	
	[UsedImplicitlyAttribute]
	static public void DeactivatePlayerGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).DeactivatePlayerGC(bytes);
		}		
	}

	[UsedImplicitlyAttribute]
	static public void OtherPlayerReadyToSpawnEnemiesGC(byte[] bytes) {
		// The payload is ignored; the handler method takes no arguments.
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).OtherPlayerReadyToSpawnEnemiesGC();
		}
	}

	[UsedImplicitlyAttribute]
	static public void ExplodeLavaBallGC(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).ExplodeLavaBallGC(bytes);
		}
	}

	[UsedImplicitlyAttribute]
	static public void PingReceived(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).PingReceived(bytes);
		}
	}

	[UsedImplicitlyAttribute]
	static public void PingResponse(byte[] bytes) {
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).PingResponse(bytes);
		}	
	}

	[UsedImplicitlyAttribute]
	static public void UpdatePlayerVariablesGC(byte[] bytes)
	{
		// for some reason the static call are no longer enough.
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).UpdatePlayerVariables(bytes);
		}
	}

	[UsedImplicitlyAttribute]
	static public void UpdateEnemyVariablesGC(byte[] bytes)
	{
		// for some reason the static call are no longer enough.
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).UpdateEnemyVariables(bytes);
		}
	}

	[UsedImplicitlyAttribute]
	static public void StartKillPlayerGC(byte[] bytes)
	{
		// for some reason the static call are no longer enough.
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).StartKillPlayerGC(bytes);
		}
	}

	[UsedImplicitlyAttribute]
	static public void SetScoreGC(byte[] bytes) {
		
		// for some reason the static call are no longer enough.
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).SetScoreGC(bytes);
		}
	}

	[UsedImplicitlyAttribute]
	static public void ApplicationPauseOrFocusGC(byte[] bytes) {	
		// for some reason the static call are no longer enough.
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).ApplicationPauseOrFocusGC(bytes);
		}
	}
	
	[UsedImplicitlyAttribute]
	static public void SpawnNextMuffinGC(byte[] bytes) {	
		// for some reason the static call are no longer enough.
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).SpawnNextMuffinGC(bytes);
		}
	}
	
	[UsedImplicitlyAttribute]
	static public void OtherPlayerFinishedActivatingAckGC(byte[] bytes) {	
		// for some reason the static call are no longer enough.
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).OtherPlayerFinishedActivatingAckGC(bytes);
		}
	}
	
	[UsedImplicitlyAttribute]
	static public void OtherPlayerFinishedLoadingAckGC(byte[] bytes) {	
		// for some reason the static call are no longer enough.
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).OtherPlayerFinishedLoadingAckGC(bytes);
		}
	}
	
	/// <summary>
	/// Unlike the static entries around it, this is an instance method that takes a string rather
	/// than bytes.
	/// </summary>
	[UsedImplicitlyAttribute]
	public void DisconnectFromGameGC(string s) {		
		// for some reason the static call are no longer enough.
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).DisconnectFromGameGC(s);
		}
	}

	[UsedImplicitlyAttribute]
	static public void RemotePlayerIsReadyToRestartAckGC(byte[] bytes) {		
		// for some reason the static call are no longer enough.
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).RemotePlayerIsReadyToRestartAckGC(bytes);
		}	
	}
	
	[UsedImplicitlyAttribute]
	static public void BackToMenuGC(byte[] bytes) {		
		// for some reason the static call are no longer enough.
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).BackToMenuGC(bytes);
		}	
	}
	
	[UsedImplicitlyAttribute]
	static public void DeactivatePortalsGC(byte[] bytes) {		
		// for some reason the static call are no longer enough.
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).DeactivatePortalsGC(bytes);
		}	
	}	
	
	[UsedImplicitlyAttribute]
	static public void FreezeEnemyGC(byte[] bytes) {		
		// for some reason the static call are no longer enough.
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).FreezeEnemyGC(bytes);
		}
		// This is a separate if, not an else-if, so the co-op check runs whatever the result of
		// the first check.
		if(Handler is MultiPlayerCOOPGC) {
			(Handler as MultiPlayerCOOPGC).FreezeEnemyGC(bytes);
		}
	}
	
	[UsedImplicitlyAttribute]
	static public void SpawnIceWallGC(byte[] bytes) {		
		// for some reason the static call are no longer enough.
		if(Handler is MultiPlayerGC) {
			(Handler as MultiPlayerGC).SpawnIceWallGC(bytes);
		}	
	}

	#region Beanstalk specific events
	/// <summary>
	/// Beanstalk-only messages: these forward only when the handler is the online beanstalk versus
	/// type.
	/// </summary>
	[UsedImplicitlyAttribute]
	static public void SetRemoteHeightGC(byte[] bytes) {
		if(Handler is MultiPlayerGCBeanstalk) {
			(Handler as MultiPlayerGCBeanstalk).SetRemoteHeightGC(bytes);
		}
	}

	[UsedImplicitlyAttribute]
	static public void ResetToInitialStateGC(byte[] bytes) {
		if(Handler is MultiPlayerGCBeanstalk) {
			(Handler as MultiPlayerGCBeanstalk).ResetToInitialStateGC(bytes);
		}
	}
	
	[UsedImplicitlyAttribute]
	static public void ResetToInitialStateAckGC(byte[] bytes) {
		if(Handler is MultiPlayerGCBeanstalk) {
			(Handler as MultiPlayerGCBeanstalk).ResetToInitialStateAckGC(bytes);
		}
	}
	
	[UsedImplicitlyAttribute]
	static public void SpawnPlatformGC(byte[] bytes) {
		if(Handler is MultiPlayerGCBeanstalk) {
			(Handler as MultiPlayerGCBeanstalk).SpawnPlatformGC(bytes);
		}
	}
	#endregion

	#region COOP specific events
	[UsedImplicitlyAttribute]
	static public void ReviveDeadPlayerGC(byte[] bytes) {
		// Tries the co-op online handler first, then its beanstalk variant.
		if(Handler is MultiPlayerCOOPGC) {
			(Handler as MultiPlayerCOOPGC).ReviveDeadPlayerGC(bytes);
		} else if(Handler is MultiPlayerCOOPGCBeanstalk) {
			(Handler as MultiPlayerCOOPGCBeanstalk).ReviveDeadPlayerGC(bytes);
		}
	}

	[UsedImplicitlyAttribute]
	static public void ConfigureMuffinsGC(byte[] bytes) {
		if(Handler is MultiPlayerCOOPGC) {
			(Handler as MultiPlayerCOOPGC).ConfigureMuffinsGC(bytes);
		} else if(Handler is MultiPlayerCOOPGCBeanstalk) {
			(Handler as MultiPlayerCOOPGCBeanstalk).ConfigureMuffinsGC(bytes);
		}
	}

	#endregion 

	#region Versus specific events
	[UsedImplicitlyAttribute]
	static public void ForceEnterDeathScreenGC(byte[] bytes) {
		// Only the online beanstalk handler receives this message.
		if(Handler is MultiPlayerGCBeanstalk) {
			(Handler as MultiPlayerGCBeanstalk).ForceEnterDeathScreenGC(bytes);
		} 
	}
	#endregion
	#endregion

	#region enemy slow sets
	/// <summary>
	/// Defaults to 1 and is changed only by SetGlobalEnemyAnimationSpeed with slowedDownByPerk set
	/// to true.
	/// </summary>
	public float GlobalEnemyPerkSlowdown
	{
		get
        {
			return globalEnemyPerkSlowdown;
		}
	}
	
	/// <summary>
	/// Defaults to 1 and is changed only by SetGlobalEnemyAnimationSpeed with slowedDownByPerk set
	/// to false.
	/// </summary>
	public float GlobalEnemySlowdown
	{
		get
        {
			return globalEnemySlowdown;
		}
	}
	#endregion

	#region prefs stuff
	PrefsKeeper prefsKeeper = null;
	/// <summary>
	/// Created on first access and then reused, so each controller instance has its own
	/// PrefsKeeper.
	/// </summary>
	public PrefsKeeper PrefKeeper {
		get {
			if(prefsKeeper == null) {
				prefsKeeper = new PrefsKeeper();
			} 
			return prefsKeeper;
		}
	}
	
	#endregion
	public void SetGlobalEnemyAnimationSpeed(float newEnemySpeed, bool slowedDownByPerk)
	{
		// The flag decides which of the two multipliers changes; the other keeps its value.
		if(slowedDownByPerk) {
			globalEnemyPerkSlowdown = newEnemySpeed;
		} else {
			globalEnemySlowdown = newEnemySpeed;
		}
	}
	
	/// <summary>
	/// Resets to initial player spawn position
	/// </summary>
	public void ResetToInitialPlayerSpawnPosition() {
		// Each pass i writes initial position i into items i onward, so the last write to item j
		// comes from pass j. With three items: pass 0 sets all to p0, pass 1 sets items 1 and 2 to
		// p1, pass 2 sets item 2 to p2, which gives p0, p1, p2. The positions list must be at
		// least as long as Items.
		for(int i = 0; i < playerSpawnPositions.Items.Count; i++) {
			for(int j = i; j < playerSpawnPositions.Items.Count; j++) {
				playerSpawnPositions.Items[j].transform.position = initialPlayerSpawnPositions[i];
			}
		}
	}

	/// <summary>
	/// With the phone open the on-screen buttons are hidden and the focused button is marked
	/// selected, presumably for hardware controls; OnPhoneSlidClose reverses both.
	/// </summary>
	public void OnPhoneSlidOpen(object sender, EventArgs ea) {
		SetControlButtonsActive(false);
		if(Button.focusedButton) {
			Button.focusedButton.Selected = true;
		}
	}

	public void OnPhoneSlidClose(object sender, EventArgs ea) {
		SetControlButtonsActive(true);
		if(Button.focusedButton) {
			Button.focusedButton.Selected = false;
		}
	}
	
	/// <summary>
	/// Pause handling is left entirely to the current game mode.
	/// </summary>
	public void OnButtonPausePressed(object sender, EventArgs ea) {
		eventsHandler.OnButtonPausePressed(sender, ea);
	}
	
	/// <summary>
	/// Run as a coroutine by Unity on pause or resume, this only yields one frame and has no other
	/// effect.
	/// </summary>
	IEnumerator OnApplicationPause(bool pause) {
		yield return null;
	}
	
	// Update is invoked by the Unity runtime once per frame.
	void Update() {
 		#region weapon switching -- for debug purposes
		// Called every frame with true, while Awake calls it with false.
		ConditionalCompile.SetScreenOrientation(true);
		// Editor-only shortcuts: each key switches the local character. The ] key instead triggers
		// the perk as if its button were pressed.
		if(Application.isEditor) {
			if(Input.GetKeyDown("1")) {
				playerController.ChangeWeaponLocal (PlayerType.CharacterType.Knight);
			} else if(Input.GetKeyDown("2")) {
				playerController.ChangeWeaponLocal (PlayerType.CharacterType.Gnome);
			} else if(Input.GetKeyDown("3")) {
				playerController.ChangeWeaponLocal (PlayerType.CharacterType.Mage);
			} else if(Input.GetKeyDown("4")) {
				playerController.ChangeWeaponLocal (PlayerType.CharacterType.Archer);
			} else if(Input.GetKeyDown("5")) {
				playerController.ChangeWeaponLocal (PlayerType.CharacterType.Cyclops);
			} else if(Input.GetKeyDown("6")) {
				playerController.ChangeWeaponLocal ( PlayerType.CharacterType.NinjaKitty );
			} else if(Input.GetKeyDown("7")) {
				playerController.ChangeWeaponLocal ( PlayerType.CharacterType.Dragon );
			} else if(Input.GetKeyDown("8")) {
				playerController.ChangeWeaponLocal ( PlayerType.CharacterType.Monkey );
			} else if(Input.GetKeyDown("9")) {
				playerController.ChangeWeaponLocal ( PlayerType.CharacterType.Unicorn );
			} else if(Input.GetKeyDown("0")) {
				playerController.ChangeWeaponLocal ( PlayerType.CharacterType.Zombie );
			} else if(Input.GetKeyDown("-")) {
				playerController.ChangeWeaponLocal ( PlayerType.CharacterType.Grizzly );
			} else if(Input.GetKeyDown("=")) {
				playerController.ChangeWeaponLocal ( PlayerType.CharacterType.Bird );
			} else if(Input.GetKeyDown("`")) {
				playerController.ChangeWeaponLocal ( PlayerType.CharacterType.Frog );
			} else if(Input.GetKeyDown(KeyCode.Backspace)) {
				playerController.ChangeWeaponLocal ( PlayerType.CharacterType.RainbowMan );
			} else if(Input.GetKeyDown(KeyCode.F1)) {
				playerController.ChangeWeaponLocal ( PlayerType.CharacterType.Bull );
			} else if(Input.GetKeyDown("]")) {
				OnButtonUsePerkPressed(this, EventArgs.Empty);
			} else if(Input.GetKeyDown("[")) {
				playerController.ChangeWeaponLocal ( PlayerType.CharacterType.PumpKing );
			} else if(Input.GetKeyDown("\\")) {
				playerController.ChangeWeaponLocal ( PlayerType.CharacterType.Panda );
			} else if(Input.GetKeyDown("'")) {
				playerController.ChangeWeaponLocal ( PlayerType.CharacterType.Yeti );
			}
		}
		#endregion
	}
	
	
	#region Perks
	/// <summary>
	/// The slowdown fires only when the pause menu is closed, the player can act, the global-slow
	/// perk is active and more than ten seconds have passed. For example, used at 20 s, it can fire
	/// again only after 30 s. The coroutine is started by name and the time is recorded after the
	/// speed change.
	/// </summary>
	public void OnButtonUsePerkPressed(object sender, EventArgs ea) {
		if(!InPauseMenu 
		   && playerController.controllable 
		   && playerController.ActivePerk[(int)PlayerController.PerkNameType.Perk3GlobalSlow]
		   && Time.time - LastSlowDownTime > 10f) {

			Handler.ChangeGameSpeed(5f, 0.5f, 
				true, playerController.PlayerID);
			
			StartCoroutine("DisplayPerkButtonWhenSlowdownIsAvailableAgain");
			lastSlowDownTime = Time.time;
		}
	}
	
	/// <summary>
	/// Needs Awake to have created the list; duplicates are not filtered.
	/// </summary>
	public void RegisterPortals(Portal portal) {
		portals.Add(portal);
	}
	
	/// <summary>
	/// Replaces any previously registered instance.
	/// </summary>
	public void RegisterDracula(Dracula dracula) {
		this.dracula = dracula;
	}
	
	/// <summary>
	/// Shows the perk button again once the cooldown ends, but only if the game is not paused and
	/// the perk is still active. WaitForSeconds counts scaled time, so the wait runs longer in real
	/// time while Time.timeScale is below 1.
	/// </summary>
	public IEnumerator DisplayPerkButtonWhenSlowdownIsAvailableAgain() {
		yield return new WaitForSeconds(10f);
		if(!InPauseMenu
		   && playerController.ActivePerk[(int)PlayerController.PerkNameType.Perk3GlobalSlow]) {
			inputController.SetPerkButtonActive(true);
		}
	}
	#endregion
	
	#region Perk FSM callers

	/// <summary>
	/// Applies the same percentage to every enemy in the Instantiator's active list at the time of
	/// the call.
	/// </summary>
	public void SetAllEnemiesToSpeedPercent (float movementPercent) {
		foreach(EnemyModel em in Instantiator.Instance.activeEnemies) {
			em.SetEnemySpeedTo (movementPercent);
		}
	}
	#endregion

	public Vector3 GetRndSpawnPosition() {
		// Random.Range with integers excludes the upper bound, so the index falls between 0 and
		// Count minus 1.
		int rnd = UnityEngine.Random.Range(0, playerSpawnPositions.Items.Count);
		return playerSpawnPositions[rnd].transform.position;
	}
	#region ShopItems
	/// <summary>
	/// Uses the character's stored level, which GetCharacterLevel defaults to 0.
	/// </summary>
	public float GetPropertyValue(PlayerType.CharacterType aCharacterType, int aPropertyIndex) {
		return GetPropertyValue(aCharacterType, aPropertyIndex, GetCharacterLevel(aCharacterType));
	}

	public float GetPropertyValue(PlayerType.CharacterType aCharacterType, int aPropertyIndex, int characterLevel) {
		// The order check only logs an error; the lookups below still use the index.
		if(pauseMenuController.characterUpgradeMenus[(int)aCharacterType].playerType != 
		   aCharacterType) {
			DebugMuffin.LogError("upgrade menus are not ordered in the objectPool");
		}

		// characterLevel must be a valid index into percentActiveByLevel.
		float percentAtLevel = pauseMenuController.characterUpgradeMenus[(int)aCharacterType].
			propertyValues[aPropertyIndex].
			percentActiveByLevel[characterLevel];
		//So that 100% = maxLevel
		float minPercent = pauseMenuController.characterUpgradeMenus[(int)aCharacterType].
			propertyValues[aPropertyIndex].percentActiveByLevel[0];
		float maxPercent = pauseMenuController.characterUpgradeMenus[(int)aCharacterType].
			propertyValues[aPropertyIndex].
			percentActiveByLevel[
				pauseMenuController.characterUpgradeMenus[(int)aCharacterType].
				propertyValues[aPropertyIndex].
				percentActiveByLevel.Length - 1
				];

		float minValue = pauseMenuController.characterUpgradeMenus[(int)aCharacterType].
			minMaxValuesPerProperty[aPropertyIndex].
			minValue;

		float maxValue = pauseMenuController.characterUpgradeMenus[(int)aCharacterType].
			minMaxValuesPerProperty[aPropertyIndex].
			maxValue;
		
		// Maps the level's percent linearly from the range between the curve's first and last
		// entries onto minValue..maxValue. Example: percents [0, 50, 100], level 1, min 2 and max
		// 6 give 2 + 50 * 4 / 100 = 4, so the last level always yields maxValue.
		float aPropertyValue = minValue + (percentAtLevel - minPercent) * (maxValue - minValue)/(maxPercent - minPercent );

		return aPropertyValue;
	}
	

	
	public int GetCharacterLevel(PlayerType.CharacterType charType) {
		// Levels are stored under the character type's enum name, with 0 when nothing is stored.
		return PrefKeeper.GetValueCSPM<int>(charType.ToString(), 0);
	}

	#endregion

	#region public UI stuff
	public void UpdateBossHealthBar(float healthPercent) {
		// Skipped when no boss bar is wired in the scene.
		if(BossHealthBar) {
			BossHealthBar.UpdateProgressBar(healthPercent);
		}
	}
	
	/// <summary>
	/// The checks are spread over separate frames with a yield between each. The kill counter is
	/// cleared only after all three have run, so each check sees the kills from this life.
	/// </summary>
	public IEnumerator PlayerAchievementChecks(PlayerType currentPlayerType){
		
		yield return null;
		
		//check for player Death acheivements
		AchievementManager.PlayerKillLoadingTipsUpdate(currentPlayerType);
		yield return null;
		
		//check how many Enemies killed in THIS life and compare it with the average
		AchievementManager.AchCharacterKillCheck(currentPlayerType);
		yield return null;
		
		//check for usage acheivements
		AchievementManager.PlayerUsedLoadingTipsUpdate(currentPlayerType);
		
		
		//restart the achievement counters ( only for death related )
		//RESTART ONLY after we are done checking
		currentPlayerType.STATS_KILL_COUNT = 0;	
	}
	
	public void ShowGamePlayGUI(bool aValue) {
		
		// The perk button's grandparent is used as the root of the gameplay controls, so every
		// control under it is shown or hidden together.
		inputController.buttonPerk.parent.parent.gameObject.SetActive(aValue);
		if(aValue) {
			
			// yes,  all this are static, but for editor reasons we keep in a persistent GO
			inputController.SetPerkButtonActive(false);
			Handler.ShowGUI();
			Handler.ResetInGameMuffinCount();
			Handler.UpdateInGameMuffinCount();
			inputController.SetPerkButtonActive(playerController.ActivePerk[(int)PlayerController.PerkNameType.Perk3GlobalSlow]);
			inputController.InitUI();
			inputController.PlayerControllerRef = playerController;
			inGameMessageTextCentered.gameObject.SetActive(false);
			
			UpdateExtraLivesUI(playerController.ExtraLifesAvailable);
			
		
			// either we have perk3,4 or not, in handlers the perk4perk3 wont be available
			if(rageModeEnabled)
				RageProgressBar.transform.parent.gameObject.SetActive(true);
			else
				RageProgressBar.transform.parent.gameObject.SetActive(false);
			
			// The boss bar is hidden by default and shown again below only when a lava boss is
			// registered.
			if(BossHealthBar) {
				BossHealthBar.transform.parent.gameObject.SetActive(false);
			}
			if(Diablo) {
				BossHealthBar.transform.parent.gameObject.SetActive(true);
			}
			
		}
		// Notification text is hidden whether the GUI is being shown or hidden.
		textMultiplayerNotifications.gameObject.SetActive(false);
	}

	/// <summary>
	/// Toggles the five on-screen control buttons together.
	/// </summary>
	public void SetControlButtonsActive(bool value) {
		inputController.buttonLeft.gameObject.SetActive(value);
		inputController.buttonAttack.gameObject.SetActive(value);
		inputController.buttonRight.gameObject.SetActive(value);
		inputController.buttonJump.gameObject.SetActive(value);
		inputController.buttonPause.gameObject.SetActive(value);
	}
	
	public void ShowBossHealthBar() {
		// Shows the bar full, but only when a lava boss is registered.
		if(lavaBoss) {
			BossHealthBar.transform.parent.gameObject.SetActive(true);
			BossHealthBar.UpdateProgressBar(1f);
		}
	}
	
	/// <summary>
	/// Animates out only those of the first three icons that are currently active, without sound.
	/// </summary>
	public void HideAllExtraLives() {
		for(int i = 0; i < 3; i++) {
			if(playerLivesUI[i].activeInHierarchy) {
				StartCoroutine(HideExtraLife(i, false));
			}
		}
	}
	#endregion
	
		#region RageAndCooldown
	 	/// <summary>
	 	/// Shows one icon more than the extra-life count, so 2 lives means three icons. On a
	 	/// one-step drop, such as 2 to 1 or 1 to 0, the lost icon shrinks with a sound. Any other
	 	/// arrival at 0, including negative or unexpected counts, hides all icons at once.
	 	/// </summary>
	 	public void UpdateExtraLivesUI(int extraLives) {
		switch(extraLives) {
	    	case 2:
				playerLivesUI[0].SetActive(true);
				playerLivesUI[1].SetActive(true);
				playerLivesUI[2].SetActive(true);
				// Stopping the named hide tween and resetting the scale undoes any shrink still
				// running, so icons that come back are not left scaled down.
				iTween.StopByName(playerLivesUI[0], "hideExtraLife");
				iTween.StopByName(playerLivesUI[1], "hideExtraLife");
				iTween.StopByName(playerLivesUI[2], "hideExtraLife");
				playerLivesUI[0].transform.localScale = new Vector3(extraLivesInitialScale, extraLivesInitialScale, extraLivesInitialScale);
				playerLivesUI[1].transform.localScale = new Vector3(extraLivesInitialScale, extraLivesInitialScale, extraLivesInitialScale);
				playerLivesUI[2].transform.localScale = new Vector3(extraLivesInitialScale, extraLivesInitialScale, extraLivesInitialScale);
				currentExtraLivesToShow = 2;
			break;
			case 1:
				// Only a drop from exactly two animates; from any other previous state the third
				// icon is simply turned off.
				if(currentExtraLivesToShow == 2) {
					StartCoroutine(HideExtraLife(2, true));
				} else {
					playerLivesUI[2].SetActive(false);
				}				
				playerLivesUI[0].SetActive(true);
				playerLivesUI[1].SetActive(true);
				iTween.StopByName(playerLivesUI[0], "hideExtraLife");
				iTween.StopByName(playerLivesUI[1], "hideExtraLife");
				playerLivesUI[0].transform.localScale = new Vector3(extraLivesInitialScale, extraLivesInitialScale, extraLivesInitialScale);
				playerLivesUI[1].transform.localScale = new Vector3(extraLivesInitialScale, extraLivesInitialScale, extraLivesInitialScale);
				currentExtraLivesToShow = 1;
			break;
			default:
                // Coming from one life, icon 1 shrinks away and icon 0 stays; from 2 or from the
                // initial -1, every icon is turned off without animation.
                if (currentExtraLivesToShow == 1) {
					StartCoroutine(HideExtraLife(1, true));
					playerLivesUI[0].SetActive(true);
					playerLivesUI[2].SetActive(false);
					iTween.StopByName(playerLivesUI[0], "hideExtraLife");
					playerLivesUI[0].transform.localScale = new Vector3(extraLivesInitialScale, extraLivesInitialScale, extraLivesInitialScale);
				} else {
					playerLivesUI[0].SetActive(false);
					playerLivesUI[1].SetActive(false);				
					playerLivesUI[2].SetActive(false);
				}
				currentExtraLivesToShow = 0;
			break;
		}
	}
	
    public void CheckIfBullUnlocked(int totalMuffinsGathered)
    {
        // Rage mode turns on whenever the total meets the Bull's requirement outside demo mode.
        // The bar setup runs only on an exact match: with a requirement of 500, a total of 500
        // resets the kill count and shows an empty bar, while 501 only sets the flag.
        if (totalMuffinsGathered >= pauseMenuController.characterUpgradeMenus[(int)PlayerType.CharacterType.Bull].muffinsRequiredToUnlock && !GConst.DemoModeCharacters)
        {
            if (totalMuffinsGathered == pauseMenuController.characterUpgradeMenus[(int)PlayerType.CharacterType.Bull].muffinsRequiredToUnlock)
            {
                //notify the player that we unlocked the RageBar if he went above it's muffin requirement with this playthrough
                RageProgressBar.transform.parent.gameObject.SetActive(true);
                RageProgressBar.Init();
                Handler.KillCount = 0;
                RageProgressBar.UpdateProgressBar(0f);
            }
            rageModeEnabled = true;
        }

    }

    #endregion
	
	#region sound_and_pause_tools
	
	/// <summary>
	/// Stopping by name works because CountDownAndStartGame starts RealTimePause by its string
	/// name.
	/// </summary>
	public void ResumeGameFromPause() {
		StopCoroutine("RealTimePause");
		ResumeGamePrepare();
	}

	private  IEnumerator RealTimePause(float amount) {
		float destinationTime = Time.realtimeSinceStartup + amount;
		// Uses real time since startup, so the wait still advances when Time.timeScale is zero.
		while(Time.realtimeSinceStartup <= destinationTime) {
			yield return null;
		}
	}
				
	private void ResumeGamePrepare() {
		// Control is removed here; the game mode's OnResumeGamePrepare, called below, handles what
		// comes next.
		playerController.controllable = false;
		// Stopping the fade first keeps two fade coroutines from running at once.
		Instance.musicManager.StopCoroutine("FadeGameplayMusic");
		Instance.musicManager.StartCoroutine("FadeGameplayMusic", true);
		Handler.OnResumeGamePrepare();
	}

	public void ShowWaitingMessage() {
		popUpSystem.ShowStatusMessage(Language.Instance.GetText("WAITING_FOR_PLAYERS"));
	}

	/// <summary>
	/// Hides the status popup, then shows 3, 2 and 1 for one real second each, hides the text and
	/// lets the game mode restore the time scale.
	/// </summary>
	public IEnumerator CountDownAndStartGame() {		
		DebugConsole.Log("Counting Down and Starting Game");
		popUpSystem.HideStatusMessage(false);
        inGameMessageTextCentered.gameObject.SetActive(true);
		int i = 3;
		while(i > 0) {
			inGameMessageTextCentered.SetText(i.ToString(), true);
			yield return StartCoroutine("RealTimePause", 1f);
			i--;
		}
		inGameMessageTextCentered.gameObject.SetActive(false);
		Handler.OnRestoreTimeScale();
	}

	private IEnumerator HideExtraLife(int lifeIndex, bool playSound) {
		// The tween is named "hideExtraLife" so UpdateExtraLivesUI can stop it if the icon comes
		// back.
		playerLivesUI[lifeIndex].ScaleTo(Vector3.zero,
			0.5f, 0f, EaseType.easeInElastic, "hideExtraLife");
		// The sound plays 0.3 s in and the icon is deactivated at 0.5 s, matching the tween's
		// length; both waits use scaled time.
		yield return new WaitForSeconds(0.3f);
		
        if (playSound)
        {
            AudioUtils.PlayClipAtPoint(soundPop, transform.position);
        }
		
		yield return new WaitForSeconds(0.2f);
		
		playerLivesUI[lifeIndex].SetActive(false);
	}

	#endregion
	
	public bool InPauseMenu {
		get {
			// The pause menu counts as open exactly when its camera is enabled.
			return pauseMenuController.pauseCamera.enabled;
		}
	}

	internal void SetEnableCharCardsInBackground( bool cardsEnabled, CharacterCard except) {
		// Sets every card's slot button except the one passed in; passing null changes them all.
		foreach(CharacterCard card in pauseMenuController.characterUpgradeMenus.Items) {
			if(card != except) {
				card.buttonSlot.enabled = cardsEnabled;
			}
		}
	}

	public void InitializePlayerSpawnPositions(Transform playerSpawnPointsPool) {
		// The pool is built from the given transform, and each item's position is copied in pool
		// order as the reference for later resets.
		playerSpawnPositions = new ObjectPool<Transform>(playerSpawnPointsPool);
		initialPlayerSpawnPositions = new List<Vector3>();
		
		foreach(Transform p in playerSpawnPositions.Items) {
			initialPlayerSpawnPositions.Add(p.position);
		}
	}
	}
