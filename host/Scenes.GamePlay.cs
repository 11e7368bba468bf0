// The "GamePlay" scene and the level scenes it loads additively: plain boxes, no art.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	// layers: 8 ground, 9 enemies, 10 player (the code's), HUD, pause menu and pop-ups each seen by its own camera
	const int GpGround = 8, GpEnemy = 9, GpPlayer = 10, GpHud = 11, GpMenu = 12, GpPopUp = 20;
	/// <summary>
	/// Buttons placed so far on each layer, read and bumped by GpButton; renewed at each
	/// BuildGamePlay so button places restart from slot 0 every build.
	/// </summary>
	static Dictionary<int, int> gpSlots;

	/// <summary>
	/// Cameras come first because the pop-ups and pause menu are placed in front of them, then the
	/// controller and the parts it references; GpEditorDefaults runs last, so every component made
	/// here gets empty collections and blank clips and materials for fields left null.
	/// </summary>
	static void BuildGamePlay()
	{
		gpSlots = new Dictionary<int, int>();
		// Objects on the enemy layer pass through each other, and so do objects on the player
		// layer.
		Physics.IgnoreLayerCollision(GpEnemy, GpEnemy);
		Physics.IgnoreLayerCollision(GpPlayer, GpPlayer);

		// One entry in each list (English, a blank font, scale 1, spacing 1, no y shift), so all
		// the lists have the same length.
		Language language = Add<Language>("Language");
		language.allTextMeshesInThaHouse = new List<TextMesh>();
		language.languagesSupported = new List<SystemLanguage> { SystemLanguage.English };
		language.correspondingFonts = new List<Font> { new Font() };
		language.correspondingScaleFactors = new List<float> { 1f };
		language.correspondingLineSpacing = new List<float> { 1f };
		language.correspondingYTransform = new List<float> { 0f };
		language.correspondingKeys = new List<KeyCode>();

		// cameras: the level camera (with the HUD on it) and one per menu layer, far from the level
		Camera main = Add<Camera>("Main Camera");
		main.tag = "MainCamera";
		main.transform.position = new Vector3(0f, 5f, -30f);
		// Default layer 0 plus ground, enemies, player and HUD: 1 + 256 + 512 + 1024 + 2048 =
		// 3841; the menu and pop-up layers are left to their own cameras.
		main.cullingMask = 1 | 1 << GpGround | 1 << GpEnemy | 1 << GpPlayer | 1 << GpHud;
		Camera2D camera2D = main.gameObject.AddComponent<Camera2D>();
		GrayscaleEffect grayscale = main.gameObject.AddComponent<GrayscaleEffect>();
		// Each menu camera sits at its own x (1000, 2000, 3000), far from the level and from each
		// other; the scroll-list camera uses layer 13, which has no constant here.
		Camera pauseCamera = GpCamera("PauseCamera", GpMenu, 1000f);
		Camera popUpCamera = GpCamera("PopUpCamera", GpPopUp, 2000f);
		Camera scrollListCamera = GpCamera("ScrollListCamera", 13, 3000f);
		// Sees only the player layer and starts disabled; the controller holds it as
		// cameraShowingOnlyPlayer.
		Camera onlyPlayer = Add<Camera>("CameraShowingOnlyPlayer");
		onlyPlayer.cullingMask = 1 << GpPlayer;
		onlyPlayer.enabled = false;

		// Made only while no object tagged LoadingScreen is present, so building the scene again
		// does not add a second one.
		if (GameObject.FindGameObjectWithTag("LoadingScreen") == null)
		{
			LoadingScreen loading = Add<LoadingScreen>("LoadingScreen");
			loading.tag = "LoadingScreen";
			loading.textTip = GpText("Tip", loading.transform, "");
			// Three empty stat texts each for character and monster, named CharacterStat0 to 2 and
			// MonsterStat0 to 2.
			loading.characterStatValues = GpTexts(loading.transform, "CharacterStat", 3);
			loading.monsterStatValues = GpTexts(loading.transform, "MonsterStat", 3);
			Fill(loading);
		}

		// kept across scenes (the first one stays, a later copy goes)
		Obj("Steamworks", null, typeof(Steamworks));
		Obj("SteamController", null, typeof(SteamController));

		GameObject controller = Obj("GamePlayController");
		GamePlayController gc = controller.AddComponent<GamePlayController>();
		// network views are made here, in the same order in every process, so their ids match (multiplayer modes)
		controller.AddComponent<NetworkView>();
		controller.AddComponent<AudioSource>();
		gc.currCamera = camera2D;
		gc.cameraShowingOnlyPlayer = onlyPlayer;
		// The HUD is built under the main camera's transform, so it moves with the level camera.
		gc.inputController = GpHudAndInput(main.transform, gc);
		gc.popUpSystem = GpPopUps(popUpCamera.transform);
		gc.pauseMenuController = GpPauseMenu(pauseCamera, scrollListCamera, grayscale, gc.inputController);
		gc.musicManager = Add<MusicManager>("MusicManager");
		gc.musicManager.gamePlayAudioSource = gc.musicManager.gameObject.AddComponent<AudioSource>();
		gc.musicManager.gamePlayAudioSource.loop = true;
		gc.musicManager.gamePlayAudioClip = new AudioClip { name = "GamePlayMusic" };
		// Blank materials named by index: MuffinIcon0 to 6, one level thumb per
		// GConst.Level_Count, and twenty characters.
		gc.muffinIconMaterials = GpMaterials("MuffinIcon", 7);
		gc.levelThumbsMaterials = new List<Material>(GpMaterials("LevelThumb", GConst.Level_Count));
		gc.characterMaterials = new List<Material>(GpMaterials("Character", 20));
		// Index 0 is red, index 1 blue (RGB 0, 0, 1).
		gc.playersColors = new Color[] { Color.red, new Color(0f, 0f, 1f) };
		gc.soundPop = new AudioClip { name = "Pop" };
		// TutorialGUI goes on the controller object itself, its hints under the main camera.
		GpTutorial(controller.AddComponent<TutorialGUI>(), main.transform);
		GpInstantiator();
		gc.playerController = GpPlayerPrefab();

		GpEditorDefaults();
	}

	// ---- helpers ----

	static GameObject GpObj(string name, Transform parent, Vector3 localPosition)
	{
		// The child takes its parent's layer when made; a later change to the parent's layer does
		// not reach children already made, which is why callers set a group's layer before adding
		// to it.
		GameObject go = Obj(name, parent);
		if (parent != null) go.layer = parent.gameObject.layer;
		go.transform.localPosition = localPosition;
		return go;
	}

	static Camera GpCamera(string name, int layer, float x)
	{
		// Orthographic with GConst.CAMERA_STEAM_SIZE and seeing only its own layer; groups meant
		// for it are placed at its position plus (0, 0, 10).
		Camera cam = Add<Camera>(name);
		cam.gameObject.layer = layer;
		cam.orthographic = true;
		cam.orthographicSize = GConst.CAMERA_STEAM_SIZE;
		cam.cullingMask = 1 << layer;
		cam.transform.position = new Vector3(x, 0f, -10f);
		return cam;
	}

	// A box with a renderer and, unless its size is zero (art only), a collider of that size.
	static GameObject GpBox(string name, Transform parent, Vector3 localPosition, Vector3 size)
	{
		GameObject go = GpObj(name, parent, localPosition);
		if (size != Vector3.zero) go.AddComponent<BoxCollider>().size = size;
		// The material is a blank one named after the object, so boxes are told apart by their
		// material's name.
		go.AddComponent<MeshRenderer>().material = new Material { name = name };
		return go;
	}

	static TextMesh GpText(string name, Transform parent, string text, Vector3 localPosition = default(Vector3))
	{
		TextMesh mesh = GpObj(name, parent, localPosition).AddComponent<TextMesh>();
		mesh.text = text;
		return mesh;
	}

	static TextMesh[] GpTexts(Transform parent, string name, int count)
	{
		TextMesh[] texts = new TextMesh[count];
		for (int i = 0; i < count; i++) texts[i] = GpText(name + i, parent, "");
		return texts;
	}

	// A button with its caption, in the next free slot of its layer's screen (buttons never overlap).
	static Button GpButton(string name, Transform parent, string caption)
	{
		// Slots run in rows of 14 from the root's top-left: x = -16 + (slot % 14) * 2.4, y = 9 -
		// (slot / 14) * 1.3; slot 0 is at (-16, 9) and slot 15 at (-13.6, 7.7), and the 2 x 1
		// boxes leave gaps of 0.4 and 0.3.
		int layer = parent.gameObject.layer;
		int slot;
		gpSlots.TryGetValue(layer, out slot);
		gpSlots[layer] = slot + 1;
		GameObject go = GpBox(name, parent, Vector3.zero, new Vector3(2f, 1f, 1f));
		// The world position replaces GpBox's zero local position; buttons in hidden groups take
		// slots too, so which group is shown never moves a button.
		go.transform.position = parent.root.position + new Vector3(-16f + (slot % 14) * 2.4f, 9f - (slot / 14) * 1.3f, 10f);
		Button button = go.AddComponent<Button>();
		GpText("Text", go.transform, caption);
		return button;
	}

	static Material[] GpMaterials(string name, int count)
	{
		Material[] materials = new Material[count];
		for (int i = 0; i < count; i++) materials[i] = new Material { name = name + i };
		return materials;
	}

	static ProgressBar GpBar(string name, Transform parent)
	{
		ProgressBar bar = GpObj(name, parent, Vector3.zero).AddComponent<ProgressBar>();
		bar.fill = GpObj("Fill", bar.transform, Vector3.zero).transform;
		return bar;
	}

	// As the editor leaves them: serialized arrays and lists are empty, never null; sounds and materials
	// the scene does not set are blank ones.
	static void GpEditorDefaults()
	{
		// Only objects in Engine.AllObjects are visited; prefabs get the same from GpPrefabFill.
		foreach (GameObject go in Engine.AllObjects)
			foreach (MonoBehaviour c in go.GetComponents<MonoBehaviour>())
				GpEmptyCollections(c);
	}

	static void GpEmptyCollections(object c)
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			// Only public instance fields that are null and not readonly are set; a field of any
			// type other than clip, material, array or List<T> stays null.
			if (f.GetValue(c) != null || f.IsInitOnly) continue;
			if (f.FieldType == typeof(AudioClip)) f.SetValue(c, new AudioClip { name = f.Name });
			else if (f.FieldType == typeof(Material)) f.SetValue(c, new Material { name = f.Name });
			else if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
			else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
		}
	}

	// ---- HUD and input ----

	static InputController GpHudAndInput(Transform cam, GamePlayController gc)
	{
		// Ten units in front of the main camera; its layer changes right after, before any child
		// is made, so everything under it is on the HUD layer.
		GameObject hud = GpObj("HUD", cam, new Vector3(0f, 0f, 10f));
		hud.layer = GpHud;
		InputController input = hud.AddComponent<InputController>();
		Transform controls = GpObj("Controls", hud.transform, Vector3.zero).transform;
		Transform buttons = GpObj("Buttons", controls, Vector3.zero).transform;
		// Place indices 0 to 5 pick from gpHudPlaces in the same order GpLayout and GpLayoutEditor
		// use, so one index is one spot in all three.
		input.buttonLeft = GpHudButton("ButtonLeft", buttons, 0);
		input.buttonRight = GpHudButton("ButtonRight", buttons, 1);
		input.buttonAttack = GpHudButton("ButtonAttack", buttons, 2);
		input.buttonJump = GpHudButton("ButtonJump", buttons, 3);
		input.buttonPerk = GpHudButton("ButtonPerk", buttons, 4);
		input.buttonPause = GpHudButton("ButtonPause", buttons, 5);
		input.topLeftUI = GpObj("TopLeftUI", controls, new Vector3(-9f, 5f, 0f)).transform;
		input.rageMeter = GpObj("RageMeter", controls, new Vector3(0f, 5f, 0f)).transform;
		Vector3 size = new Vector3(0.5f, 0.5f, 0.1f);
		// The third layout is a CustomGUILayout, which fits the MainGUILayout array because
		// GpLayout takes any MainGUILayout type.
		input.mainGUILayouts = new MainGUILayout[] { GpLayout<MainGUILayout>("PhoneLayout", hud.transform),
			GpLayout<MainGUILayout>("TabletLayout", hud.transform), GpLayout<CustomGUILayout>("CustomLayout", hud.transform) };

		// Three icons share the top-left corner's origin; the three lives are 0.6 apart along x,
		// one unit below it.
		gc.inGameMuffinCount = GpText("InGameMuffinCount", input.topLeftUI, "0");
		gc.inGameMuffinIcon = GpBox("InGameMuffinIcon", input.topLeftUI, Vector3.zero, size);
		gc.highscoreMuffinIcon = GpBox("HighscoreMuffinIcon", input.topLeftUI, Vector3.zero, size);
		gc.inGameMuffinIconBlue = GpBox("InGameMuffinIconBlue", input.topLeftUI, Vector3.zero, size);
		Transform lives = GpObj("Lives", input.topLeftUI, new Vector3(0f, -1f, 0f)).transform;
		gc.playerLivesUI = new GameObject[3];
		for (int i = 0; i < 3; i++) gc.playerLivesUI[i] = GpBox("ExtraLife" + i, lives, new Vector3(0.6f * i, 0f, 0f), size);
		gc.RageProgressBar = GpBar("RageBar", input.rageMeter);
		gc.BossHealthBar = GpBar("BossHealthBar", GpObj("BossHealth", hud.transform, new Vector3(0f, 4f, 0f)).transform);
		gc.inGameMessageTextCentered = GpText("InGameMessageTextCentered", hud.transform, "");
		gc.textMultiplayerNotifications = GpText("TextMultiplayerNotifications", hud.transform, "");
		gc.multiplayerLoadingTextMesh = GpText("MultiplayerLoadingText", hud.transform, "");
		// the off-screen markers of the multiplayer modes: where they start, and the marker prefabs
		foreach (string dot in new[] { "muffinRadarDotTransform", "enemyRadarDotTransform", "enemyLargeRadarDotTransform", "playerRadarDotTransform" })
			typeof(GamePlayController).GetField(dot).SetValue(gc, GpObj(dot, hud.transform, Vector3.zero).transform);
		// Each marker prefab gets a RadarDot and a disabled MeshRenderer; names in both loops must
		// be public GamePlayController fields, since GetField returns null for any other and
		// SetValue then throws.
		foreach (string dot in new[] { "muffinRadarDot", "muffinRadarDotRed", "muffinRadarDotBlue", "enemySmallRadarDot", "enemyLargeRadarDot", "playerRadarDot" })
		{
			GameObject prefab = Engine.CreatePrefab(dot);
			prefab.AddComponent<MeshRenderer>().enabled = false;
			typeof(GamePlayController).GetField(dot).SetValue(gc, prefab.AddComponent<RadarDot>());
		}
		return input;
	}

	// The HUD's buttons: left, right, attack, jump, perk, pause (1.5 units wide, the camera sees 20 x 11.5 there).
	static readonly Vector3[] gpHudPlaces = { new Vector3(-9f, -4.5f, 0f), new Vector3(-7f, -4.5f, 0f), new Vector3(9f, -4.5f, 0f),
		new Vector3(7f, -4.5f, 0f), new Vector3(7f, -2.5f, 0f), new Vector3(9.5f, 5f, 0f) };

	static Transform GpHudButton(string name, Transform parent, int place)
	{
		// A 1.5 x 1.5 x 0.1 box with a collider at a fixed place, unlike GpButton's slots.
		return GpBox(name, parent, gpHudPlaces[place], new Vector3(1.5f, 1.5f, 0.1f)).transform;
	}

	// A HUD layout: where the buttons go (the places of its template children).
	static T GpLayout<T>(string name, Transform hud) where T : MainGUILayout
	{
		// Each layout has the HUD's six places under a Template child, so its places match the HUD
		// as built.
		T layout = GpObj(name, hud, Vector3.zero).AddComponent<T>();
		Transform temp = GpObj("Template", layout.transform, Vector3.zero).transform;
		layout.tempGUIParent = temp.gameObject;
		layout.arrowLeft = GpHudButton("ArrowLeft", temp, 0);
		layout.arrowRight = GpHudButton("ArrowRight", temp, 1);
		layout.attackButton = GpHudButton("AttackButton", temp, 2);
		layout.jumpButton = GpHudButton("JumpButton", temp, 3);
		layout.perkButton = GpHudButton("PerkButton", temp, 4);
		layout.pauseButton = GpHudButton("PauseButton", temp, 5);
		layout.topLeftUI = GpObj("TopLeftUI", temp, new Vector3(-9f, 5f, 0f)).transform;
		layout.rageMeter = GpObj("RageMeter", temp, new Vector3(0f, 5f, 0f)).transform;
		return layout;
	}

	// ---- tutorial hints ----

	static void GpTutorial(TutorialGUI tutorial, Transform cam)
	{
		tutorial.tutorialMove = GpText("TutorialMove", cam, "MOVE").gameObject;
		tutorial.tutorialJump = GpText("TutorialJump", cam, "JUMP").gameObject;
		tutorial.tutorialShoot = GpText("TutorialShoot", cam, "SHOOT").gameObject;
		tutorial.tutorialMuffins = GpText("TutorialMuffins", cam, "GATHER MUFFINS").gameObject;
		foreach (GameObject hint in new[] { tutorial.tutorialMove, tutorial.tutorialJump, tutorial.tutorialShoot, tutorial.tutorialMuffins }) hint.SetActive(false);
		// Only the muffin hint has a renderer list, one MeshRenderer.
		tutorial.tutorialMuffinsRenderers = new Renderer[] { tutorial.tutorialMuffins.AddComponent<MeshRenderer>() };

		// One keyboard prefab with arrow and Z labels; its three texts start inactive.
		GameObject keys = Engine.CreatePrefab("KeyboardButtons");
		TutorialKeyboardGUI gui = keys.AddComponent<TutorialKeyboardGUI>();
		Transform move = GpObj("MoveKeys", keys.transform, Vector3.zero).transform;
		Transform jump = GpObj("JumpKey", keys.transform, Vector3.zero).transform;
		Transform shoot = GpObj("ShootKey", keys.transform, Vector3.zero).transform;
		gui.textMove = GpText("TUTORIAL_MOVE", keys.transform, "Move: Left / Right arrow");
		gui.textJump = GpText("TUTORIAL_JUMP", keys.transform, "Jump: Up arrow");
		gui.textShoot = GpText("TUTORIAL_SHOOT", keys.transform, "Shoot: Z");
		gui.buttonLeft = GpObj("Left", move, Vector3.zero);
		gui.buttonRight = GpObj("Right", move, Vector3.zero);
		gui.buttonLeftOff = GpObj("LeftOff", move, Vector3.zero);
		gui.buttonRightOff = GpObj("RightOff", move, Vector3.zero);
		gui.buttonX = GpObj("Up", jump, Vector3.zero);
		gui.buttonXOff = GpObj("UpOff", jump, Vector3.zero);
		gui.buttonSquare = GpObj("Z", shoot, Vector3.zero);
		gui.buttonSquareOff = GpObj("ZOff", shoot, Vector3.zero);
		foreach (TextMesh text in new[] { gui.textMove, gui.textJump, gui.textShoot }) text.gameObject.SetActive(false);
		tutorial.keyboardButtonsPrefab = gui;
		// The same keyboard object serves every controller kind, so each of these fields shows the
		// keyboard keys.
		tutorial.psButtonsPrefab = tutorial.controllerOuyaButtonsPrefab = tutorial.controllerGamestickButtonsPrefab = tutorial.amazonStreamBoxButtonsPrefab = gui;
	}

	// ---- pop-ups ----

	static PopUpSystem GpPopUps(Transform cam)
	{
		// The root sits 10 units in front of the pop-up camera on layer 20, set before any window
		// is made, so every window and its buttons are seen only by that camera and draw slots
		// from layer 20.
		GameObject root = GpObj("PopUpSystem", null, Vector3.zero);
		root.transform.position = cam.position + new Vector3(0f, 0f, 10f);
		root.layer = GpPopUp;
		PopUpSystem popUps = root.AddComponent<PopUpSystem>();
		root.AddComponent<AudioSource>();
		// All eight windows share one slot counter, so each window's buttons get places of their
		// own: the first window's background takes slot 0 and the second's slot 1.
		popUps.popupSimple = GpWindow<PopUpWindow>("PopupSimple", root.transform);
		popUps.popupHighScore = GpWindow<PopUpWindow>("PopupHighScore", root.transform);
		popUps.popupLevelUnlocked = GpWindow<PopUpWindow>("PopupLevelUnlocked", root.transform);
		popUps.popupWithThumbAndDescription = GpWindow<PopUpWindow>("PopupWithThumbAndDescription", root.transform);
		popUps.PopupTutorialWithImage = GpWindow<PopUpWindow>("PopupTutorialWithImage", root.transform);
		popUps.popupWithDescriptionAndConfirmButtons = GpWindow<PopUpWithConfirmButtons>("PopupWithDescriptionAndConfirmButtons", root.transform);
		popUps.popupWithThumbAndConfirmButtons = GpWindow<PopUpWithConfirmButtons>("PopupWithThumbAndConfirmButtons", root.transform);
		popUps.popupStatus = GpWindow<PopUpStatusWindow>("PopupStatus", root.transform);
		popUps.soundUnlock = new AudioClip { name = "Unlock" };
		popUps.soundAchivement = new AudioClip { name = "Achievement" };
		return popUps;
	}

	static T GpWindow<T>(string name, Transform parent) where T : PopUpWindow
	{
		// Every window gets title, message, background button, thumb, logo, five stars and four
		// image holders; confirm windows add YES and NO, status windows a BACK button.
		GameObject go = GpObj(name, parent, Vector3.zero);
		T window = go.AddComponent<T>();
		window.textTitle = GpText("Title", go.transform, "");
		window.textMessage = GpText("Message", go.transform, "");
		window.buttonBackground = GpButton("PopUpBackground", go.transform, "");
		window.thumb = GpBox("Thumb", go.transform, Vector3.zero, Vector3.zero).renderer;
		window.logo = GpBox("Logo", go.transform, Vector3.zero, Vector3.zero).renderer;
		window.stars = new Renderer[5];
		for (int i = 0; i < 5; i++) window.stars[i] = GpBox("Star" + i, go.transform, Vector3.zero, Vector3.zero).renderer;
		window.images = new GameObject[4];
		for (int i = 0; i < 4; i++) window.images[i] = GpObj("Image" + i, go.transform, Vector3.zero);
		PopUpWithConfirmButtons confirm = window as PopUpWithConfirmButtons;
		if (confirm != null)
		{
			confirm.buttonPositive = GpButton("PopUpYes", go.transform, "YES");
			confirm.buttonNegative = GpButton("PopUpNo", go.transform, "NO");
		}
		PopUpStatusWindow status = window as PopUpStatusWindow;
		if (status != null) status.buttonForceDisconnect = GpButton("PopUpDisconnect", go.transform, "BACK");
		// Hidden only after all its children are made, so they are built active and hidden with
		// it.
		go.SetActive(false);
		return window;
	}

	// ---- pause, after-death and upgrade menus ----

	static PauseMenuController GpPauseMenu(Camera pauseCamera, Camera scrollListCamera, GrayscaleEffect grayscale, InputController input)
	{
		// The root sits 10 units in front of the pause camera and takes the menu layer before any
		// group is made, so all groups, buttons and the layout editor inherit it.
		GameObject root = GpObj("PauseMenu", null, Vector3.zero);
		root.transform.position = pauseCamera.transform.position + new Vector3(0f, 0f, 10f);
		root.layer = GpMenu;
		PauseMenuController pm = root.AddComponent<PauseMenuController>();
		root.AddComponent<AudioSource>();
		pm.pauseCamera = pauseCamera;
		pm.scrollListCamera = scrollListCamera;
		pm.mainCameraGrayscaleEffect = grayscale;
		Transform t = root.transform;

		Transform pause = GpObj("PauseGroup", t, Vector3.zero).transform;
		// Slots follow the order of GpButton calls on layer 12: ButtonResume takes slot 0 at (-16,
		// 9), ButtonQuitToMenu slot 1, and ButtonQuitYes later slot 4 at (-6.4, 9).
		pm.buttonResumeGame = GpButton("ButtonResume", pause, "RESUME");
		pm.buttonQuitToMenu = GpButton("ButtonQuitToMenu", pause, "QUIT");
		pm.buttonOptions = GpButton("ButtonOptions", pause, "OPTIONS");
		pm.buttonHelp = GpButton("ButtonHelp", pause, "HELP");
		pm.pauseNextCharacterUnlockMuffinCount = GpText("NextCharacterMuffins", GpObj("NextCharacter", pause, Vector3.zero).transform, "");
		pm.pauseNextUnlockThumb = GpBox("NextUnlockThumb", pause, Vector3.zero, Vector3.zero).renderer;
		pm.pauseNextLevelUnlockMuffinCount = GpText("NextLevelMuffins", GpObj("Count", GpObj("NextLevel", pause, Vector3.zero).transform, Vector3.zero).transform, "");
		// Each group is hidden once its parts are made.
		pause.gameObject.SetActive(false);

		Transform quit = GpObj("ConfirmQuitGroup", t, Vector3.zero).transform;
		GpText("DO_YOU_WANT_TO_QUIT", quit, "Do you want to quit?");
		pm.buttonQuitYes = GpButton("ButtonQuitYes", quit, "YES");
		pm.buttonQuitNo = GpButton("ButtonQuitNo", quit, "NO");
		quit.gameObject.SetActive(false);

		Transform options = GpObj("OptionsGroup", t, Vector3.zero).transform;
		pm.buttonSoundToggle = GpButton("ButtonSound", options, "SOUND");
		pm.buttonMusicToggle = GpButton("ButtonMusic", options, "MUSIC");
		pm.buttonVoiceFXToggle = GpButton("ButtonVoiceFX", options, "VOICEFX");
		pm.buttonSetGameplayButtonPositions = GpButton("ButtonCustomizeControls", options, "CUSTOMIZE_CONTROLS");
		pm.buttonOptionsBack = GpButton("ButtonOptionsBack", options, "BACK");
		options.gameObject.SetActive(false);

		Transform help = GpObj("HelpGroup", t, Vector3.zero).transform;
		pm.buttonHelpBack = GpButton("ButtonHelpBack", help, "BACK");
		help.gameObject.SetActive(false);

		Transform positions = GpObj("ButtonPositionsGroup", t, Vector3.zero).transform;
		pm.buttonResetButtonPositions = GpButton("ButtonResetPositions", positions, "RESET");
		pm.buttonBackButtonPositions = GpButton("ButtonPositionsBack", positions, "BACK");
		positions.gameObject.SetActive(false);
		// Made after the button-positions group, so its + and - buttons take slots 14 and 15.
		pm.draggButtonsParent = GpLayoutEditor(t, input);

		// A hidden group with a BACK button each for Moga, MogaPro and BluetoothHelp, the last
		// going to buttonBluetoothHelpBack.
		foreach (string group in new[] { "Moga", "MogaPro", "BluetoothHelp" })
		{
			Transform g = GpObj(group + "Group", t, Vector3.zero).transform;
			Button back = GpButton("Button" + group + "Back", g, "BACK");
			if (group == "Moga") pm.buttonBackMoga = back;
			else if (group == "MogaPro") pm.buttonBackMogaPro = back;
			else pm.buttonBluetoothHelpBack = back;
			g.gameObject.SetActive(false);
		}
		// Added to the options group after the three groups above, so they take slots 19 and 20.
		pm.buttonBluetoothToggle = GpButton("ButtonBluetooth", options, "BLUETOOTH");
		pm.buttonBluetoothHelp = GpButton("ButtonBluetoothHelp", options, "BLUETOOTH_HELP");
		pm.NGUIparent = GpObj("CustomizeControlsPanel", t, Vector3.zero);
		// The Back button also carries a GameButton, which is what buttonBackFromNGUI holds.
		pm.buttonBackFromNGUI = GpButton("ButtonControlsBack", pm.NGUIparent.transform, "BACK").gameObject.AddComponent<GameButton>();
		pm.NGUIparent.SetActive(false);
		pm.buttonMoreGames = GpButton("ButtonMoreGames", t, "MORE_GAMES");
		// One prefab serves both fields.
		pm.popupBuyAllCharactersPrefab = pm.popupBuyAllCharactersPrefabOuya = GpBuyPopUp(t.position);

		// after death: XP bar, restart, level select, upgrades, perks, next unlock
		pm.groupAfterDeathMenu = GpObj("AfterDeathGroup", t, Vector3.zero);
		Transform dead = pm.groupAfterDeathMenu.transform;
		pm.buttonRestart = GpButton("ButtonRestart", dead, "CLICK_HERE_TO_START");
		pm.buttonRestart.setSelectedOnEnable = true;
		pm.restartButtonRightTransform = GpObj("RestartRight", dead, new Vector3(14f, -8f, 0f)).transform;
		pm.buttonLevelSelect = GpButton("ButtonLevelSelect", dead, "LEVEL SELECT");
		pm.buttonLevelUpCharacters = GpButton("ButtonLevelUpCharacters", dead, "UPGRADE");
		pm.XpProgressBarFrame = GpObj("XpBarFrame", dead, Vector3.zero);
		pm.XpProgressBar = GpObj("XpBar", pm.XpProgressBarFrame.transform, Vector3.zero).AddComponent<ProgressBarXP>();
		pm.XpProgressBar.fill = GpObj("Fill", pm.XpProgressBar.transform, Vector3.zero).transform;
		pm.playerLevelText = GpText("PlayerLevel", dead, "");
		pm.textBelowXPBar = GpText("TextBelowXPBar", dead, "");
		pm.multiplierText = GpText("Multiplier", dead, "");
		pm.currentScore = GpText("CurrentScore", GpObj("Score", dead, Vector3.zero).transform, "");
		Transform scores = GpObj("Scores", dead, Vector3.zero).transform;
		pm.scorePlayerRed = GpText("ScoreRed", scores, "");
		pm.scorePlayerBlue = GpText("ScoreBlue", scores, "");
		pm.playerLevelTextPositionInMultiplayer = GpObj("PlayerLevelMultiplayer", dead, Vector3.zero).transform;
		pm.notificationBadge = GpObj("PointsBadge", pm.buttonLevelUpCharacters.transform, Vector3.zero).transform;
		pm.notificationBadgeText = GpText("PointsBadgeText", pm.notificationBadge, "");
		// Two next-unlock groups, each a text and a thumb; the extra texts go in through the
		// text's parent, RequiredSmall and UnlockCost in group 1, RequiredLarge in group 0.
		pm.nextUnlockText = new TextMesh[2];
		pm.nextUnlockThumb = new Renderer[2];
		for (int i = 0; i < 2; i++)
		{
			Transform g = GpObj("NextUnlock" + i, dead, Vector3.zero).transform;
			pm.nextUnlockText[i] = GpText("NextUnlockText", g, "");
			pm.nextUnlockThumb[i] = GpBox("NextUnlockThumb", g, Vector3.zero, Vector3.zero).renderer;
		}
		pm.textMeshRequiredSmall = GpText("RequiredSmall", pm.nextUnlockText[1].transform.parent, "");
		pm.textMeshUnlockCost = GpText("UnlockCost", pm.nextUnlockText[1].transform.parent, "");
		pm.textMeshRequiredLarge = GpText("RequiredLarge", pm.nextUnlockText[0].transform.parent, "");
		// Perk lists at x -4 and 4, each with a nav element; only the first is marked to be
		// selected on enable.
		pm.perkScrollList1 = GpObj("PerkList1", dead, new Vector3(-4f, -3f, 0f)).AddComponent<UIScrollList>();
		pm.perkScrollList2 = GpObj("PerkList2", dead, new Vector3(4f, -3f, 0f)).AddComponent<UIScrollList>();
		pm.perkScrollList1.gameObject.AddComponent<ScrollListNavElement>().setSelectedOnEnable = true;
		pm.perkScrollList2.gameObject.AddComponent<ScrollListNavElement>();
		// The list item prefab: menu layer, a 1.5 collider, a text, a thumb and a highlight.
		GameObject item = Engine.CreatePrefab("PerkItem");
		item.layer = GpMenu;
		item.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1.5f, 1f);
		ScrollListItem listItem = item.AddComponent<ScrollListItem>();
		listItem.textMesh = GpText("Text", item.transform, "");
		listItem.thumbImage = GpBox("Thumb", item.transform, Vector3.zero, Vector3.zero).renderer;
		listItem.highlight = GpBox("Highlight", item.transform, Vector3.zero, Vector3.zero).renderer;
		pm.scrollListItemPrefab = item;
		pm.thumbsPerks = GpMaterials("Perk", 7);
		pm.groupAfterDeathMenu.SetActive(false);

		// character upgrades
		Transform upgrades = GpObj("UpgradeGroup", t, Vector3.zero).transform;
		pm.buttonBackFromLvlUpCharacters = GpButton("ButtonUpgradeBack", upgrades, "BACK");
		pm.buttonBuyPoints = GpButton("ButtonBuyPoints", upgrades, "BUY_SOME_POINTS");
		pm.pointsText = GpText("Points", upgrades, "");
		pm.buttonsCharactersPool = GpObj("Cards", upgrades, Vector3.zero).transform;
		// One card for each CharacterType whose value is 0 up to PerkSlots, all under the Cards
		// pool.
		for (int i = 0; i <= (int)PlayerType.CharacterType.PerkSlots; i++) GpCard(pm.buttonsCharactersPool, (PlayerType.CharacterType)i);
		upgrades.gameObject.SetActive(false);
		pm.groupBuyPointsMenu = GpObj("BuyPointsGroup", t, Vector3.zero);
		Transform buy = pm.groupBuyPointsMenu.transform;
		pm.buttonBuyPoints5 = GpButton("ButtonBuy5", buy, "5");
		pm.buttonBuyPoints15 = GpButton("ButtonBuy15", buy, "15");
		pm.buttonBuyPoints25 = GpButton("ButtonBuy25", buy, "25");
		pm.buttonBuyPoints50 = GpButton("ButtonBuy50", buy, "50");
		pm.buttonBuyPoints100 = GpButton("ButtonBuy100", buy, "100");
		pm.buttonBuyPointsBack = GpButton("ButtonBuyPointsBack", buy, "BACK");
		pm.buyPointsMessage = GpText("BuyPointsMessage", buy, "");
		pm.groupBuyPointsMenu.SetActive(false);
		// The connection message and its two buttons sit straight under the root and start hidden.
		pm.buyPointsConnectionMessage = GpText("BuyPointsConnection", t, "");
		pm.buyPointsConnectionMessage.gameObject.SetActive(false);
		pm.buttonBuyPointsConnectionBack = GpButton("ButtonConnectionBack", t, "BACK");
		pm.buttonFinishTransaction = GpButton("ButtonFinishTransaction", t, "OK");
		pm.buttonBuyPointsConnectionBack.gameObject.SetActive(false);
		pm.buttonFinishTransaction.gameObject.SetActive(false);
		return pm;
	}

	// The demo's buy pop-up (a prefab the pause menu copies when a demo-locked card is clicked).
	static PopUpScreenshotsLevels GpBuyPopUp(Vector3 position)
	{
		// Its own root, on the menu layer at the pause root's position, so its three buttons take
		// menu-layer slots measured from that same point; GpPrefabFill then fills its unset
		// fields.
		GameObject go = Engine.CreatePrefab("PopUpBuyAllCharacters");
		go.layer = GpMenu;
		go.transform.position = position;
		PopUpScreenshotsLevels popUp = go.AddComponent<PopUpScreenshotsLevels>();
		popUp.buttonDismissPopup = GpButton("buttonDismissPopup", go.transform, "Later");
		popUp.buttonGetFullVersion = GpButton("buttonGetFullVersion", go.transform, "GET_FULL_GAME");
		popUp.buttonUnlockAllLevels = GpButton("buttonUnlockAllLevels", go.transform, "UNLOCK");
		popUp.buyLevelsText = GpText("buyLevelsText", popUp.buttonUnlockAllLevels.transform, "");
		GpPrefabFill(go);
		return popUp;
	}

	// One upgrade card; its values are the level data: damage (and range) at level 0 .. 2, lives, perk slots.
	static void GpCard(Transform pool, PlayerType.CharacterType type)
	{
		bool perks = type == PlayerType.CharacterType.PerkSlots;
		GameObject go = GpObj("Card" + type, pool, Vector3.zero);
		CharacterCard card = perks ? go.AddComponent<PerksCharacterCard>() : go.AddComponent<CharacterCard>();
		card.playerType = type;
		int order = Array.IndexOf(GConst.UNLOCK_ORDER, type);
		// Positions 0 to 3 in GConst.UNLOCK_ORDER cost nothing, later ones 25 muffins per step
		// (position 4 costs 25, 5 costs 50); a type missing from the order gives -1 and is free
		// too.
		card.muffinsRequiredToUnlock = order < 4 ? 0 : (order - 3) * 25;
		// Three upgrade levels, seven for the perk-slot card.
		int levels = perks ? 7 : 3;
		card.pointsRequiredPerLevelUpgrade = new int[levels];
		card.propertyValues = new CharacterCard.ValueWRTLevelArray[2];
		card.minMaxValuesPerProperty = new CharacterCard.MinMaxValuePair[2];
		for (int p = 0; p < 2; p++)
		{
			card.propertyValues[p] = new CharacterCard.ValueWRTLevelArray { percentActiveByLevel = new int[levels] };
			// Integer percent 100 * (l + 1) / levels: 33, 66, 100 for three levels; 14, 28, 42,
			// 57, 71, 85, 100 for seven.
			for (int l = 0; l < levels; l++) card.propertyValues[p].percentActiveByLevel[l] = 100 * (l + 1) / levels;
		}
		// Level l costs l + 1 points: 1, 2, 3 for three levels.
		for (int l = 0; l < levels; l++) card.pointsRequiredPerLevelUpgrade[l] = l + 1;
		// Property 0 runs from its base to twice it: Bull 5 to 10, RainbowMan 200 to 400, others
		// 25 to 50; property 1 is 10 to 20 for all.
		float damage = type == PlayerType.CharacterType.Bull ? 5f : type == PlayerType.CharacterType.RainbowMan ? 200f : 25f;
		card.minMaxValuesPerProperty[0] = new CharacterCard.MinMaxValuePair { minValue = damage, maxValue = damage * 2f };
		card.minMaxValuesPerProperty[1] = new CharacterCard.MinMaxValuePair { minValue = 10f, maxValue = 20f };
		card.properties = new List<ProgressBar> { GpBar("Property0", go.transform), GpBar("Property1", go.transform) };
		card.propertiesNextLevel = new List<ProgressBar> { GpBar("NextProperty0", go.transform), GpBar("NextProperty1", go.transform) };
		// The slot button shares the card's name, "Card" plus the type; Target prefers the object
		// with a Button, so a click by that name hits this button, not the card.
		card.buttonSlot = GpButton("Card" + type, go.transform, type.ToString());
		card.buttonUpgrade = GpButton("ButtonUpgrade" + type, go.transform, "UPGRADE");
		card.star1 = GpBox("Star1", go.transform, Vector3.zero, Vector3.zero).renderer;
		card.star2 = GpBox("Star2", go.transform, Vector3.zero, Vector3.zero).renderer;
		card.star3 = GpBox("Star3", go.transform, Vector3.zero, Vector3.zero).renderer;
		card.textLevelZoomedIn = GpText("Level", GpObj("Info", GpObj("Zoomed", go.transform, Vector3.zero).transform, Vector3.zero).transform, "");
		// Hides the Zoomed group, the level text's grandparent.
		card.textLevelZoomedIn.transform.parent.parent.gameObject.SetActive(false);
		card.textCharacterDescription = GpText("Description", go.transform, "");
		// The zoomed-in place is a child of the pool, not of the card.
		card.zoomedInTransform = GpObj("ZoomedIn", pool, Vector3.zero).transform;
		card.thumbImageZoomedIn = GpBox("ThumbIn", go.transform, Vector3.zero, Vector3.zero).renderer;
		card.thumbImageZoomedOut = GpBox("ThumbOut", go.transform, Vector3.zero, Vector3.zero).renderer;
		PerksCharacterCard perkCard = card as PerksCharacterCard;
		if (perkCard != null)
		{
			perkCard.star4 = GpBox("Star4", go.transform, Vector3.zero, Vector3.zero).renderer;
			perkCard.star5 = GpBox("Star5", go.transform, Vector3.zero, Vector3.zero).renderer;
			perkCard.star6 = GpBox("Star6", go.transform, Vector3.zero, Vector3.zero).renderer;
			perkCard.perkThumbsRenderers = new Renderer[6];
			for (int i = 0; i < 6; i++) perkCard.perkThumbsRenderers[i] = GpBox("PerkThumb" + i, go.transform, Vector3.zero, Vector3.zero).renderer;
		}
	}

	// The non-Steam HUD layout editor: draggable copies of the HUD buttons, seen by the pause camera as the HUD
	// looks in play (same names and local places, so the saved places are the HUD's).
	static Transform GpLayoutEditor(Transform t, InputController input)
	{
		GameObject go = GpObj("LayoutEditor", t, new Vector3(0f, 0f, 0f));
		// Scale follows the camera size: a size of 5.77 gives scale 1, 11.54 gives 2.
		go.transform.localScale = Vector3.one * (GConst.CAMERA_STEAM_SIZE / 5.77f);
		GUILayoutCreator creator = go.AddComponent<GUILayoutCreator>();
		// Shares the HUD's layouts array, so editor and HUD hold the same layout objects.
		creator.guilayouts = input.mainGUILayouts;
		creator.arrowLeft = GpHudButton("ArrowLeft", go.transform, 0).gameObject.AddComponent<DraggButton>();
		creator.arrowRight = GpHudButton("ArrowRight", go.transform, 1).gameObject.AddComponent<DraggButton>();
		creator.attack = GpHudButton("AttackButton", go.transform, 2).gameObject.AddComponent<DraggButton>();
		creator.jump = GpHudButton("JumpButton", go.transform, 3).gameObject.AddComponent<DraggButton>();
		creator.slowDownperk = GpHudButton("PerkButton", go.transform, 4).gameObject.AddComponent<DraggButton>();
		// The illegal zone takes place index 5, the pause button's spot.
		creator.illegalZone = GpHudButton("IllegalZone", go.transform, 5).gameObject.AddComponent<DraggButton>();
		creator.centerPoint = GpObj("Center", go.transform, Vector3.zero).transform;
		creator.buttonPlusSize = GpButton("ButtonPlusSize", go.transform, "+");
		creator.buttonMinusSize = GpButton("ButtonMinusSize", go.transform, "-");
		go.SetActive(false);
		return go.transform;
	}

	// ---- the Instantiator and its pools ----

	static void GpInstantiator()
	{
		GameObject go = Obj("Instantiator");
		Instantiator inst = go.AddComponent<Instantiator>();
		// Its NetworkView is the second made in the build, after the controller's.
		go.AddComponent<NetworkView>();
		inst.debugMaxEnemiesOnScreen = 100;
		// Three normal muffins, one silver, one gold, all with the same muffin setup.
		inst.normalMuffinsPool = GpPool("NormalMuffins", 3, GpMuffin);
		inst.silverMuffinsPool = GpPool("SilverMuffins", 1, GpMuffin);
		inst.goldMuffinsPool = GpPool("GoldMuffins", 1, GpMuffin);
		inst.groundFlamesPool = GpPool("GroundFlames", 4, g => { g.AddComponent<BoxCollider>().isTrigger = true; g.AddComponent<GroundFlames>(); });
		inst.pandaSlamSmokePool = GpPool("PandaSlamSmokes", 2, g => { g.AddComponent<ParticleEmitter>(); g.AddComponent<ParticleRenderer>(); });
		// Each name must be a public Instantiator field; each gets a pool of three particle
		// holders.
		foreach (string pool in new[] { "pumpkinExplosionsPool", "eggExplosionsPool", "enemyImpactsSmallPool", "enemyImpactsLargePool",
			"starsSparksLargePool", "electricitySparksLargePool", "unicornPoopExplosionsPool" })
			typeof(Instantiator).GetField(pool).SetValue(inst, GpPool(pool, 3, GpParticles));
		// Each ice-crack pool holds three objects with a CubeCracking clip.
		inst.CrackingIce4SmallEnemiesPool = GpPool("CrackingIceSmall", 3, g => g.AddComponent<Animation>().clip = new AnimationClip { name = "CubeCracking" });
		inst.CrackingIce4LargeEnemiesPool = GpPool("CrackingIceLarge", 3, g => g.AddComponent<Animation>().clip = new AnimationClip { name = "CubeCracking" });
		inst.CrackingIceWallPool = GpPool("CrackingIceWalls", 3, g => g.AddComponent<Animation>().clip = new AnimationClip { name = "CubeCracking" });
		inst.rainbowTrailsPool = GpPool("RainbowTrails", 2, g => g.AddComponent<TrailRenderer>());
		inst.stickyArrowsPool = GpPool("StickyArrows", 4, g => { g.AddComponent<MeshRenderer>(); g.AddComponent<StickyArrow>(); });
		inst.stickyShurikensPool = GpPool("StickyShurikens", 4, g => { g.AddComponent<MeshRenderer>(); g.AddComponent<StickyArrow>(); });
		inst.blackHolesPool = GpPool("BlackHoles", 2, g => { g.AddComponent<MeshRenderer>(); g.AddComponent<BlackHole>(); });
		inst.stickyFireTrailsPool = GpPool("StickyFireTrails", 3, g => g.AddComponent<StickyFireTrails>());
		// Each item's Score3DText points at a TextMesh on the same object.
		inst.scoreTextsPool = GpPool("ScoreTexts", 5, g => g.AddComponent<Score3DText>().textMesh = g.AddComponent<TextMesh>());
		inst.floatingTextsPool = GpPool("FloatingTexts", 3, g => g.AddComponent<Score3DText>().textMesh = g.AddComponent<TextMesh>());
		inst.starsHitL = Add<ParticleEmitter>("StarsHitL");
		inst.starsHitR = Add<ParticleEmitter>("StarsHitR");
		inst.activeEnemies = new List<EnemyModel>();
		inst.formationsTree = GpFormations();
	}

	// A parent with inactive copies made by 'make' (as the pools wait until used).
	static Transform GpPool(string name, int count, Action<GameObject> make, Transform parent = null)
	{
		// Items are named name_0, name_1 and so on, filled by 'make' while active and hidden
		// after; with no parent the pool is a root object.
		Transform pool = GpObj(name, parent, Vector3.zero).transform;
		for (int i = 0; i < count; i++)
		{
			GameObject item = GpObj(name + "_" + i, pool, Vector3.zero);
			make(item);
			item.SetActive(false);
		}
		return pool;
	}

	static void GpParticles(GameObject go)
	{
		ParticleSystemActivator particles = go.AddComponent<ParticleSystemActivator>();
		// One emitter and a one-entry one-shot flag array to match it.
		particles.particleEmitters = new[] { go.AddComponent<ParticleEmitter>() };
		particles.emmiterIsOneShot = new[] { true };
	}

	static void GpMuffin(GameObject go)
	{
		// Plain muffins use MuffinScript; the overload takes any subtype, as the Christmas gifts
		// do.
		GpMuffin(go, typeof(MuffinScript));
	}

	static void GpMuffin(GameObject go, Type kind)
	{
		go.AddComponent<AudioSource>();
		go.AddComponent<SphereCollider>().isTrigger = true;
		ObjectDrop drop = go.AddComponent<ObjectDrop>();
		// An ObjectDrop that hits only the ground layer, mask 1 << 8 = 256; 'kind' must be a
		// MuffinScript type for the cast below.
		drop.collisionMask = 1 << GpGround;
		MuffinScript muffin = (MuffinScript)go.AddComponent(kind);
		muffin.lightRays = GpObj("LightRays", go.transform, Vector3.zero).transform;
		muffin.muffinCupRenderer = GpBox("Cup", go.transform, Vector3.zero, Vector3.zero).renderer;
		muffin.muffinCookieRenderer = GpBox("Cookie", go.transform, Vector3.zero, Vector3.zero).renderer;
	}

	// Enemy formations by difficulty: (enemy type, spawn side -1/0/1, seconds to the next; -1 ends).
	static Instantiator.FormationPool[] GpFormations()
	{
		// Each formation is a flat list of triples: { 0, -1, 1.5, 0, 1, -1 } reads as type 0 from
		// side -1, 1.5 s to the next, then type 0 from side 1, which ends the formation.
		float[][][] data =
		{
			new[] { new float[] { 0, -1, 1.5f, 0, 1, -1 }, new float[] { 0, 1, 1.5f, 0, -1, -1 }, new float[] { 1, 0, -1 } },
			new[] { new float[] { 0, -1, 1, 0, -1, 1, 1, 1, -1 }, new float[] { 2, 0, 1, 0, 1, -1 } },
			new[] { new float[] { 0, -1, 0.5f, 0, 1, 0.5f, 1, 0, 1, 2, 0, -1 } },
		};
		var tree = new Instantiator.FormationPool[data.Length];
		for (int d = 0; d < data.Length; d++)
		{
			// Difficulties are 0, 1, 2 in array order, each with 2 s between formations.
			tree[d] = new Instantiator.FormationPool { difficulty = d, timeBetweenFormations = 2f, formations = new List<Instantiator.Formation>() };
			foreach (float[] f in data[d]) tree[d].formations.Add(new Instantiator.Formation(f));
		}
		return tree;
	}

	// ---- the player prefab: one child per playable CharacterType, in enum order ----

	static PlayerController GpPlayerPrefab()
	{
		GameObject player = Engine.CreatePrefab("Player");
		player.layer = GpPlayer;
		CharacterController body = player.AddComponent<CharacterController>();
		// The capsule's centre is 1 up and its height 2, so it spans y 0 to 2 from the origin,
		// radius 0.4.
		body.center = new Vector3(0f, 1f, 0f);
		body.radius = 0.4f;
		body.height = 2f;
		player.AddComponent<AudioSource>();
		PlayerController pc = player.AddComponent<PlayerController>();
		pc.jumpSpeed = 15f;
		player.AddComponent<NetworkView>();
		player.AddComponent<NetworkPlayerSync>();
		player.AddComponent<NetworkPlayerSyncGC>();
		pc.ammoSpawnPosition = GpObj("AmmoSpawn", player.transform, new Vector3(0.35f, 1f, 0f)).transform;
		pc.speedTrail = GpObj("SpeedTrail", player.transform, Vector3.zero).AddComponent<TrailRenderer>();
		pc.santaSack = GpObj("SantaSack", player.transform, Vector3.zero);
		pc.transformSound = new AudioClip { name = "Transform" };
		// One child per CharacterType from 0 through Yeti, named by the type.
		for (int i = 0; i <= (int)PlayerType.CharacterType.Yeti; i++) GpCharacter(player.transform, (PlayerType.CharacterType)i);
		pc.speedTrail.gameObject.SetActive(false);
		pc.santaSack.SetActive(false);
		// Filled before relayering, so objects the filler adds end on layer 0 too.
		GpPrefabFill(player);
		// only the body is on the player layer (what touches it there is the player itself)
		foreach (Transform part in player.GetComponentsInChildren<Transform>(true)) if (part != player.transform) part.gameObject.layer = 0;
		return pc;
	}

	static void GpCharacter(Transform player, PlayerType.CharacterType type)
	{
		GameObject go = GpObj(type.ToString(), player, Vector3.zero);
		// Types with no class of their own get the base PlayerType.
		Type kind = type == PlayerType.CharacterType.Knight ? typeof(Knight) : type == PlayerType.CharacterType.Grizzly ? typeof(Grizzly)
			: type == PlayerType.CharacterType.RainbowMan ? typeof(MrRainbow) : type == PlayerType.CharacterType.Bull ? typeof(Bull)
			: type == PlayerType.CharacterType.Panda ? typeof(Panda) : type == PlayerType.CharacterType.Yeti ? typeof(SnowMan) : typeof(PlayerType);
		PlayerType character = (PlayerType)go.AddComponent(kind);
		character.playerMesh = GpBox("Mesh", go.transform, new Vector3(0f, 1f, 0f), Vector3.zero).transform;
		character.anim = character.playerMesh.gameObject.AddComponent<Animation>();
		character.shootUpperMixingTransform = GpObj("UpperBody", character.playerMesh, Vector3.zero).transform;
		character.ammoMaterials = GpMaterials(type + "Ammo", 3);
		character.shootSound = new AudioClip { name = type + "Shoot" };
		character.soundAppear = new AudioClip { name = type + "Appear" };
		switch (type)
		{
		case PlayerType.CharacterType.Grizzly:
			Grizzly grizzly = (Grizzly)character;
			// Claw triggers at x = 1 and x = -1 and a wider 4 x 2 x 2 spin trigger between them,
			// all built inactive by GpClaw.
			grizzly.triggerL = GpClaw("ClawLeft", go.transform, new Vector3(1f, 1f, 0f));
			grizzly.triggerR = GpClaw("ClawRight", go.transform, new Vector3(-1f, 1f, 0f));
			grizzly.triggerSpin = GpClaw("ClawSpin", go.transform, new Vector3(0f, 1f, 0f));
			grizzly.triggerSpin.GetComponent<BoxCollider>().size = new Vector3(4f, 2f, 2f);
			break;
		case PlayerType.CharacterType.Panda:
			Panda panda = (Panda)character;
			GameObject slam = GpObj("SlamTrigger", go.transform, new Vector3(0f, 0.5f, 0f));
			slam.AddComponent<BoxCollider>().isTrigger = true;
			panda.slamTriggerComponent = slam.AddComponent<PandaSlamTrigger>();
			panda.dustColors = new Color[] { Color.white, Color.gray, Color.yellow };
			break;
		case PlayerType.CharacterType.Bull:
			GameObject sparks = GpObj("Sparks", go.transform, Vector3.zero);
			GpParticles(sparks);
			((Bull)character).particleSparks = sparks.GetComponent<ParticleSystemActivator>();
			break;
		case PlayerType.CharacterType.Yeti:
			SnowMan snowMan = (SnowMan)character;
			// The Yeti's pools hang under its own child: three small and three large ice cubes and
			// two 1 x 3 x 1 ice walls with their fall values.
			snowMan.smallIceCubesPool = GpPool("SmallIceCubes", 3, g => GpIceCube(g, IceCube.IceType.Small), go.transform);
			snowMan.largeIceCubesPool = GpPool("LargeIceCubes", 3, g => GpIceCube(g, IceCube.IceType.Large), go.transform);
			snowMan.iceWallsPool = GpPool("IceWalls", 2, g =>
			{
				g.AddComponent<BoxCollider>().size = new Vector3(1f, 3f, 1f);
				g.AddComponent<AudioSource>();
				g.AddComponent<MeshRenderer>();
				IceWall wall = g.AddComponent<IceWall>();
				wall.gravity = 30f;
				wall.yOffset = -0.5f;
				wall.maxFallSpeed = 30f;
				wall.crackMaerials = GpMaterials("IceWallCrack", 3);
			}, go.transform);
			// Snowballs are the only projectiles here with gravity, 8.
			character.projectilePool = GpProjectiles(go.transform, "Snowballs", WeaponTable.SPEED_EGG, 8f, 0f);
			break;
		case PlayerType.CharacterType.Monkey:
			character.projectilePool = GpPool("Bananas", 2, g =>
			{
				g.AddComponent<BoxCollider>().isTrigger = true;
				g.AddComponent<AudioSource>();
				GpBox("Mesh", g.transform, Vector3.zero, Vector3.zero);
				g.AddComponent<BoomerangScript>();
			}, go.transform);
			break;
		case PlayerType.CharacterType.PumpKing:
			character.projectilePool = GpPool("Pumpkins", 3, g =>
			{
				CharacterController cc = g.AddComponent<CharacterController>();
				cc.radius = 0.25f;
				cc.height = 0.5f;
				g.AddComponent<BoxCollider>().isTrigger = true;
				GpBox("Mesh", g.transform, Vector3.zero, Vector3.zero);
				g.AddComponent<Pumpkin>();
			}, go.transform);
			break;
		case PlayerType.CharacterType.RainbowMan:
			// Nukes fly without gravity and explode with WeaponTable.FINAL_RADIUS_NUKE.
			character.projectilePool = GpProjectiles(go.transform, "Nukes", WeaponTable.SPEED_NUKE, 0f, WeaponTable.FINAL_RADIUS_NUKE);
			((MrRainbow)character).rainbowTrailRenderer = GpObj("RainbowTrail", go.transform, Vector3.zero).AddComponent<TrailRenderer>();
			break;
		default:
			// Every other type shoots arrows; the Knight also gets a second arrow pool for heavy
			// shots.
			character.projectilePool = GpProjectiles(go.transform, "Arrows", WeaponTable.SPEED_DOUBLE_ARROW, 0f, 0f);
			if (type == PlayerType.CharacterType.Knight)
				((Knight)character).heavyProjectilePool = GpProjectiles(go.transform, "HeavyArrows", WeaponTable.SPEED_DOUBLE_ARROW, 0f, 0f);
			break;
		}
	}

	static Transform GpProjectiles(Transform parent, string name, float speed, float gravity, float radius)
	{
		// Four per pool, each a 0.6 x 0.3 x 1 trigger carrying the given speed, gravity and
		// explosion radius.
		return GpPool(name, 4, g =>
		{
			g.AddComponent<BoxCollider>().isTrigger = true;
			g.GetComponent<BoxCollider>().size = new Vector3(0.6f, 0.3f, 1f);
			GpBox("Mesh", g.transform, Vector3.zero, Vector3.zero);
			Projectile shot = g.AddComponent<Projectile>();
			shot.speed = speed;
			shot.gravity = gravity;
			shot.explosionRadius = radius;
		}, parent);
	}

	static GrizzlyClawTrigger GpClaw(string name, Transform parent, Vector3 localPosition)
	{
		GameObject go = GpObj(name, parent, localPosition);
		go.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
		go.GetComponent<BoxCollider>().isTrigger = true;
		go.SetActive(false);
		return go.AddComponent<GrizzlyClawTrigger>();
	}

	static void GpIceCube(GameObject go, IceCube.IceType type)
	{
		go.AddComponent<MeshRenderer>();
		IceCube cube = go.AddComponent<IceCube>();
		cube.iceType = type;
		cube.frostMaterials = GpMaterials("Frost", 3);
		cube.gravity = 30f;
		cube.maxFallVelocity = 30f;
	}

	// A prefab is no scene object, so the filler skips it: its still-empty fields get objects of its own.
	static void GpPrefabFill(GameObject root)
	{
		// Breadth-first over components, inactive children included; an unset public field gets a
		// child named after it (a GameObject, a Transform, or one with that non-abstract
		// component), and new MonoBehaviours join the queue so their fields are filled the same
		// way.
		var queue = new Queue<MonoBehaviour>(root.GetComponentsInChildren<MonoBehaviour>(true));
		while (queue.Count > 0)
		{
			MonoBehaviour c = queue.Dequeue();
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				object value = f.GetValue(c);
				// Unity objects are tested with Unity's own null comparison; other values go on,
				// but only a null field of a handled type is set.
				if (f.IsInitOnly || (value is UnityEngine.Object && (UnityEngine.Object)value != null)) continue;
				if (f.FieldType == typeof(GameObject)) f.SetValue(c, GpObj(f.Name, c.transform, Vector3.zero));
				else if (f.FieldType == typeof(Transform)) f.SetValue(c, GpObj(f.Name, c.transform, Vector3.zero).transform);
				else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
				{
					Component made = GpObj(f.Name, c.transform, Vector3.zero).AddComponent(f.FieldType);
					f.SetValue(c, made);
					if (made is MonoBehaviour) queue.Enqueue((MonoBehaviour)made);
				}
			}
			GpEmptyCollections(c);
		}
	}

	// ---- a level: the arena, its pools, spawn points, muffin chain and pit ----

	static void BuildLevel(string sceneName)
	{
		// Looked up by scene name in GConst.levelInfo, the last match winning; with no match
		// SplashScreen stays, which has no case in GpLevelParts, so the scene gets only the arena.
		GConst.Level level = GConst.Level.SplashScreen;
		foreach (var info in GConst.levelInfo) if (info.Value.sceneName == sceneName) level = info.Key;

		GameObject root = Obj(sceneName);
		LevelSetUp setup = root.AddComponent<LevelSetUp>();
		Transform t = root.transform;

		// ground and walls (layer 8): a floor with the fire pit in its middle, a low platform on each side,
		// and the top platform where the enemies come in
		Transform geometry = GpObj("Geometry", t, Vector3.zero).transform;
		// Set before the boxes are made, so every box inherits the ground layer.
		geometry.gameObject.layer = GpGround;
		// Floors 15 wide at x = ±9.5 cover -17 to -2 and 2 to 17 with tops at y = 0, leaving a
		// 4-wide pit gap; walls stand at ±17.5 from y = -5 to 25, side platforms top out at 2.6,
		// and the top platform spans x -4 to 4 with its top at 11.
		GpBox("FloorLeft", geometry, new Vector3(-9.5f, -0.5f, 0f), new Vector3(15f, 1f, 4f));
		GpBox("FloorRight", geometry, new Vector3(9.5f, -0.5f, 0f), new Vector3(15f, 1f, 4f));
		GpBox("WallLeft", geometry, new Vector3(-17.5f, 10f, 0f), new Vector3(1f, 30f, 4f));
		GpBox("WallRight", geometry, new Vector3(17.5f, 10f, 0f), new Vector3(1f, 30f, 4f));
		GpBox("PlatformLeft", geometry, new Vector3(-11f, 2.4f, 0f), new Vector3(4f, 0.4f, 4f));
		GpBox("PlatformRight", geometry, new Vector3(11f, 2.4f, 0f), new Vector3(4f, 0.4f, 4f));
		GpBox("TopPlatform", geometry, new Vector3(0f, 10.5f, 0f), new Vector3(8f, 1f, 4f));

		// Pit flames 6 below the floor, at x ±1.5 inside the gap.
		setup.flamesPitOneShotLeft = GpObj("PitFlamesLeft", t, new Vector3(-1.5f, -6f, 0f)).AddComponent<ParticleEmitter>();
		setup.flamesPitOneShotRight = GpObj("PitFlamesRight", t, new Vector3(1.5f, -6f, 0f)).AddComponent<ParticleEmitter>();
		// The rope fills the 4-wide gap; its parent is the level root, not Geometry, so its ground
		// layer is set directly, and it starts hidden.
		setup.ropeOverPit = GpBox("RopeOverPit", t, new Vector3(0f, -0.5f, 0f), new Vector3(4f, 1f, 4f));
		setup.ropeOverPit.layer = GpGround;
		setup.ropeOverPit.SetActive(false);
		setup.easyLevelLayout = GpObj("EasyLayout", t, Vector3.zero);
		setup.hardLevelLayout = GpObj("HardLayout", t, Vector3.zero);
		setup.hardLevelLayout.SetActive(false);

		// enemies come in on the top platform, the left one heading right and the right one left
		setup.enemySpawnPositionsPool = GpObj("EnemySpawnPositions", t, Vector3.zero).transform;
		// At y = 11.1, just above the top platform's top at 11.
		GpObj("EnemySpawnLeft", setup.enemySpawnPositionsPool, new Vector3(-1.5f, 11.1f, 0f));
		GpObj("EnemySpawnRight", setup.enemySpawnPositionsPool, new Vector3(1.5f, 11.1f, 0f));
		setup.spawnerParticleEmitter = new[] { Add<ParticleEmitter>("SpawnerLeft", t), Add<ParticleEmitter>("SpawnerRight", t) };
		setup.spawnerParticleEmitterOnce = new[] { Add<ParticleEmitter>("SpawnerOnceLeft", t), Add<ParticleEmitter>("SpawnerOnceRight", t) };
		// Six small 0.8 x 1, three big 1.2 x 2 and three flying 0.8 x 0.8 enemies.
		setup.smallEnemiesPool = GpPool("SmallEnemies", 6, g => GpMakeEnemy(g, typeof(EnemySmall), 0.8f, 1f), t);
		setup.bigEnemiesPool = GpPool("BigEnemies", 3, g => GpMakeEnemy(g, typeof(EnemyLarge), 1.2f, 2f), t);
		setup.flyingEnemiesPool = GpPool("FlyingEnemies", 3, g => GpMakeEnemy(g, typeof(EnemyFlying), 0.8f, 0.8f), t);
		setup.maxEnemiesAtATime = 8;

		setup.playerSpawnPositionsPool = GpObj("PlayerSpawnPositions", t, Vector3.zero).transform;
		// At x ±6, 0.05 above the floor top.
		GpObj("PlayerSpawnLeft", setup.playerSpawnPositionsPool, new Vector3(-6f, 0.05f, 0f));
		GpObj("PlayerSpawnRight", setup.playerSpawnPositionsPool, new Vector3(6f, 0.05f, 0f));

		// the muffin chain: each point names the points a muffin may go to next
		setup.muffinSpawnPositionsPool = GpObj("MuffinSpawnPositions", t, Vector3.zero).transform;
		// Floor points at y = 1, platform points at 3.5, above the platform tops at 2.6.
		Vector3[] points = { new Vector3(-6f, 1f, 0f), new Vector3(6f, 1f, 0f), new Vector3(-14f, 1f, 0f), new Vector3(14f, 1f, 0f),
			new Vector3(-11f, 3.5f, 0f), new Vector3(11f, 3.5f, 0f) };
		// next[i] holds indices into points: point 0 at (-6, 1) leads to 1, 3 and 5, at (6, 1),
		// (14, 1) and (11, 3.5).
		int[][] next = { new[] { 1, 3, 5 }, new[] { 0, 2, 4 }, new[] { 1, 0, 5 }, new[] { 0, 1, 4 }, new[] { 1, 3, 5 }, new[] { 0, 2, 4 } };
		MuffinSpawnPoint[] chain = new MuffinSpawnPoint[points.Length];
		for (int i = 0; i < points.Length; i++)
		{
			chain[i] = GpObj("MuffinSpawn_" + (i + 1), setup.muffinSpawnPositionsPool, points[i]).AddComponent<MuffinSpawnPoint>();
			chain[i].spawnPointRadius = 0.5f;
		}
		// Linked in a second pass, as a point can name one made after it.
		for (int i = 0; i < points.Length; i++) chain[i].nextMuffinSpawnPoints = Array.ConvertAll(next[i], n => chain[n]);

		GpLevelParts(level, setup, chain);
		// Run again because these components are made after GamePlay's pass.
		GpEditorDefaults();
	}

	// What some levels have besides the arena.
	static void GpLevelParts(GConst.Level level, LevelSetUp setup, MuffinSpawnPoint[] chain)
	{
		Transform t = setup.transform;
		switch (level)
		{
		case GConst.Level.HALLOWEEN:
			// enemies come in at the bottom corner on the player's side; Dracula sends bats every fifth muffin
			setup.enemySpawnPositionsPool.GetChild(0).position = new Vector3(-15.5f, 0.2f, 0f);
			setup.enemySpawnPositionsPool.GetChild(1).position = new Vector3(15.5f, 0.2f, 0f);
			// Dracula waits 14 above the floor, with an art-only body box.
			Dracula dracula = Add<Dracula>("Dracula", t);
			dracula.transform.position = new Vector3(0f, 14f, 0f);
			dracula.draculaBody = GpBox("DraculaBody", dracula.transform, Vector3.zero, Vector3.zero);
			dracula.thunderstrike = Add<Thunderstrike>("Thunderstrike", t);
			dracula.thunderstrike.gameObject.AddComponent<Animation>().AddClip(new AnimationClip { name = "Lightning" }, "Lightning");
			break;
		case GConst.Level.CHRISTMAS:
			// gifts instead of muffins: picked up, carried to the chimney (tagged "Finish") and delivered; Santa brings the next
			Instantiator inst = UnityEngine.Object.FindObjectOfType<Instantiator>();
			inst.normalMuffinsPool = GpPool("Gifts", 3, g => { GpMuffin(g, typeof(SantaGiftScript)); g.AddComponent<Rigidbody>().isKinematic = true; }, t);
			// The chimney is a 2 x 2 x 2 trigger near the left wall at x -15.5.
			GameObject chimney = GpObj("Chimney", t, new Vector3(-15.5f, 1f, 0f));
			chimney.tag = "Finish";
			chimney.AddComponent<BoxCollider>().isTrigger = true;
			chimney.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
			setup.chimneyON = GpObj("ChimneyOn", chimney.transform, Vector3.zero);
			setup.chimneyOFF = GpObj("ChimneyOff", chimney.transform, Vector3.zero);
			setup.chimneyON.SetActive(false);
			setup.santaIsComingAnime = GpObj("SantaIsComing", t, new Vector3(0f, 15f, 0f)).AddComponent<Animation>();
			// One clip per chain point: spawn1 to spawn6 for six points.
			for (int i = 1; i <= chain.Length; i++) setup.santaIsComingAnime.AddClip(new AnimationClip { name = "spawn" + i }, "spawn" + i);
			setup.santaIsComingAnime.gameObject.SetActive(false);
			setup.doorAnimation = GpObj("Door", t, new Vector3(-16f, 1f, 0f)).AddComponent<Animation>();
			setup.doorAnimation.gameObject.AddComponent<AudioSource>();
			setup.doorAnimation.AddClip(new AnimationClip { name = "Take 001" }, "Take 001");
			// The teleport point is at the enemy spawns' height, 11.1.
			setup.playerTeleportPoint = GpObj("TeleportPoint", t, new Vector3(0f, 11.1f, 0f)).transform;
			setup.soundSantaIsComing = new AudioClip { name = "SantaIsComing" };
			setup.soundDoorSlam = new AudioClip { name = "DoorSlam" };
			break;
		case GConst.Level.DEMON_GATES:
			// the boss: every muffin makes it throw a lava rock, which comes in on the right and rolls into the pit onto it
			setup.enemySpawnPositionsPool.GetChild(1).position = new Vector3(15f, 0.2f, 0f);
			setup.lavaBoss = Add<LavaBoss>("LavaBoss", t);
			// The boss sits 4 below the floor under the pit and dies after three ball hits.
			setup.lavaBoss.transform.position = new Vector3(0f, -4f, 0f);
			setup.lavaBoss.ballHitsToKill = 3;
			GpObj("BossAnimation", setup.lavaBoss.transform, Vector3.zero).AddComponent<Animation>();
			setup.lavaRocksPool = GpPool("LavaRocks", 3, g =>
			{
				GpMakeEnemy(g, typeof(EnemyLavaBall), 1f, 1f);
				FragmentsBouncer fragments = GpObj("Fragments", g.transform, Vector3.zero).AddComponent<FragmentsBouncer>();
				for (int i = 0; i < 3; i++) GpBox("Fragment" + i, fragments.transform, Vector3.zero, Vector3.zero);
				// Once built, the fragments move to the level root so they are no longer children
				// of the rock, and start hidden.
				fragments.transform.parent = t;
				fragments.gameObject.SetActive(false);
				g.GetComponent<EnemyLavaBall>().fragmentsBouncer = fragments;
			}, t);
			break;
		case GConst.Level.BEANSTALK:
			// the climb: platform modules stacked upwards as the player climbs
			setup.levelModuleController = Add<LevelModuleController>("LevelModules", t);
			// Modules stack 2.6 apart; module 0 has steps at x ±6 and module 1 one at 0, each 2.6
			// above its origin; the module layer is set before the steps so they are ground, and
			// modules start hidden.
			setup.levelModuleController.moduleHeight = 2.6f;
			setup.levelModuleController.firstModulePosition = GpObj("FirstModule", t, Vector3.zero).transform;
			setup.levelModuleController.modulesPool = GpObj("Modules", t, Vector3.zero).transform;
			for (int m = 0; m < 2; m++)
			{
				GameObject module = GpObj("Module" + m, setup.levelModuleController.modulesPool, Vector3.zero);
				module.layer = GpGround;
				foreach (float x in m == 0 ? new[] { -6f, 6f } : new[] { 0f })
					GpBox("Step", module.transform, new Vector3(x, 2.6f, 0f), new Vector3(4f, 0.4f, 4f));
				module.SetActive(false);
			}
			break;
		case GConst.Level.Level_Castle:
		case GConst.Level.Level_GhostTown:
			// a pair of portals: stepping into one comes out of the other
			Portal left = GpPortal("PortalLeft", t, new Vector3(-15.5f, 1f, 0f));
			Portal right = GpPortal("PortalRight", t, new Vector3(15.5f, 1f, 0f));
			// Each portal points at the other.
			left.destinationPortal = right;
			right.destinationPortal = left;
			break;
		}
	}

	static Portal GpPortal(string name, Transform parent, Vector3 position)
	{
		GameObject go = GpObj(name, parent, position);
		// A 1 x 2 x 2 trigger with an Animation on a child.
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(1f, 2f, 2f);
		Portal portal = go.AddComponent<Portal>();
		portal.portalAnimation = GpObj("PortalAnimation", go.transform, Vector3.zero).AddComponent<Animation>();
		return portal;
	}

	static void GpMakeEnemy(GameObject go, Type kind, float width, float height)
	{
		// Set first so the mesh child is on the enemy layer too.
		go.layer = GpEnemy;
		CharacterController cc = go.AddComponent<CharacterController>();
		// The centre is half the height up, so the controller's bottom is the object's origin and
		// its radius half the width.
		cc.center = new Vector3(0f, height * 0.5f, 0f);
		cc.radius = width * 0.5f;
		cc.height = height;
		BoxCollider touch = go.AddComponent<BoxCollider>();
		touch.isTrigger = true;
		touch.center = cc.center;
		// The trigger is 0.2 wider and 0.1 taller around the same centre: a small 0.8 x 1 enemy
		// gets a 1.0 x 1.1 box.
		touch.size = new Vector3(width + 0.2f, height + 0.1f, 1f);
		GpBox("Mesh", go.transform, cc.center, Vector3.zero);
		go.AddComponent(kind);
		go.AddComponent<NetworkView>();
		go.AddComponent<NetworkEnemySync>();
		// Only EnemySmall also gets NetworkEnemySyncGC.
		if (kind == typeof(EnemySmall)) go.AddComponent<NetworkEnemySyncGC>();
	}
}
