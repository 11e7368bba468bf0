/*
 * The main menu's scene controller: it holds the menu's buttons, text meshes, popups, marker
 * transforms and prefabs, along with state flags for the local, Steam and Ouya purchase flows. It
 * also listens for Ouya product-list and purchase callbacks. Other code reaches it through the
 * lazily cached static Instance. Each frame it reapplies screen orientation and polls joystick
 * input. Picking a language reloads the texts, relabels the language button, closes the language
 * panel and reopens the options menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ManagedSteam.SteamTypes;

public partial class MainMenuView : MonoBehaviour, OuyaSDK.IGetProductsListener, OuyaSDK.IPurchaseListener
{
	public GameObject NGUICamera;
	
	public CustomizeControlsMenu customizeControlsMenu;
	
	public Texture2D cursorTexture;
	
	public LoadAssetBundles assetLoader;
	
	public GUITexture mouseCursorPrefab;
	
	public GameObject koreanRatingSignPrefab;
	
	public LoadingScreen loadingScreen;
	
	public LoadingScreen loadingScreenFriends;
	
	public GameObject knightRed;
	
	public GameObject knightBlue;
	
	public GameObject muffinLarge;
	
	public PopUpWithConfirmButtons popupWithDescriptionAndConfirmButtons;
	
	public Transform loadingScreenPos;
	
	public Transform loadingScreenPosOpenfeint;
	
	public Transform knightRedPosMainEnd;
	
	public Transform knightRedPosMainEndOpenfeint;
	
	public Transform knightRedPosOutside;
	
	public Transform knightRedPosMulti;
	
	public Transform knightRedPosMultiOpenfeint;
	
	public Transform knightBluePosOutside;
	
	public Transform knightBluePosMulti;
	
	public Transform knightBluePosMultiOpenfeint;
	
	public GameObject iCloudSyncIcon;
	
	public Transform logoMuffinKnight;
	
	public GameObject logoMuffinKnightChinesePrefab;
	
	public Transform muffinPosMain;
	
	public Transform muffinPosMulti;
	
	public Transform muffinPosOutside;
	
	public SliderMenu slidingMenuMultiplayer;
	
	public SliderMenu slidingMenuGameCenter;
	
	public SliderMenu slidingMenuExtras;
	
	public Transform slidingMenuExtrasGFPosition;

	/// <summary>
	/// Private and non-public, so Unity does not serialize it; it keeps its default until code in
	/// this class sets it.
	/// </summary>
	Vector3 slidingMenuExtrasInitialPosition;

	public Button buttonSinglePlayer;
	
	public Button buttonMultiplayer;
	
	public Button buttonOptions;
	
	public Button buttonOptionsTopRight;
	
	public Button buttonOptionsTopLeft;
	
	public Button buttonOptionsLowerRight;
	
	public Button buttonAchievements;
	
	public Button buttonLeaderboards;
	
	public Button buttonNearMe;
	
	public Button buttonMoreGamesChinaMobile;
	
	public Button buttonTheApps;
	
	public Button buttonGetFullGame;
	
	public Button buttonGameCenter;
	
	public PopUpScreenshotsLevels popupBuyAllLevelsPrefab;
	
	public PopUpScreenshotsLevels popupBuyAllLevelsOuyaPrefab;
	
	public PopUpScreenshotsLevels popupBuyAllLevelsAmazonPrefab;
	
	public PopUpScreenshotsLevels popupBuyFullGameWindowsPrefab;
	
	public Button buttonMultiplayerOnline;
	
	public Button buttonOtherPlayerLevel;
	
	public Button buttonOtherPlayerLevelSTEAM;
	
	public Button buttonMultiplayerLocal;
	
	public Button buttonLocalVersus;
	
	public Button buttonLocalCoop;
	
	public Button buttonBackLocalModeMenu;
	
	public Button buttonOnlineVersus;
	
	public Button buttonOnlineCoop;
	
	public Button buttonBackOnlineModeMenu;
	
	public Button buttonSteamVersus;
	
	public Button buttonSteamCoop;
	
	public Button buttonBackSteamModeMenu;
	
	public GameObject mainMenuLowerBar;
	
	public Transform logoPositionAndroid;
	
	public Button buttonBackOptions;
	
	public Button buttonCredits;
	
	public Button buttonSoundToggle;
	
	public Button buttonMusicToggle;
	
	public Button buttonRestorePurchases;
	
	public Button buttonPurchaseFullVersionKorean;
	
	public Button buttonBluetoothHelp;
	
	public Button buttonLanguage;
	
	public Button buttonBackLanguages;
	
	public LanguageButton[] languageButtons;
	
	public GameObject notificationBadgePlayHaven;
	
	public TextMesh notificationTextPlayHaven;
	
	public TextMesh textNumberPlayerSlot;
	
	public Button buttonBluetoothToggle;
	
	public Button buttonBluetoothHelpBack;
	
	public Button buttonJoystickUpToggle;
	
	public Button buttonJoystickUpToggleMac;
	
	public Button buttonVfxToggle;
	
	public Button buttonCustomizeButtonPositions;
	
	public Button buttonCharacterSlots;
	
	public Button buttonBackCharacterSlots;
	
	public Button buttonBackPlayerModes;

	public Button buttonBackCredits;

	public Camera buttonPostionCamera;

	public Button buttonResetButtonPositions;

	public Button buttonBackButtonPositions;
	
	public Button buttonBackMoga;
	
	public Button buttonBackMogaPro;
	
	public Button buttonBackLevelSelect;
	
	public Button buttonPlayLevelSelect;
	
	public Button buttonGCFindMatch;
	
	public GameObject checkmarkAcceptMultiplayerMatches;
	
	public TextMesh textAcceptMultiplayerMatches;
	
	public GameObject checkmarkLoadingAnimation;
	
	public Button buttonBackLevelSelectWL;
	
	public Button buttonPlayLevelSelectWL;
	
	public Button buttonPlayLevelSelectGC;
	
	public Button buttonBackLevelSelectGC;
	
	public Button buttonJoin;
	
	public Button buttonCreateWifiServer;
	
	public Button buttonBackLocalMultiplayer;
	
	public Button buttonJoinSteam;
	
	public Button buttonCreateSteamServer;
	
	public Button buttonBackSteamMultiplayer;
	
	public Button buttonBackLevelSelectSTEAM;
	
	public Button buttonPlayLevelSelectSTEAM;
	
	public Button butonAboutMultiplyer;
	
	public Button buttonBackMultiplayerHelp;
	
	public Button buttonManualConnect;
	
	public Button buttonManualConnectEstablishConnection;
	
	public TextMesh textManualConnectMessage;
	
	public Button buttonBackLobby;
	
	public Button buttonBackSTEAMLobby;
	
	public Button buttonAwesomeGames;
	
	public TextMesh textAwesomeGames;
	
	public Button buttonBackAwesomeGames;
	
	public Button buttonPredators;
	
	public Button buttonAVP;
	
	public Button buttonGB;

	public Button buttonPocketRPG;

	public Button buttonMoreGames;

	public Button buttonYouTube;

	public Button buttonFacebook;

	public Button buttonTwitter;
	
	public Button buttonQuit;

    public Button UnauthorizedUserMsg;
    
    public PopUpWindow popUpWindow;
	
	public PopUpStatusWindow popupStatusMessage;
	
	public PopUpWithConfirmButtons popupSignIntoFacebook;
	
	public PopUpWithConfirmButtons popupQuit;
	
	public Transform characterSlotsPool;
	
	/// <summary>
	/// Not serialized, so it stays null until code in this class creates the pool.
	/// </summary>
	ObjectPool<Button> characterSlots;
	
	public Transform playerModesPool;
	
	ObjectPool<Button> playerModes;
	
	public UIScrollList levelSelectScrollList;
	
	public UIScrollList levelSelectScrollListWL;
	
	public UIScrollList levelSelectScrollListGC;
	
	public UIScrollList levelSelectScrollListSTEAM;
	
	public TextField textFieldIp;
	
	public MusicManager musicManager;
	
	public Transform hostButtonsPool;
	
	public ObjectPool<HostButton> hostArray;
	
	public Transform hostButtonPoolSteam;
	
	public ObjectPool<SteamHostButton> hostArraySteam;
	
	public TextMesh purchaseStatusMessage;
	
	public Button buttonPurchaseFinish;
	
	public TextMesh textCurrentLanguage;
	
	public TextMesh textMeshSearchingForServers;
	
	public TextMesh textMeshSearchingForServersSTEAM;
	
	public TextMesh textMeshNetworkRelatedMessages;
	
	public TextMesh textMeshMultiplayerStatus;
	
	public TextMesh textMeshLevelName;
	
	public TextMesh textMeshLevelInfo;
	
	public TextMesh textMeshLevelInfoWL;
	
	public TextMesh textMeshLevelInfoGC;
	
	public TextMesh textMeshPlayerInfoGC;
	
	public TextMesh textMeshServerInfoGC;
	
	public TextMesh textMeshLevelInfoSTEAM;
	
	public TextMesh textMeshPlayerInfoSTEAM;
	
	public TextMesh textMeshServerInfoSTEAM;
	
	public GameObject levelPreviewSTEAMParent;
	
	public TextMesh textRennetixCredits;
	
	public TextMesh textServerIP;
	
	public TextMesh textEnterServerIP;
	
	public TextMesh textLevelXpMultiplier;
	
	public AudioClip soundPop;
	
	public AudioClip soundUnlock;
	
	public AudioClip soundFairydust;
	
	public Material[] levelMaterials;
	
	public Material levelLockMaterial;
	
	public Material starFullMaterial;
	
	public Material starEmptyMaterial;
	
	public TextMesh inGameMessageTextCentered;
	
	public TextMesh buyPointsMenuCurrentPoints;
	
	public GameObject qualityOptionsParent;
	
	public Button qualityLowButton;
	
	public Button qualityMediumButton;
	
	public Button qualityHighButton;
	
	public GameObject steamMultiOptionsParent;
	
	public Button multiPublicButton;
	
	public Button multiFriendsButton;
	
	public GameObject confirmGraphicsSettingsParent;
	
	public Button confirmGraphicsYES;
	
	public Button confirmGraqphicsNO;
	
	GameObject logoMuffinKnightChinese;

	MeshRenderer checkmarkSoundFx;

	MeshRenderer checkmarkMusic;
	
	MeshRenderer checkmarkVoiceFx;
	
	MeshRenderer checkmarkJoystickUp;
	
	MeshRenderer checkmarkJoystickUpMac;
	
	MeshRenderer checkmarkBluetoothArcade;
	
	PopUpScreenshotsLevels popupBuyAllLevels;
	
	GUITexture mouseCursor;
	
	/// <summary>
	/// Static, so one value is shared by all instances and keeps its value across scene loads for
	/// as long as the domain lives.
	/// </summary>
	public static bool google_billing_supported = false;
	
	/// <summary>
	/// Has no initializer, so it is null until assigned; it is keyed first by an int, then by a
	/// string.
	/// </summary>
	Dictionary<int, Dictionary<string, int>> friendsScores;
	
	/// <summary>
	/// Backing cache for Instance; it stays null until the first successful lookup.
	/// </summary>
	static MainMenuView singleInstance = null;
	
	public static MainMenuView Instance
	{
		
		get
		{
			// Unity's overloaded == treats a destroyed component as null, so a destroyed menu
			// triggers a fresh scene search instead of returning a dead reference. If no
			// MainMenuView exists, this returns null and the search runs again on every access.
			if (singleInstance == null)
			singleInstance = (MainMenuView)FindObjectOfType(typeof(MainMenuView));
			
			return singleInstance;
		}
	}
	
	DraggButton[] draggButtons;
	
	DraggButton[] DraggButtons
	{
		
		get
		{
			// FindObjectsOfType returns an empty array rather than null when nothing matches, so
			// the search runs only once. DraggButtons created after the first access never appear
			// in the cached array.
			if (draggButtons == null)
			draggButtons = (DraggButton[])FindObjectsOfType(typeof(DraggButton));
			
			return draggButtons;
		}
	}
	
	SteamID lobbyInvitedToID;
	
	bool shouldCheckIfDemo = true;
	
	bool lobbyRecreated = false;
	
	bool autoInvite = false;
	
	bool lobbyIdReceivedRejoin;
	
	bool lobbyIdReceivedAck;
	
	/// <summary>
	/// Public, so a value set in the inspector overrides this default of 1.
	/// </summary>
	public int maxNetworkPlayers = 1;
	
	
	int newGraphics = 0;
	
	int oldGraphics = 0;
	
	float receivedScrollPos;
	
	bool showingMatchMakingLoadingAnimation;
	
	Renderer otherPlayerLevelRenderer;
	
	bool findMatchPressed = false;
	
	bool isProgrammaticRequest = false;
	
	public Button buttonBuyPoints5;
	
	public Button buttonBuyPoints15;
	
	public Button buttonBuyPoints25;
	
	public Button buttonBuyPoints50;
	
	public Button buttonBuyPoints100;
	
	public GameObject groupBuyPointsMenu;
	
	public Button buttonBackFromBuyPointsMenu;
	
	public Button buttonForceUnlockLevel;
	
	public Button buttonBuyMorePoints;
	
	public TextMesh availablePoints;
	
	/// <summary>
	/// These five point amounts (5, 15, 25, 50, 100) share their numbers with the buttonBuyPoints
	/// fields above. Being const, they are baked in at compile time and cannot be changed from the
	/// inspector.
	/// </summary>
	const int product1Points = 5;
	
	const int product2Points = 15;
	
	const int product3Points = 25;
	
	const int product4Points = 50;
	
	const int product5Points = 100;

	int selectedLevel;

	/// <summary>
	/// Starts as MORE_LEVELS until code in this class assigns another request type.
	/// </summary>
	OuyaRequestType ouyaRequestType = OuyaRequestType.MORE_LEVELS;
	
	List<OuyaSDK.Product> ouyaProductsToBuy;

	bool serverInitialized = false;
	
	LanBroadcastService lanBroadcastService;
	
	NetworkView netView;
	
	/// <summary>
	/// As a const, the port cannot be changed at runtime or from the inspector.
	/// </summary>
	const int LISTEN_PORT = 25000;
	
	const bool USE_NAT = false;
	
	List<HostInfo> hostInfoMessagesReceived;
	
	HostInfo serverConnectedToInfo;
	
	bool mustPollHostList = false;
	
	bool waitingUntilClientReceivesServerPlayerType = false;
	
	bool invitedToPlay = false;
	
	bool initiatedOnlineMultiplayer = false;
	
	bool serverDecided = false;
	
	/// <summary>
	/// These four limits are compile-time constants; the Steam lobby creation limit (20.0) is five
	/// times the general connection limit (4.0).
	/// </summary>
	const float CONNECTION_TIMEOUT_LIMIT = 4.0f;
	
	const float STEAM_LOBBY_CREATE_TIMEOUT_LIMIT = 20.0f;
	
	const float SERVER_SLOT_TIMEOUT_LIMIT = 0.9f;
	
	const float HOST_LIST_REFRESH_RATE = 0.1f;
	
	const string GAME_NAME = "Muffin Knight";
	
	double connectionTime;
	
	bool isOnlineServer = false;
	
	bool sentDevicePerformance = false;
	
	int otherDevicePerformance = -1;
	
	bool otherEnteredMainMenu = false;
	
	bool showLevelSelect = false;
	
	bool otherEnteredMainMenuAck = false;
	
	bool levelsReceivedFromPeerAck;
	
	bool levelsReceivedFromPeer = false;
	
	bool showLevelSelectAck = false;
	
    bool waitingForMusicRestart = false;

	bool isGCInterface = false;

    bool inPrepareToEnterLevelSelectSTEAM = false;
	
	/// <summary>
	/// Created at field initialization, so it is never null when first read.
	/// </summary>
	private PopUpMessageWithConfirmButtons popUpMessage = new PopUpMessageWithConfirmButtons();
	
	/// <summary>
	/// Holds the default label "Unlock" until code in this class replaces it.
	/// </summary>
	private string textUnlockAllLevelsPrice = "Unlock";
	
	/// <summary>
	/// Both lists start empty rather than null, so code can add to them or iterate them before any
	/// Ouya callback arrives.
	/// </summary>
	List<OuyaSDK.Product> ouya_products = new List<OuyaSDK.Product>();
	
	List<OuyaSDK.Receipt> m_receipts = new List<OuyaSDK.Receipt>();

	/// <summary>
	/// Runs every frame. It reapplies orientation with true, then refreshes the polled joystick
	/// state, so both calls cost time on every frame the menu is active.
	/// </summary>
	void Update()
	{
		ConditionalCompile.SetScreenOrientation(true);
		
		InputPoller.UpdateJoystickState();
	}
	
	GameObject LogoMuffinKnightChinese
	{
		get
		{
			// The implicit bool conversion on a Unity object is false for both null and destroyed
			// objects, so a destroyed logo is instantiated again on the next access.
			if (logoMuffinKnightChinese)
			return logoMuffinKnightChinese;
			
			// When no prefab is assigned, nothing is created and the getter returns null on every
			// access.
			if (logoMuffinKnightChinesePrefab)
			logoMuffinKnightChinese = (GameObject)Instantiate(logoMuffinKnightChinesePrefab);
			
			return logoMuffinKnightChinese;
		}
	}
	
	/// <summary>
	/// Starts at -1, below any zero-based level index.
	/// </summary>
	int maxLevelUnlocked = -1;
	
	OuyaSDK.Product moreLevelsOuyaProduct;
	
	/// <summary>
	/// The `as` cast yields null for any sender that is not a LanguageButton. In that case the
	/// language stays unchanged, but the panel still closes and the options menu still reopens.
	/// </summary>
	public void OnButtonLanguageClicked(object sender, EventArgs ea)
	{
		LanguageButton languageButton = sender as LanguageButton;
		
		if (languageButton)
		{
			
			Language.Instance.LoadLanguage(languageButton.language);
			
			// The label comes from a lookup keyed by the enum name in upper case. For example,
			// SystemLanguage.English gives "English", then "ENGLISH", and that key is passed to
			// GetText. Reading CurrentLanguage after LoadLanguage means the label reflects the
			// newly loaded language.
			buttonLanguage.buttonText.SetText(Language.Instance.GetText(Language.Instance.CurrentLanguage.ToString().ToUpper()), true);
		}
		
		// Deactivates the back button's parent object, which hides the whole panel that contains
		// the button.
		buttonBackLanguages.transform.parent.gameObject.SetActive(false);
		
		ShowOptionsMenu(true);	
	}

	void InitializeMouseCursor()
	{
		if (!mouseCursor)
		{
		}
	}
	
	void OnFinishedUpdatingTexts(object sender, EventArgs ea)
	{
		
		// The sender must be a boxed int or a boxed SystemLanguage, since the CLR allows unboxing
		// an enum to its underlying int type. Any other boxed type throws InvalidCastException,
		// and a null sender throws NullReferenceException.
		SystemLanguage oldLanguage = (SystemLanguage)(int)sender;
		
		// This is true only on a switch into Chinese from a different language; reloading Chinese
		// while it is already current does not match.
		if (oldLanguage != SystemLanguage.Chinese && Language.Instance.CurrentLanguage == SystemLanguage.Chinese)
		{
		}
	}
	
	/// <summary>
	/// Returns -1 on every call, whatever the state.
	/// </summary>
	int PollICloud()
	{
		return -1;
	}
}
