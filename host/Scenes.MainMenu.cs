// The "MainMenu" scene: MainMenuView on "GamePlayController" (with its menu camera, LAN service and network
// view), the Language object, the music, the Steam and GameCenter singletons, every menu root (the parent of its
// back button) with boxes for buttons (a collider in front of the menu camera and a TextMesh label named after its
// language key), toggles with checkmarks, pools, level lists, pop-ups and the loading screen. No art.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Layer number that only the NGUI camera draws. The menu camera's mask is ~(1 &lt;&lt; 9),
	/// which is every layer but this one, and the NGUI camera's mask is exactly this layer.
	/// </summary>
	const int NguiLayer = 9;
	/// <summary>
	/// Menu and Popup write into this MainMenuView by reflection, so it must be assigned before the
	/// first Menu call.
	/// </summary>
	static MainMenuView menuView;
	/// <summary>
	/// Default parent for menu roots, popups and the Unused holder; Menu falls back to it when no
	/// parent is given, so it must be set before any menu is built.
	/// </summary>
	static Transform menus;
	/// <summary>
	/// Every label made by Text shares this font and the material below, so both must exist before
	/// the first Text call.
	/// </summary>
	static Font menuFont;
	static Material fontMaterial;
	// MainMenuView fields the desktop scene leaves empty (no GameCenter slider)
	static readonly string[] leftEmpty = { "slidingMenuGameCenter", "buttonGameCenter", "buttonAchievements", "buttonLeaderboards" };

	/// <summary>
	/// Builds the whole scene in a fixed order: singletons, language, music, then the controller
	/// camera and MainMenuView, then menus, popups, cameras and the loading screen. It ends with a
	/// reflection pass that fills every Button field still null, and makes list fields empty rather
	/// than null.
	/// </summary>
	static void BuildMainMenu()
	{
		Add<SteamController>("SteamController");
		Obj("TestGCWithRPC", null, typeof(NetworkView), typeof(TestGCWithRPC));
		Add<MainMenuAndroidCB>("MainMenuAndroidCB");
		menuFont = new Font("MenuFont");
		fontMaterial = new Material { name = "MenuFont Material" };
		Language language = Add<Language>("Language");
		// The Language lists are parallel and indexed per language (0 English, 1 German).
		// languageButtons is sized from languagesSupported.Count, so a new language needs an entry
		// in every one of these lists.
		language.languagesSupported = new List<SystemLanguage> { SystemLanguage.English, SystemLanguage.German };
		language.correspondingFonts = new List<Font> { menuFont, new Font("MenuFontGerman") };
		language.correspondingScaleFactors = new List<float> { 1f, 0.85f };
		language.correspondingLineSpacing = new List<float> { 1f, 1.1f };
		language.correspondingYTransform = new List<float> { 0f, 0.1f };
		// Starts empty; only the loading screen's LOADING label is added to it below.
		language.allTextMeshesInThaHouse = new List<TextMesh>();

		MusicManager music = Add<MusicManager>("MusicManager");
		// The AudioSource goes on the MusicManager's own GameObject, not on the controller.
		music.gamePlayAudioSource = music.gameObject.AddComponent<AudioSource>();
		music.gamePlayAudioSource.loop = true;
		music.gamePlayAudioClip = new AudioClip { name = "MenuTheme" };
		music.musicFadeInLength = music.musicFadeOutLength = 1f;
		music.volumeGamePlayMusic = 1f;
		music.volumePauseMenuMusic = 0.6f;

		// One object carries the menu camera, audio source, network view and LAN service, and
		// later MainMenuView itself.
		GameObject controller = Obj("GamePlayController", null, typeof(Camera), typeof(AudioSource), typeof(NetworkView), typeof(LanBroadcastService));
		controller.tag = "MainCamera";
		// The camera sits at z -10 and Menus at local z 10, so menu roots land at world z 0, in
		// front of the camera. Orthographic size 10 shows y from -10 to 10, which holds the grid
		// rows (y 7 down to -5.5) and the popup strip at y -8.8.
		controller.transform.position = new Vector3(0f, 0f, -10f);
		Camera cam = controller.camera;
		cam.orthographic = true;
		cam.orthographicSize = 10f;
		cam.cullingMask = ~(1 << NguiLayer);
		menuView = controller.AddComponent<MainMenuView>();
		menuView.musicManager = music;
		menuView.soundPop = new AudioClip { name = "Pop" };
		menuView.soundUnlock = new AudioClip { name = "Unlock" };
		menuView.soundFairydust = new AudioClip { name = "Fairydust" };
		// One material per playable level: index i is named for level i + 2. With a Level_Count of
		// 10, indices 0..7 cover levels 2..9, matching LevelList's items except its last,
		// coming-soon entry.
		menuView.levelMaterials = new Material[GConst.Level_Count - 2];
		for (int i = 0; i < menuView.levelMaterials.Length; i++) menuView.levelMaterials[i] = new Material { name = GConst.LevelByNumber(i + 2) };
		menuView.levelLockMaterial = new Material { name = "Locked" };
		menuView.starFullMaterial = new Material { name = "StarFull" };
		menuView.starEmptyMaterial = new Material { name = "StarEmpty" };
		menus = Obj("Menus", controller.transform).transform;
		menus.localPosition = new Vector3(0f, 0f, 10f);

		// the main menu: MainMenu/Buttons/buttonSinglePlayer, as ShowMainMenu takes the grandparent
		Transform main = Menu("MainMenu", "2 buttonSinglePlayer:SINGLE_PLAYER 7 buttonMultiplayer:MULTIPLAYER 12 buttonOptions:OPTIONS 17 buttonQuit:QUIT "
			+ "4 buttonOptionsTopRight:OPTIONS 0 buttonOptionsTopLeft:OPTIONS 29 buttonOptionsLowerRight:OPTIONS 26 buttonNearMe 28 buttonMoreGamesChinaMobile:MORE_GAMES "
			+ "3 buttonMoreGames:MORE_GAMES 5 buttonTheApps 14 buttonPurchaseFullVersionKorean:GET_FULL_GAME "
			+ "8 buttonMultiplayerLocal:LOCAL buttonMultiplayerOnline:ONLINE 20 buttonYouTube buttonFacebook buttonTwitter");
		// Buttons is created after Menu has filled MainMenu, so it is the last child. The loop
		// moves child 0 under it until only Buttons remains, leaving every menu item at
		// MainMenu/Buttons/... while keeping their order.
		Transform mainButtons = Obj("Buttons", main).transform;
		while (main.childCount > 1) main.GetChild(0).parent = mainButtons;
		// The extras slider is built after Menu has assigned buttonYouTube, buttonFacebook and
		// buttonTwitter; called earlier, it would receive nulls.
		Button extras = MakeButton(typeof(Button), "buttonExtras", mainButtons, Slot(25), "MORE");
		menuView.slidingMenuExtras = Slider("SlidingMenuExtras", mainButtons, extras, menuView.buttonYouTube, menuView.buttonFacebook, menuView.buttonTwitter);
		Button modes = MakeButton(typeof(Button), "buttonMultiplayerModes", mainButtons, Slot(6), "MORE");
		// The multiplayer-modes toggle button is hidden on Steam builds but its slider is still
		// created.
		modes.gameObject.SetActive(!GConst.SteamBuild);
		menuView.slidingMenuMultiplayer = Slider("SlidingMenuMultiplayer", mainButtons, modes, menuView.buttonMultiplayerLocal, menuView.buttonMultiplayerOnline);
		menuView.buttonSinglePlayer.setSelectedOnEnable = true;
		// The logo is made after the move loop, so it stays a direct child of MainMenu rather than
		// of Buttons.
		menuView.logoMuffinKnight = Obj("Logo", main).transform;

		// Every item whose field name contains "Toggle" gets a checkmark child named "Checkmark_"
		// plus its label. For example buttonSoundToggle:SOUND gets Checkmark_SOUND.
		Transform options = Menu("OptionsMenu", "25 buttonBackOptions:BACK 0 buttonSoundToggle:SOUND buttonMusicToggle:MUSIC buttonVfxToggle:VOICEFX buttonJoystickUpToggle:JOYSTICK_UP_JUMPS "
			+ "buttonBluetoothToggle:BLUETOOTH buttonBluetoothHelp:BLUETOOTH_HELP buttonCustomizeButtonPositions:CUSTOMIZE_CONTROLS buttonCredits:CREDITS buttonCharacterSlots:CHARACTER_SLOTS "
			+ "buttonLanguage:LANGUAGE buttonAwesomeGames:MORE_GAMES buttonRestorePurchases:RESTORE_PURCHASES textNumberPlayerSlot 4 buttonJoystickUpToggleMac:JOYSTICK_UP_JUMPS");
		menuView.buttonJoystickUpToggleMac.gameObject.SetActive(false);
		// QualityOptions and SteamMultiOptions are nested under the options root and start
		// inactive like every Menu root; only their GameObjects are kept.
		menuView.qualityOptionsParent = Menu("QualityOptions", "15 #GRAPHICS qualityLowButton:GRAPHICS_LOW qualityMediumButton:GRAPHICS_MEDIUM qualityHighButton:GRAPHICS_HIGH", options).gameObject;
		menuView.steamMultiOptionsParent = Menu("SteamMultiOptions", "20 #MATCHMAKING multiPublicButton:MATCHMAKING_PUBLIC multiFriendsButton:MATCHMAKING_FRIENDS", options).gameObject;
		// Field names such as confirmGraqphicsNO must match MainMenuView exactly, since Menu looks
		// them up with GetField.
		menuView.confirmGraphicsSettingsParent = Menu("ConfirmGraphics", "7 #CONFIRM_GRAPHICS_SETTINGS 11 confirmGraphicsYES:YES 13 confirmGraqphicsNO:NO").gameObject;

		Transform languages = Menu("LanguageMenu", "25 buttonBackLanguages:BACK 2 #LANGUAGE");
		// Slot(11 + 2 * i) puts English at Slot(11) (x -7, y 2) and German at Slot(13) (x 7, y 2).
		// Each button is named "button" plus the enum name and labelled with it upper-cased, e.g.
		// buttonGerman / GERMAN.
		menuView.languageButtons = new LanguageButton[language.languagesSupported.Count];
		for (int i = 0; i < menuView.languageButtons.Length; i++)
		{
			SystemLanguage lang = language.languagesSupported[i];
			menuView.languageButtons[i] = (LanguageButton)MakeButton(typeof(LanguageButton), "button" + lang, languages, Slot(11 + 2 * i), lang.ToString().ToUpper());
			menuView.languageButtons[i].language = lang;
		}

		Menu("CreditsMenu", "25 buttonBackCredits:BACK 7 #CREDITS_TEXT 12 textRennetixCredits:CREDITS_THANKS");
		// Three plain buttons named 0, 1, 2 from Slot(6), left active and labelled "Label".
		menuView.characterSlotsPool = Pool("characterSlotsPool", Menu("CharacterSlotsMenu", "25 buttonBackCharacterSlots:BACK 2 #CHARACTER_SLOTS"), 3, 6);
		// Five buttons at Slot(5) through Slot(9), one full row at y 4.5.
		menuView.playerModesPool = Pool("playerModesPool", Menu("PlayerModesMenu", "25 buttonBackPlayerModes:BACK"), 5, 5);
		Transform levelSelect = Menu("LevelSelectMenu", "25 buttonBackLevelSelect:BACK buttonGCFindMatch:FIND_MATCH buttonPlayLevelSelect:PLAY buttonForceUnlockLevel:UNLOCK buttonBuyMorePoints:BUY_MORE_POINTS "
			+ "0 availablePoints 2 textMeshLevelName 4 textLevelXpMultiplier 7 textMeshLevelInfo 21 textAcceptMultiplayerMatches checkmarkAcceptMultiplayerMatches checkmarkLoadingAnimation");
		menuView.levelSelectScrollList = LevelList("levelSelectScrollList", levelSelect);
		// Labels like ":5" are part of a field item, so int.TryParse sees "buttonBuyPoints5:5" and
		// fails. Only whole bare numbers change the slot.
		menuView.groupBuyPointsMenu = Menu("BuyPointsMenu", "25 buttonBackFromBuyPointsMenu:BACK 2 buyPointsMenuCurrentPoints 5 buttonBuyPoints5:5 buttonBuyPoints15:15 buttonBuyPoints25:25 buttonBuyPoints50:50 buttonBuyPoints100:100").gameObject;
		Menu("AwesomeGamesMenu", "25 buttonBackAwesomeGames:BACK 2 textAwesomeGames 5 buttonPredators:MORE_GAMES buttonAVP:MORE_GAMES buttonGB:MORE_GAMES buttonPocketRPG:MORE_GAMES");
		Menu("BluetoothHelpMenu", "25 buttonBluetoothHelpBack:BACK 7 #BLUETOOTH_HELP_TEXT");
		Menu("MogaMenu", "25 buttonBackMoga:BACK 7 #MOGA_HELP_TEXT");
		Menu("MogaProMenu", "25 buttonBackMogaPro:BACK 7 #MOGA_HELP_TEXT");
		Menu("ButtonPositionsMenu", "25 buttonBackButtonPositions:BACK 29 buttonResetButtonPositions:RESET");
		Menu("LocalModeMenu", "25 buttonBackLocalModeMenu:BACK 11 buttonLocalVersus:VERSUS 13 buttonLocalCoop:COOP");
		Menu("OnlineModeMenu", "25 buttonBackOnlineModeMenu:BACK 11 buttonOnlineVersus:VERSUS 13 buttonOnlineCoop:COOP");
		Menu("SteamModeMenu", "25 buttonBackSteamModeMenu:BACK 11 buttonSteamVersus:VERSUS 13 buttonSteamCoop:COOP");
		Menu("LocalMultiplayerMenu", "25 buttonBackLocalMultiplayer:BACK 11 buttonJoin:JOIN 13 buttonCreateWifiServer:CREATE 17 butonAboutMultiplyer:ABOUT_MULTIPLAYER");
		Menu("SteamMultiplayerMenu", "25 buttonBackSteamMultiplayer:BACK 11 buttonJoinSteam:JOIN");
		Menu("MultiplayerHelpMenu", "25 buttonBackMultiplayerHelp:BACK 7 #MULTIPLAYER_HELP_TEXT");
		Transform lobby = Menu("WifiLobbyMenu", "25 buttonBackLobby:BACK 27 buttonManualConnect:MANUAL_CONNECT buttonManualConnectEstablishConnection:CONNECT 12 textMeshSearchingForServers 16 textEnterServerIP:ENTER_SERVER_IP");
		// Four HostButtons from Slot(0), inactive, each labelled "HostLabel" and given that label
		// as its buttonTextMesh.
		menuView.hostButtonsPool = Pool("hostButtonsPool", lobby, 4, 0, typeof(HostButton));
		// The IP field is hand-built rather than listed in Menu, with a 6 by 2 collider like a
		// default button. It is handed the menu camera.
		TextField ip = Obj("textFieldIp", lobby, typeof(BoxCollider), typeof(TextField)).GetComponent<TextField>();
		ip.transform.localPosition = Slot(17);
		((BoxCollider)ip.collider).size = new Vector3(6f, 2f, 1f);
		ip.menuCamera = cam;
		menuView.textFieldIp = ip;
		// Same layout as the Wi-Fi lobby pool but with SteamHostButton components; the
		// SteamLobbyMenu root comes from the nested Menu call.
		menuView.hostButtonPoolSteam = Pool("hostButtonPoolSteam", Menu("SteamLobbyMenu", "25 buttonBackSTEAMLobby:BACK 12 textMeshSearchingForServersSTEAM 27 buttonCreateSteamServer:CREATE"), 4, 0, typeof(SteamHostButton));
		menuView.levelSelectScrollListWL = LevelList("levelSelectScrollListWL", Menu("LevelSelectWLMenu", "25 buttonBackLevelSelectWL:BACK 27 buttonPlayLevelSelectWL:PLAY 7 textMeshLevelInfoWL"));
		menuView.levelSelectScrollListGC = LevelList("levelSelectScrollListGC", Menu("LevelSelectGCMenu",
			"25 buttonBackLevelSelectGC:BACK 27 buttonPlayLevelSelectGC:PLAY 29 buttonOtherPlayerLevel:OTHER_PLAYER_LEVEL 0 textMeshPlayerInfoGC 4 textMeshServerInfoGC 7 textMeshLevelInfoGC"));
		Transform steamLevels = Menu("LevelSelectSTEAMMenu", "25 buttonBackLevelSelectSTEAM:BACK 27 buttonPlayLevelSelectSTEAM:PLAY 0 textMeshPlayerInfoSTEAM 4 textMeshServerInfoSTEAM 7 textMeshLevelInfoSTEAM 29 levelPreviewSTEAMParent");
		menuView.levelSelectScrollListSTEAM = LevelList("levelSelectScrollListSTEAM", steamLevels);
		// Runs only after Menu has assigned levelPreviewSTEAMParent (slot 29), since the button is
		// placed at its origin. It gets the same "Preview" first child that Menu gives
		// buttonOtherPlayerLevel items.
		menuView.buttonOtherPlayerLevelSTEAM = MakeButton(typeof(Button), "buttonOtherPlayerLevelSTEAM", menuView.levelPreviewSTEAMParent.transform, Vector3.zero, "OTHER_PLAYER_LEVEL", "Preview");

		// texts shown over any menu, the purchase status and the unauthorised-user message
		// (the Steam lobby search shows purchaseStatusMessage alone, so its root is shown too)
		foreach (Transform messages in new[] { Menu("Messages", "22 textMeshNetworkRelatedMessages 17 textMeshMultiplayerStatus 12 inGameMessageTextCentered 24 textServerIP 3 notificationTextPlayHaven 1 textCurrentLanguage"),
			Menu("PurchaseStatus", "22 purchaseStatusMessage 27 buttonPurchaseFinish:OK") })
		{
			// Each text is hidden while its root, which Menu left inactive, is switched on. A
			// single message can then be shown by activating just that child.
			for (int i = 0; i < messages.childCount; i++) messages.GetChild(i).gameObject.SetActive(false);
			messages.gameObject.SetActive(true);
		}
		// At y 9, above the top grid row (y 7), and 30 units wide, spanning the full -15..15 width
		// of the five columns.
		Button intruder = MakeButton(typeof(Button), "UnauthorizedUserMsg", menus, new Vector3(0f, 9f, 0f), "UNAUTHORIZED_USER", null, 30f, 1.6f);
		intruder.gameObject.SetActive(false);
		menuView.UnauthorizedUserMsg = intruder;

		menuView.popUpWindow = Popup<PopUpWindow>("popUpWindow", null, null);
		menuView.popupStatusMessage = Popup<PopUpStatusWindow>("popupStatusMessage", null, null);
		// Uses the slot at x -14 on the bottom strip, which this popup leaves free because
		// PopUpStatusWindow is not a confirm popup and gets no YES/NO pair.
		menuView.popupStatusMessage.buttonForceDisconnect = MakeButton(typeof(Button), "buttonForceDisconnect", menuView.popupStatusMessage.transform, new Vector3(-14f, -8.8f, 0f), "BACK", null, 6f, 1.6f);
		menuView.popupSignIntoFacebook = Popup<PopUpWithConfirmButtons>("popupSignIntoFacebook", null, null);
		menuView.popupQuit = Popup<PopUpWithConfirmButtons>("popupQuit", "QUIT", "DO_YOU_WANT_TO_QUIT");
		menuView.popupWithDescriptionAndConfirmButtons = Popup<PopUpWithConfirmButtons>("popupWithDescriptionAndConfirmButtons", null, null);

		// The buy-levels popup is a prefab, not a scene object; its buttons use the same grid
		// slots as menus (back at 25, the two offers at 11 and 13).
		GameObject buyLevels = Engine.CreatePrefab("PopUpBuyAllLevels");
		PopUpScreenshotsLevels buy = buyLevels.AddComponent<PopUpScreenshotsLevels>();
		buy.buttonDismissPopup = MakeButton(typeof(Button), "buttonDismissPopup", buyLevels.transform, Slot(25), "BACK");
		buy.buttonGetFullVersion = MakeButton(typeof(Button), "buttonGetFullVersion", buyLevels.transform, Slot(11), "GET_FULL_GAME");
		buy.buttonUnlockAllLevels = MakeButton(typeof(Button), "buttonUnlockAllLevels", buyLevels.transform, Slot(13), null);
		buy.buyLevelsText = Text("buyLevelsText", buy.buttonUnlockAllLevels.transform, Vector3.zero, "");
		// Includes inactive children, so every component under the prefab gets its list fields
		// filled.
		foreach (Transform t in buyLevels.GetComponentsInChildren<Transform>(true)) SerializeLists(t.gameObject);
		// One instance serves all four store variants of the buy-levels popup.
		menuView.popupBuyAllLevelsPrefab = menuView.popupBuyAllLevelsOuyaPrefab = menuView.popupBuyAllLevelsAmazonPrefab = menuView.popupBuyFullGameWindowsPrefab = buy;
		menuView.logoMuffinKnightChinesePrefab = Engine.CreatePrefab("LogoChinese");
		menuView.koreanRatingSignPrefab = Engine.CreatePrefab("KoreanRatingSign");

		// the controls menu, drawn by the NGUI camera; the layout editor's camera with its layout child
		GameObject ngui = Obj("NGUICamera", null, typeof(Camera));
		// Matches the menu camera's position and size so both cameras draw the same world area; it
		// starts inactive.
		ngui.transform.position = controller.transform.position;
		ngui.camera.orthographic = true;
		ngui.camera.orthographicSize = 10f;
		ngui.camera.cullingMask = 1 << NguiLayer;
		ngui.SetActive(false);
		menuView.NGUICamera = ngui;
		CustomizeControlsMenu controls = Add<CustomizeControlsMenu>("CustomizeControlsMenu", menus);
		Text("CUSTOMIZE_CONTROLS", controls.transform, Slot(2), "CUSTOMIZE_CONTROLS");
		// The back button is built by hand with a GameButton instead of MakeButton, so it has no
		// box renderer or highlight.
		GameObject back = Obj("buttonBack", controls.transform, typeof(BoxCollider));
		back.transform.localPosition = Slot(25);
		((BoxCollider)back.collider).size = new Vector3(6f, 2f, 1f);
		Text("BACK", back.transform, Vector3.zero, "BACK");
		controls.buttonBack = back.AddComponent<GameButton>();
		// Runs after every child exists, inactive ones included, so the whole controls menu sits
		// on the NGUI layer and only the NGUI camera draws it.
		foreach (Transform t in controls.GetComponentsInChildren<Transform>(true)) t.gameObject.layer = NguiLayer;
		controls.gameObject.SetActive(false);
		menuView.customizeControlsMenu = controls;
		GameObject positions = Obj("ButtonPositionCamera", null, typeof(Camera));
		Obj("ButtonLayout", positions.transform);
		positions.SetActive(false);
		menuView.buttonPostionCamera = positions.camera;

		// the loading screen outlives the scene (a root of its own); its labels are the Language's
		LoadingScreen loading = Add<LoadingScreen>("LoadingScreen");
		loading.tag = "LoadingScreen";
		// Only this label is registered with the Language. The tip, name and stat texts start
		// empty.
		language.allTextMeshesInThaHouse.Add(Text("LOADING", loading.transform, Slot(2), "LOADING"));
		loading.textTip = Text("textTip", loading.transform, Slot(12), "");
		loading.characterStats = Obj("characterStats", loading.transform);
		loading.characterThumb = Obj("characterThumb", loading.characterStats.transform, typeof(MeshRenderer)).renderer;
		loading.textCharacterName = Text("textCharacterName", loading.characterStats.transform, Slot(7), "");
		loading.characterStatValues = StatTexts("characterStatValue", loading.characterStats.transform);
		loading.monsterStats = Obj("monsterStats", loading.transform);
		loading.textMonsterName = Text("textMonsterName", loading.monsterStats.transform, Slot(7), "");
		loading.monsterStatValues = StatTexts("monsterStatValue", loading.monsterStats.transform);
		loading.gameObject.SetActive(false);
		menuView.loadingScreen = loading;
		// An empty marker under Menus.
		menuView.loadingScreenPos = Obj("LoadingScreenPos", menus).transform;

		// any Button the code names that no menu above holds (so no stray box lands on screen)
		Transform unused = Obj("Unused", menus).transform;
		// For each public MainMenuView field of type Button or a subclass that is still null and
		// not listed in leftEmpty, a button of the field's own type is made, named after the
		// field, with no label, at the origin under Unused. Unused is then deactivated.
		foreach (FieldInfo f in typeof(MainMenuView).GetFields())
			if (typeof(Button).IsAssignableFrom(f.FieldType) && f.GetValue(menuView) as Button == null && Array.IndexOf(leftEmpty, f.Name) < 0)
				f.SetValue(menuView, MakeButton(f.FieldType, f.Name, unused, Vector3.zero, null));
		unused.gameObject.SetActive(false);

		foreach (GameObject o in Engine.AllObjects) SerializeLists(o);
		Fill(menuView);
	}

	/// <summary>
	/// Five columns at x -14, -7, 0, 7, 14 and rows 2.5 apart from y 7 downward. Slot(25) gives
	/// (-14, -5.5), where every BACK goes. Slot(27) is (0, -5.5) and Slot(29) is (14, -5.5).
	/// </summary>
	static Vector3 Slot(int i)
	{
		return new Vector3(-14f + 7f * (i % 5), 7f - 2.5f * (i / 5), 0f);
	}

	/// <summary>
	/// A menu root under Menus (inactive) from a list of "slot" numbers and "field[:KEY]" items of MainMenuView,
	/// each put in the next grid slot: buttons (labelled KEY), texts (a static KEY names the text), groups;
	/// "#KEY" is a static text of no field.
	/// </summary>
	static Transform Menu(string name, string items, Transform parent = null)
	{
		// Items must be separated by single spaces: an empty item would fail at p[0][0]. Every
		// item not starting with '#' must name a public MainMenuView field, or f is null.
		Transform root = Obj(name, parent ?? menus).transform;
		int slot = 0, n;
		foreach (string item in items.Split(' '))
		{
			// A bare number only moves the cursor; each item then takes the current slot and
			// advances it. "11 a b" places a at 11 and b at 12.
			if (int.TryParse(item, out n)) { slot = n; continue; }
			string[] p = item.Split(':');
			Vector3 at = Slot(slot++);
			string label = p.Length > 1 ? p[1] : null;
			// A "#KEY" item is a text named KEY showing KEY, with no field assigned.
			if (p[0][0] == '#') { Text(p[0].Substring(1), root, at, p[0].Substring(1)); continue; }
			FieldInfo f = typeof(MainMenuView).GetField(p[0]);
			object made;
			// TextMesh fields are named by their label when given, else by the field name, and
			// show the label or nothing. textRennetixCredits:CREDITS_THANKS becomes a text named
			// CREDITS_THANKS.
			if (f.FieldType == typeof(TextMesh)) made = Text(label ?? p[0], root, at, label ?? "");
			else if (f.FieldType == typeof(GameObject)) { made = Obj(p[0], root); ((GameObject)made).transform.localPosition = at; }
			else made = MakeButton(f.FieldType, p[0], root, at, label, p[0].Contains("Toggle") ? "Checkmark_" + label : p[0].StartsWith("buttonOtherPlayerLevel") ? "Preview" : null);
			f.SetValue(menuView, made);
		}
		// Deactivated only after all items exist, so every menu starts hidden.
		root.gameObject.SetActive(false);
		return root;
	}

	/// <summary>
	/// A box button: collider, renderer, optional first child (a checkmark with its skin, or a preview), label, highlight.
	/// </summary>
	static Button MakeButton(Type type, string name, Transform parent, Vector3 at, string label, string firstChild = null, float width = 6f, float height = 2f)
	{
		// The collider defaults to 6 by 2, leaving a 1-unit gap between Slot columns (7 apart) and
		// 0.5 between rows (2.5 apart).
		GameObject go = Obj(name, parent, typeof(BoxCollider), typeof(MeshRenderer));
		go.transform.localPosition = at;
		((BoxCollider)go.collider).size = new Vector3(width, height, 1f);
		go.renderer.material = new Material { name = "Box" };
		// The checkmark or preview is created before the label and highlight, so it is child 0.
		// Checkmarks sit at x -2.5, on the box's left side, with a Skin renderer under them.
		if (firstChild != null && firstChild.StartsWith("Checkmark"))
		{
			TextMesh mark = Text(firstChild, go.transform, new Vector3(-2.5f, 0f, -0.1f), "[x]");
			Obj("Skin", mark.transform, typeof(MeshRenderer));
		}
		else if (firstChild != null) Obj(firstChild, go.transform, typeof(MeshRenderer));
		// type must be Button or a subclass, since the added component is cast to Button.
		Button button = (Button)go.AddComponent(type);
		if (label != null)
		{
			// The label is named by its key, at z -0.1 so it lies toward the camera from the box.
			// HostButtons keep it as buttonTextMesh.
			TextMesh text = Text(label, go.transform, new Vector3(0f, 0f, -0.1f), label);
			HostButton host = button as HostButton;
			if (host != null) host.buttonTextMesh = text;
		}
		button.highlight = Obj("Highlight", go.transform, typeof(MeshRenderer)).renderer;
		return button;
	}

	static TextMesh Text(string name, Transform parent, Vector3 at, string text)
	{
		GameObject go = Obj(name, parent, typeof(MeshRenderer));
		go.transform.localPosition = at;
		// Shared material and font, character size 0.5, centred, so labels stay centred on their
		// box.
		go.renderer.sharedMaterial = fontMaterial;
		TextMesh mesh = go.AddComponent<TextMesh>();
		mesh.text = text;
		mesh.font = menuFont;
		mesh.characterSize = 0.5f;
		mesh.anchor = TextAnchor.MiddleCenter;
		return mesh;
	}

	static TextMesh[] StatTexts(string name, Transform parent)
	{
		TextMesh[] texts = new TextMesh[3];
		// Three texts named name0..name2 at Slot(16..18): x -7, 0, 7 at y -0.5.
		for (int i = 0; i < 3; i++) texts[i] = Text(name + i, parent, Slot(16 + i), "");
		return texts;
	}

	/// <summary>A pool parent with buttons named "0", "1", ... in the grid slots from firstSlot.</summary>
	static Transform Pool(string name, Transform parent, int count, int firstSlot, Type type = null)
	{
		Transform pool = Obj(name, parent).transform;
		for (int i = 0; i < count; i++)
		{
			// Children are named "0", "1", ... Without a type they are plain active Buttons
			// labelled "Label"; with one they are inactive and labelled "HostLabel".
			Button b = MakeButton(type ?? typeof(Button), i.ToString(), pool, Slot(firstSlot + i), type == null ? "Label" : "HostLabel");
			if (type != null) b.gameObject.SetActive(false);
		}
		return pool;
	}

	static SliderMenu Slider(string name, Transform parent, Button activation, params Button[] buttons)
	{
		SliderMenu slider = Add<SliderMenu>(name, parent);
		slider.activationButton = activation;
		// The list is a new copy of the params array.
		slider.buttons = new List<Button>(buttons);
		slider.slidingBackground = Obj("SlidingBackground", slider.transform, typeof(Animation));
		foreach (string clip in new[] { "MainMenuScalingButton", "MainMenuScalingButtonReverse" })
			slider.slidingBackground.animation.AddClip(new AnimationClip { name = clip, length = 0.3f }, clip);
		return slider;
	}

	/// <summary>A level list: one item per level from Level_Meadow (thumb, five stars, name) and a last "coming soon" one.</summary>
	static UIScrollList LevelList(string name, Transform parent)
	{
		GameObject go = Obj(name, parent);
		// The list sits at Slot(12), the grid's centre (0, 2).
		go.transform.localPosition = Slot(12);
		UIScrollList list = go.AddComponent<UIScrollList>();
		list.itemSpacing = 4f;
		go.AddComponent<ScrollListNavElement>();
		// Runs from level 2 through Level_Count inclusive; the last pass becomes the coming-soon
		// item instead of a level.
		for (int level = 2; level <= GConst.Level_Count; level++)
		{
			bool comingSoon = level == GConst.Level_Count;
			GameObject item = Obj(comingSoon ? "ComingSoon" : GConst.LevelByNumber(level), go.transform, typeof(BoxCollider), typeof(MeshRenderer));
			((BoxCollider)item.collider).size = new Vector3(3f, 3f, 1f);
			LevelScrollListitem entry = item.AddComponent<LevelScrollListitem>();
			entry.thumbImage = item.renderer;
			entry.starMeshes = new MeshRenderer[5];
			for (int s = 0; s < 5; s++)
			{
				entry.starMeshes[s] = (MeshRenderer)Obj("Star" + s, item.transform, typeof(MeshRenderer)).renderer;
				// Five stars from x -1.2 to 1.2 in steps of 0.6, under the item at y -1.8.
				entry.starMeshes[s].transform.localPosition = new Vector3(-1.2f + 0.6f * s, -1.8f, 0f);
			}
			// The name text sits above the item (y 2), is named by the level's name key or
			// COMING_SOON, and starts empty.
			entry.textMesh = Text(comingSoon ? "COMING_SOON" : GConst.levelInfo[(GConst.Level)level].levelNameKey, item.transform, new Vector3(0f, 2f, 0f), "");
			entry.highlight = Obj("Highlight", item.transform, typeof(MeshRenderer)).renderer;
		}
		return list;
	}

	static T Popup<T>(string name, string title, string message) where T : PopUpWindow
	{
		T popup = Add<T>(name, menus);
		// Title at y -6.6 and message at y -7.4. Each is named by its key, or
		// textTitle/textMessage when the key is null, and shows the key or nothing.
		popup.textTitle = Text(title ?? "textTitle", popup.transform, new Vector3(0f, -6.6f, 0f), title ?? "");
		popup.textMessage = Text(message ?? "textMessage", popup.transform, new Vector3(0f, -7.4f, 0f), message ?? "");
		PopUpWithConfirmButtons confirm = popup as PopUpWithConfirmButtons;
		if (confirm != null)
		{
			// YES at x -14 and NO at x -7 on the bottom strip, at y -8.8, each 6 by 1.6.
			confirm.buttonPositive = MakeButton(typeof(Button), "buttonPositive", popup.transform, new Vector3(-14f, -8.8f, 0f), "YES", null, 6f, 1.6f);
			confirm.buttonNegative = MakeButton(typeof(Button), "buttonNegative", popup.transform, new Vector3(-7f, -8.8f, 0f), "NO", null, 6f, 1.6f);
		}
		// the background: the rest of the window's bottom strip
		popup.buttonBackground = MakeButton(typeof(Button), "buttonBackground", popup.transform, new Vector3(7f, -8.8f, 0f), confirm != null ? "BACK" : "OK", null, 20f, 1.6f);
		popup.gameObject.SetActive(false);
		return popup;
	}

	/// <summary>As the editor serializes them: a public list or array field of a scene script is empty, never null.</summary>
	static void SerializeLists(GameObject go)
	{
		// Unity's own components (same assembly as GameObject) and null components are skipped;
		// only script components are changed.
		foreach (Component c in go.GetComponents<Component>())
		{
			if (c == null || c.GetType().Assembly == typeof(GameObject).Assembly) continue;
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				Type t = f.FieldType;
				bool list = t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
				// Only public instance fields that are arrays or List<T>, not readonly, and still
				// null get an empty value. Fields already set are left as they are.
				if ((t.IsArray || list) && !f.IsInitOnly && f.GetValue(c) == null)
					f.SetValue(c, t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t));
			}
		}
	}
}
