/*
 * Runs the in-game pause menu, its options and help screens, the after-death screen with XP bar
 * and perk lists, and the store flow for buying level-up points. Awake caches the restart button's
 * layout, subscribes a handler to each Button's clicked event and restores the sound, music and
 * voice toggles from PrefsWriter. At the end of a run, XpSet scales the gathered XP and saves the
 * new level and points through UpdatePointsAndStuff. It then runs UpdateXPBarWithMultipliers to
 * animate the bar one bonus stage at a time, with displayPlayerLevel and displayXpFromPrefs
 * carrying progress from stage to stage. Purchases start in PurchaseProduct and reach one of
 * several store backends, whose callbacks end in a ShowTransactionStatus variant that credits
 * points and stops the string-named BuyPointsTimer coroutine. Most sub-menus are shown or hidden
 * by toggling the parent GameObject of one of their buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AMG;
using AMG.MetroStore;
using UnityEngine;

public class PauseMenuController : MonoBehaviour, OuyaSDK.IGetProductsListener, OuyaSDK.IPurchaseListener
{
	public GrayscaleEffect mainCameraGrayscaleEffect;

	public Camera pauseCamera;

	public Camera scrollListCamera;

	public GameObject groupAfterDeathMenu;

	public GameObject groupBuyPointsMenu;

	public Button buttonLevelSelect;

	public Button buttonRestart;

	public Button buttonLevelUpCharacters;

	public Transform buttonsCharactersPool;

	/// <summary>
	/// Pool of character cards built over buttonsCharactersPool in Awake; indexed by the integer
	/// value of GConst.UNLOCK_ORDER entries when looking up unlock requirements.
	/// </summary>
	public ObjectPool<CharacterCard> characterUpgradeMenus;

	public Button buttonBackFromLvlUpCharacters;

	public Button buttonBuyPoints;

	public Button buttonResumeGame;

	public Button buttonQuitToMenu;

	public Button buttonOptions;

	public Button buttonHelp;

	public Button buttonSoundToggle;

	public Button buttonMusicToggle;

	public Button buttonVoiceFXToggle;

	public Button buttonSetGameplayButtonPositions;

	public Transform draggButtonsParent;

	public Button buttonOptionsBack;

	public Button buttonHelpBack;

	public Button buttonQuitYes;

	public Button buttonQuitNo;

	public Button buttonResetButtonPositions;

	public Button buttonBackButtonPositions;

	public Button buttonBackMoga;

	public Button buttonBackMogaPro;

	public Button buttonBluetoothToggle;

	public Button buttonBluetoothHelp;

	public Button buttonBluetoothHelpBack;

	public Button buttonMoreGames;

	public GameObject badgePlayHaven;

	public TextMesh badgeTextPlayHaven;

	public Button buttonBuyPoints5;

	public Button buttonBuyPoints15;

	public Button buttonBuyPoints25;

	public Button buttonBuyPoints50;

	public Button buttonBuyPoints100;

	public Button buttonBuyPointsBack;

	public Button buttonBuyPointsConnectionBack;

	public Button buttonFinishTransaction;

	public Button buttonBackToMainMenuFromMultiplayerGC;

	public TextMesh textMeshUnlockCost;

	public TextMesh buyPointsMessage;

	public TextMesh buyPointsConnectionMessage;

	public TextMesh pointsText;

	public TextMesh playerLevelText;

	public TextMesh textBelowXPBar;

	public TextMesh multiplierText;

	public Transform playerLevelTextPositionInMultiplayer;

	public TextMesh scorePlayerRed;

	public TextMesh scorePlayerBlue;

	public TextMesh currentScore;

	public GameObject XpProgressBarFrame;

	public ProgressBarXP XpProgressBar;

	public UIScrollList perkScrollList1;

	public UIScrollList perkScrollList2;

	public GameObject scrollListItemPrefab;

	public TextMesh textMeshRequiredSmall;

	public TextMesh textMeshRequiredLarge;

	public TextMesh[] nextUnlockText;

	public Renderer[] nextUnlockThumb;

	public TextMesh pauseNextCharacterUnlockMuffinCount;

	public TextMesh pauseNextLevelUnlockMuffinCount;

	public Renderer pauseNextUnlockThumb;

	public Material thumbLockedMaterial;

	public Transform notificationBadge;

	public TextMesh notificationBadgeText;

	public Transform restartButtonRightTransform;

	public AudioClip xpLoopSound;

	public AudioClip xpMultiplierSound;

	public AudioClip upgradeSound;

	public AudioClip upgradeNotPossibleSound;

	public AudioClip cardFlipSound;

	public AudioClip cardFlipBackSound;

	public AudioClip buttonClickedSound;

	public Material[] thumbsPerks;

	public PopUpScreenshotsLevels popupBuyAllCharactersPrefab;

	public PopUpScreenshotsLevels popupBuyAllCharactersPrefabOuya;

	public PopUpScreenshotsLevels popupBuyAllCharactersAmazonPrefab;

	public PopUpScreenshotsLevels popupUnlockFullGamePrefab;

	public GameObject ouyaSymbolRestartU;

	public GameObject NGUIparent;

	public GameButton buttonBackFromNGUI;

	/// <summary>
	/// Point counts of the five purchasable packs; GetPointsForProduct and GetPointsForProductOuya
	/// return the same values as literals.
	/// </summary>
	private const int product1Points = 5;

	private const int product2Points = 15;

	private const int product3Points = 25;

	private const int product4Points = 50;

	private const int product5Points = 100;

	private GUITexture mouseCursor;

	private PopUpScreenshotsLevels popupBuyAllCharacters;

	/// <summary>
	/// Local position of the first perk list as laid out in the scene; the single-slot layout moves
	/// it to x = 0, and the two-slot layout puts it back here.
	/// </summary>
	private Vector3 oldPerkSelectPoz;

	/// <summary>
	/// World position of the multiplier text before any slide animation, restored by
	/// StopAnimateMultiplierMessage so every bonus message starts from the same spot.
	/// </summary>
	private Vector3 multiplierTextPoz;

	/// <summary>
	/// Level the XP bar currently shows; UpdateDisplayPointsAndStuffAfterXpBar advances it after
	/// each animated stage so the next stage starts from the right level.
	/// </summary>
	private int displayPlayerLevel;

	private int displayXp;

	/// <summary>
	/// XP inside the displayed level, carried between bar stages together with displayPlayerLevel.
	/// </summary>
	private int displayXpFromPrefs;

	/// <summary>
	/// Perk chosen in the first list, as a PerkType value; list item index is the perk value minus
	/// one, and None means no perk.
	/// </summary>
	private PerkType perkSelected1;

	private PerkType perkSelected2;

	/// <summary>
	/// StoreKit products that GetStoreKitProductForProdId searches; ShowCharacterUpgradeMenu sets
	/// it to null, after which lookups return null.
	/// </summary>
	private List<StoreKitProduct> productsToBuy;

	/// <summary>
	/// Centre placement of the restart button captured in Awake; SetRestartbuttonPosition(true)
	/// restores these three values.
	/// </summary>
	private Vector3 restartButtonInitPos;

	private Vector3 restartButtonInitScale;

	private Vector3 restartButtonColliderSize;

	/// <summary>
	/// True while the restart button sits in the right-corner layout with a half-width collider.
	/// </summary>
	private bool restartButtonInRightCorner;

	private Vector3 playerLevelTextPositionInSinglePlayer;

	private Vector3 textBelowXPBarInitialLocalScale;

	/// <summary>
	/// All-characters product from the Ouya store; while it is null, opening the character upgrade
	/// menu on Ouya builds requests it again.
	/// </summary>
	private OuyaSDK.Product moreCharactersOuyaProduct;

	/// <summary>
	/// Tells the shared OuyaGetProductsOnSuccess callback whether the reply is the point-pack list
	/// (MORE_LEVELS) or the all-characters lookup.
	/// </summary>
	private OuyaRequestType ouyaRequestType = OuyaRequestType.MORE_LEVELS;

	/// <summary>
	/// Button label for the unlock-all-characters popup, replaced by localized text in Start and by
	/// price text when product prices arrive.
	/// </summary>
	private string textUnlockAllCharactersPrice = "Unlock";

	private List<OuyaSDK.Receipt> m_receipts = new List<OuyaSDK.Receipt>();

	/// <summary>
	/// Latest Ouya product list, replaced on each successful product request; purchased identifiers
	/// are resolved against it.
	/// </summary>
	private List<OuyaSDK.Product> ouya_products = new List<OuyaSDK.Product>();

	/// <summary>
	/// Local position of the level text captured in Awake, before any multiplayer repositioning.
	/// </summary>
	public Vector3 PlayerLevelTextPositionInSinglePlayer
	{
		get
		{
			return this.playerLevelTextPositionInSinglePlayer;
		}
	}

	public bool RestartButtonInRightCorner
	{
		get
		{
			return this.restartButtonInRightCorner;
		}
	}

	/// <summary>
	/// Runs after Awake, so the localized "UNLOCK" text replaces the field's initial value before
	/// any popup reads it; the more-games button is removed in every build here.
	/// </summary>
	private void Start()
	{
		this.textUnlockAllCharactersPrice = Language.Instance.GetText("UNLOCK");
		UnityEngine.Object.Destroy(this.buttonMoreGames.gameObject);
	}

	/// <summary>
	/// Puts the given badge text on the notification badge and makes it visible.
	/// </summary>
	private void OnPlayHavenBadgeUpdated(int requestId, string badge)
	{
		this.notificationBadgeText.text = badge;
		this.notificationBadge.gameObject.SetActive(true);
	}

	/// <summary>
	/// Sets a static flag on MainMenuView that billing is available; nothing else happens here.
	/// </summary>
	private void OnGoogleBillingSupported()
	{
		MainMenuView.google_billing_supported = true;
	}

	private void OnDestroy()
	{
	}

	/// <summary>
	/// Only with button navigation enabled: marks the list's nav element selected, clears the
	/// highlight on the list's current selection and then highlights the new item; because the
	/// highlight is enabled last, re-selecting the same item leaves it highlighted.
	/// </summary>
	private void LvlScrollListItemChanged(ScrollListItem aItem, UIScrollList aScrollList)
	{
		if (ConditionalCompile.UseButtonNavigation)
		{
			ScrollListNavElement navElement = aScrollList.GetComponent<ScrollListNavElement>();
			navElement.Selected = true;
			navElement.UpdateAppearanceBasedOnSelected();
			if (aScrollList.SelectedItem != null)
			{
				aScrollList.SelectedItem.SetHighlightEnabled(false);
			}
			aItem.SetHighlightEnabled(true);
		}
	}

	/// <summary>
	/// Both perk lists share LvlScrollListItemChanged; this adapter and the next only supply which
	/// list raised the event.
	/// </summary>
	private void OnPerkList1ItemChanged(object sender, EventArgs ea)
	{
		this.LvlScrollListItemChanged((ScrollListItem)sender, this.perkScrollList1);
	}

	private void OnPerkList2ItemChanged(object sender, EventArgs ea)
	{
		this.LvlScrollListItemChanged((ScrollListItem)sender, this.perkScrollList2);
	}

	/// <summary>
	/// Setup order matters: InitPauseMenu projects button bounds first, the restart button's layout
	/// is cached before anything moves it, and pref-driven audio flags are applied before their
	/// labels are built.
	/// </summary>
	private void Awake()
	{
		if (GConst.Use3rdPartyAppStores)
		{
			UnityEngine.Object.Destroy(this.buttonMoreGames.gameObject);
		}
		if (GConst.SteamBuild)
		{
			this.pauseCamera.orthographicSize = GConst.CAMERA_STEAM_SIZE;
		}
		// Leaves the pause camera disabled and the pause group inactive once the pixel bounds are
		// computed.
		this.InitPauseMenu();
		// Cached before SetRestartbuttonPosition can move or rescale the button; its centre branch
		// copies these values back.
		this.restartButtonInitPos = this.buttonRestart.transform.position;
		this.restartButtonInitScale = this.buttonRestart.transform.localScale;
		// The restart button's collider is expected to be a BoxCollider; the corner layout halves
		// this size.
		this.restartButtonColliderSize = (this.buttonRestart.collider as BoxCollider).size;
		this.perkScrollList1.selectedItemChanged += this.OnPerkList1ItemChanged;
		this.perkScrollList2.selectedItemChanged += this.OnPerkList2ItemChanged;
		this.pauseCamera.enabled = false;
		this.mainCameraGrayscaleEffect.enabled = false;
		// Cards are pooled under buttonsCharactersPool; the unlock and upgrade code below indexes
		// into this pool.
		this.characterUpgradeMenus = new ObjectPool<CharacterCard>(this.buttonsCharactersPool);
		this.buttonRestart.clicked += this.OnButtonRestartPressed;
		this.buttonLevelSelect.clicked += this.OnButtonBackToMenuPressed;
		this.buttonBuyPointsBack.clicked += this.OnButtonBackFromBuyPointsMenuPressed;
		this.buttonBuyPointsConnectionBack.clicked += this.OnButtonBackFromConnectionProcessMenuPressed;
		this.buttonFinishTransaction.clicked += this.OnButtonFinishTransactionPressed;
		this.buttonBuyPoints5.clicked += this.OnButtonBuyPoints5Pressed;
		this.buttonBuyPoints15.clicked += this.OnButtonBuyPoints15Pressed;
		this.buttonBuyPoints25.clicked += this.OnButtonBuyPoints25Pressed;
		this.buttonBuyPoints50.clicked += this.OnButtonBuyPoints50Pressed;
		this.buttonBuyPoints100.clicked += this.OnButtonBuyPoints100Pressed;
		this.buttonLevelUpCharacters.clicked += this.OnButtonLevelUpCharactersPressed;
		this.buttonBackFromLvlUpCharacters.clicked += this.OnButtonBackFromLvlUpCharactersPressed;
		// The buy-points button opens a network check on LmMob builds and the point store
		// everywhere else.
		if (GConst.UseChineseLmMob)
		{
			this.buttonBuyPoints.clicked += this.OnButtonGetMorePointsChineseLmMobPressed;
		}
		else
		{
			this.buttonBuyPoints.clicked += this.OnButtonBuyPointsPressed;
		}
		this.buttonResumeGame.clicked += this.OnbuttonResumeGamePressed;
		this.buttonQuitToMenu.clicked += this.OnbuttonQuitToMenuPressed;
		this.buttonOptions.clicked += this.OnbuttonOptionsPressed;
		this.buttonHelp.clicked += this.OnButtonHelpPressed;
		this.buttonHelpBack.clicked += this.OnButtonHelpBackPressed;
		this.buttonSoundToggle.clicked += this.OnbuttonSoundTogglePressed;
		this.buttonMusicToggle.clicked += this.OnbuttonMusicTogglePressed;
		this.buttonVoiceFXToggle.clicked += this.OnbuttonVoiceFXTogglePressed;
		// Steam builds open the NGUI controls panel; other builds open the draggable on-screen
		// button layout or a Moga screen.
		if (GConst.SteamBuild)
		{
			this.buttonSetGameplayButtonPositions.clicked += this.OnButtonCustomizeControlsPressed;
		}
		else
		{
			this.buttonSetGameplayButtonPositions.clicked += this.OnbuttonSetGameplayButtonPositionsPressed;
		}
		this.buttonBackFromNGUI.OnButtonClick += this.buttonBackFromNGUI_OnButtonClick;
		this.buttonOptionsBack.clicked += this.OnbuttonOptionsBackPressed;
		this.buttonQuitYes.clicked += this.OnbuttonQuitYesPressed;
		this.buttonQuitNo.clicked += this.OnbuttonQuitNoPressed;
		this.buttonResetButtonPositions.clicked += this.OnbuttonResetButtonPositionsPressed;
		this.buttonBackButtonPositions.clicked += this.OnbuttonBackButtonPositionsPressed;
		// Optional buttons are checked with Unity's object truth test, so scenes that lack them
		// skip the subscription.
		if (this.buttonBackMoga)
		{
			this.buttonBackMoga.clicked += this.OnbuttonBackMogaPressed;
		}
		if (this.buttonBackMogaPro)
		{
			this.buttonBackMogaPro.clicked += this.OnbuttonBackMogaPressed;
		}
		if (this.buttonBackToMainMenuFromMultiplayerGC)
		{
			this.buttonBackToMainMenuFromMultiplayerGC.clicked += this.OnButtonBackToMenuFromMultiGC;
		}
		if (this.buttonBluetoothToggle)
		{
			this.buttonBluetoothToggle.clicked += this.OnButtonBluetoothTogglePressed;
		}
		if (this.buttonBluetoothHelp)
		{
			this.buttonBluetoothHelp.clicked += this.OnButtonBluetoothHelpPressed;
		}
		if (this.buttonBluetoothHelpBack)
		{
			this.buttonBluetoothHelpBack.clicked += this.OnButtonBluetoothHelpBackPressed;
		}
		if (this.buttonMoreGames)
		{
			this.buttonMoreGames.clicked += this.OnButtonMoreGamesPressed;
		}
		// Each flag defaults to on when the pref has never been written.
		AudioUtils.SfxOn = PrefsWriter.GetValue<bool>("SoundOn", true);
		MusicManager.MusicOn = PrefsWriter.GetValue<bool>("MusicOn", true);
		VoiceManager.VfxOn = PrefsWriter.GetValue<bool>("VoiceFxOn", true);
		// Labels are built as localized name, newline, localized ON or OFF, read from the same
		// prefs just applied.
		this.buttonSoundToggle.buttonText.SetText((!PrefsWriter.GetValue<bool>("SoundOn", true)) ? (Language.Instance.GetText("SOUND") + "\n" + Language.Instance.GetText("OFF")) : (Language.Instance.GetText("SOUND") + "\n" + Language.Instance.GetText("ON")), true);
		this.buttonMusicToggle.buttonText.SetText((!PrefsWriter.GetValue<bool>("MusicOn", true)) ? (Language.Instance.GetText("MUSIC") + "\n" + Language.Instance.GetText("OFF")) : (Language.Instance.GetText("MUSIC") + "\n" + Language.Instance.GetText("ON")), true);
		this.buttonVoiceFXToggle.buttonText.SetText((!PrefsWriter.GetValue<bool>("VoiceFxOn", true)) ? (Language.Instance.GetText("VOICEFX") + "\n" + Language.Instance.GetText("OFF")) : (Language.Instance.GetText("VOICEFX") + "\n" + Language.Instance.GetText("ON")), true);
		if (this.buttonBluetoothToggle)
		{
			// Bluetooth defaults to off, and its on state reads "ARCADE" rather than "ON".
			this.buttonBluetoothToggle.buttonText.SetText((!PrefsWriter.GetValue<bool>("BluetoothArcadeOn", false)) ? (Language.Instance.GetText("BLUETOOTH") + "\n" + Language.Instance.GetText("OFF")) : (Language.Instance.GetText("BLUETOOTH") + "\n" + Language.Instance.GetText("ARCADE")), true);
		}
		// Layout values captured once so later animations and layout switches can restore them.
		this.textBelowXPBarInitialLocalScale = this.textBelowXPBar.transform.localScale;
		this.oldPerkSelectPoz = this.perkScrollList1.transform.localPosition;
		this.multiplierTextPoz = this.multiplierText.transform.position;
		this.playerLevelTextPositionInSinglePlayer = this.playerLevelText.transform.localPosition;
		// The component's AudioSource plays the looping XP sound; effects are bypassed and volume
		// falls off linearly out to 40 units.
		if (base.audio)
		{
			base.audio.bypassEffects = true;
			base.audio.maxDistance = 40f;
			base.audio.rolloffMode = AudioRolloffMode.Linear;
		}
		else
		{
			DebugMuffin.LogError("Add audioSource to PauseMenuController");
		}
	}

	/// <summary>
	/// Leaving the NGUI controls panel returns to the options menu, which is shown before the panel
	/// is hidden.
	/// </summary>
	private void buttonBackFromNGUI_OnButtonClick(GameButton sender)
	{
		this.ShowOptionsMenu(true);
		this.NGUIparent.SetActive(false);
	}

	/// <summary>
	/// Scans the player's ActivePerk flags from index 1 upward (index 0 is skipped); the first set
	/// flag becomes perkSelected1 and the next set flag after it becomes perkSelected2. Example:
	/// flags F,F,T,F,T give perk 2 and perk 4. With no set flag, i ends at Length, the second loop
	/// never runs and both stay None; set flags after the second are ignored.
	/// </summary>
	private void LoadSelectedPerksFromPrefs()
	{
		// Perks are initialized first so ActivePerk reflects the saved selection.
		GamePlayController.Handler.InitializePerks();
		bool[] activePerk = GamePlayController.Instance.playerController.ActivePerk;
		this.perkSelected1 = PerkType.None;
		this.perkSelected2 = PerkType.None;
		int i;
		for (i = 1; i < activePerk.Length; i++)
		{
			if (activePerk[i])
			{
				this.perkSelected1 = (PerkType)i;
				break;
			}
		}
		for (int j = i + 1; j < activePerk.Length; j++)
		{
			if (activePerk[j])
			{
				this.perkSelected2 = (PerkType)j;
				break;
			}
		}
	}

	/// <summary>
	/// Scrolls each visible perk list to its saved perk: perk value n maps to item n - 1, and None
	/// scrolls to position 1, the end of the list. Hidden lists are left alone.
	/// </summary>
	private void SetPerkListToSelectedPerk()
	{
		this.LoadSelectedPerksFromPrefs();
		if (this.perkScrollList1.gameObject.activeInHierarchy)
		{
			switch (this.perkSelected1)
			{
			case PerkType.None:
				this.perkScrollList1.ScrollPosition = 1f;
				break;
			default:
				this.perkScrollList1.ScrollToItemNumber((int)this.perkSelected1 - 1);
				break;
			}
		}
		if (this.perkScrollList2.gameObject.activeInHierarchy)
		{
			switch (this.perkSelected2)
			{
			case PerkType.None:
				this.perkScrollList2.ScrollPosition = 1f;
				break;
			default:
				this.perkScrollList2.ScrollToItemNumber((int)this.perkSelected2 - 1);
				break;
			}
		}
	}

	/// <summary>
	/// Quitting the application saves progress the same way as confirming a quit.
	/// </summary>
	private void OnApplicationQuit()
	{
		this.SaveGameProgress();
	}

	/// <summary>
	/// Perks are written before the menu closes, while the perk lists still hold the selection;
	/// then the gameplay GUI comes back and the game resumes.
	/// </summary>
	private void OnbuttonResumeGamePressed(object sender, EventArgs ea)
	{
		ConditionalCompile.ToggleCursor(false);
		this.pauseCamera.enabled = false;
		this.mainCameraGrayscaleEffect.enabled = false;
		this.WritePerksToPrefs();
		this.ShowPauseMenu(false);
		GamePlayController.Instance.ShowGamePlayGUI(true);
		GamePlayController.Instance.ResumeGameFromPause();
	}

	/// <summary>
	/// Replaces the pause menu with the yes/no quit confirmation.
	/// </summary>
	private void OnbuttonQuitToMenuPressed(object sender, EventArgs ea)
	{
		this.ShowConfirmQuitMenu(true);
		this.ShowPauseMenu(false);
	}

	/// <summary>
	/// Sub-menus are shown by activating the parent of one of their buttons, so each button must
	/// stay a child of its menu group.
	/// </summary>
	public void ShowConfirmQuitMenu(bool p)
	{
		this.buttonQuitYes.transform.parent.gameObject.SetActive(p);
	}

	private void OnbuttonOptionsPressed(object sender, EventArgs ea)
	{
		this.ShowOptionsMenu(true);
		this.ShowPauseMenu(false);
	}

	private void OnButtonHelpPressed(object sender, EventArgs ea)
	{
		this.ShowPauseMenu(false);
		this.ShowHelp(true);
	}

	private void OnButtonHelpBackPressed(object sender, EventArgs ea)
	{
		this.ShowPauseMenu(true);
		this.ShowHelp(false);
	}

	public void ShowHelp(bool p)
	{
		this.buttonHelpBack.transform.parent.gameObject.SetActive(p);
	}

	/// <summary>
	/// With GConst.SamsungBuild set, the button-positioning option is hidden each time the options
	/// menu opens.
	/// </summary>
	public void ShowOptionsMenu(bool p)
	{
		this.buttonOptionsBack.transform.parent.gameObject.SetActive(p);
		if (GConst.SamsungBuild)
		{
			this.buttonSetGameplayButtonPositions.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The pref is flipped and then read back to set AudioUtils.SfxOn. Turning sound off also stops
	/// the gameplay music fade and the music, so sound off silences music as well.
	/// </summary>
	private void OnbuttonSoundTogglePressed(object sender, EventArgs ea)
	{
		bool soundOn = PrefsWriter.GetValue<bool>("SoundOn", true);
		PrefsWriter.SetValue<bool>("SoundOn", !soundOn);
		AudioUtils.SfxOn = PrefsWriter.GetValue<bool>("SoundOn", true);
		this.buttonSoundToggle.buttonText.SetText((!PrefsWriter.GetValue<bool>("SoundOn", true)) ? (Language.Instance.GetText("SOUND") + "\n" + Language.Instance.GetText("OFF")) : (Language.Instance.GetText("SOUND") + "\n" + Language.Instance.GetText("ON")), true);
		if (PrefsWriter.GetValue<bool>("SoundOn", true))
		{
			Analytics.logEvent("SETTINGS", "SOUND", "ON");
		}
		else
		{
			Analytics.logEvent("SETTINGS", "SOUND", "OFF");
			// StopCoroutine by name only stops coroutines that were started by the same string
			// name.
			GamePlayController.Instance.musicManager.StopCoroutine("FadeGameplayMusic");
			GamePlayController.Instance.musicManager.StopMusic();
		}
	}

	/// <summary>
	/// Turning music on stops any running gameplay fade before starting a new one so two fades
	/// never overlap; turning it off stops the pause-music fade and the music.
	/// </summary>
	private void OnbuttonMusicTogglePressed(object sender, EventArgs ea)
	{
		bool musicOn = !PrefsWriter.GetValue<bool>("MusicOn", true);
		PrefsWriter.SetValue<bool>("MusicOn", musicOn);
		MusicManager.MusicOn = musicOn;
		if (musicOn)
		{
			Analytics.logEvent("SETTINGS", "MUSIC", "ON");
			GamePlayController.Instance.musicManager.StopCoroutine("FadeGameplayMusic");
			GamePlayController.Instance.musicManager.StartCoroutine("FadeGameplayMusic", false);
		}
		else
		{
			Analytics.logEvent("SETTINGS", "MUSIC", "OFF");
			GamePlayController.Instance.musicManager.StopCoroutine("FadePauseMusic");
			GamePlayController.Instance.musicManager.StopMusic();
		}

		this.buttonMusicToggle.buttonText.SetText((!PrefsWriter.GetValue<bool>("MusicOn", true)) ? (Language.Instance.GetText("MUSIC") + "\n" + Language.Instance.GetText("OFF")) : (Language.Instance.GetText("MUSIC") + "\n" + Language.Instance.GetText("ON")), true);
	}

	/// <summary>
	/// Flips the voice pref, applies it to VoiceManager, logs the new state and rebuilds the label.
	/// </summary>
	private void OnbuttonVoiceFXTogglePressed(object sender, EventArgs ea)
	{
		bool voiceFxOn = !PrefsWriter.GetValue<bool>("VoiceFxOn", true);
		PrefsWriter.SetValue<bool>("VoiceFxOn", voiceFxOn);
		VoiceManager.VfxOn = voiceFxOn;
		if (voiceFxOn)
		{
			Analytics.logEvent("SETTINGS", "VOICEFX", "ON");
		}
		else
		{
			Analytics.logEvent("SETTINGS", "VOICEFX", "OFF");
		}
		this.buttonVoiceFXToggle.buttonText.SetText((!PrefsWriter.GetValue<bool>("VoiceFxOn", true)) ? (Language.Instance.GetText("VOICEFX") + "\n" + Language.Instance.GetText("OFF")) : (Language.Instance.GetText("VOICEFX") + "\n" + Language.Instance.GetText("ON")), true);
	}

	/// <summary>
	/// Opens the NGUI controls panel in place of the options menu.
	/// </summary>
	private void OnButtonCustomizeControlsPressed(object sender, EventArgs ea)
	{
		this.NGUIparent.SetActive(true);
		this.ShowOptionsMenu(false);
	}

	/// <summary>
	/// With a Moga controller connected, shows the Pro or standard controller screen instead of the
	/// draggable button layout.
	/// </summary>
	private void OnbuttonSetGameplayButtonPositionsPressed(object sender, EventArgs ea)
	{
		if (MogaController.connected)
		{
			if (MogaController.Instance.Pro)
			{
				this.buttonBackMogaPro.transform.parent.gameObject.SetActive(true);
			}
			else
			{
				this.buttonBackMoga.transform.parent.gameObject.SetActive(true);
			}
		}
		else
		{
			this.ShowButtonPositioningMenu(true);
		}
		this.ShowOptionsMenu(false);
	}

	/// <summary>
	/// Shows or hides the draggable buttons with their back button; showing re-runs
	/// GUILayoutCreator.Init each time the screen opens.
	/// </summary>
	public void ShowButtonPositioningMenu(bool p)
	{
		this.draggButtonsParent.gameObject.SetActive(p);
		this.buttonBackButtonPositions.transform.parent.gameObject.SetActive(p);
		if (p)
		{
			GUILayoutCreator layoutCreator = this.draggButtonsParent.GetComponent<GUILayoutCreator>();
			if (layoutCreator)
			{
				layoutCreator.Init();
			}
			else
			{
				DebugMuffin.LogError("GUILayoutCreator not found");
			}
		}
	}

	/// <summary>
	/// Returns from options to the pause menu.
	/// </summary>
	private void OnbuttonOptionsBackPressed(object sender, EventArgs ea)
	{
		this.ShowOptionsMenu(false);
		this.ShowPauseMenu(true);
	}

	/// <summary>
	/// OnSceneExit reads and posts MuffinCount before SaveCurrentXpandHighscore adds this run's
	/// muffins to it; achievements cached in memory are saved in between.
	/// </summary>
	public void SaveGameProgress()
	{
		this.OnSceneExit();
		AchievementManager.SaveCachedToPrefs();
		this.SaveCurrentXpandHighscore();
	}

	/// <summary>
	/// Posts the stored muffin total to achievements and the total-muffins leaderboard, and the
	/// level high score unless playing local co-op.
	/// </summary>
	private void OnSceneExit()
	{
		int muffinCount = GamePlayController.Instance.PrefKeeper.MuffinCount;
		AchievementManager.AchTotalMuffinsCollected(muffinCount);
		Achievements.PostLeaderboardResult(Achievements.Leaderboard.TotalMuffins, muffinCount, false);
		if (PrefsWriter.PlayMode != PlayMode.MultiplayerCOOPLocal)
		{
			this.PostLeaderBoardHighScore(GamePlayController.Instance.PrefKeeper.LevelHighScore);
		}
	}

	/// <summary>
	/// Applies this run's muffins and XP to the saved profile without animating. Difficulty
	/// multiplier m below 1 scales the XP down: 41 XP at m = 0.5 gives ceil(20.5) = 21. At m of 1
	/// or more the base stays 41 and the total becomes ceil(41 * m); m = 1.5 gives 62. Prestige and
	/// Game Center or Steam multiplayer bonuses are computed from the unscaled XP and added, then
	/// saved XP is added and UpdatePointsAndStuff resolves level-ups.
	/// </summary>
	public void SaveCurrentXpandHighscore()
	{
		this.MuffinCountSet(GamePlayController.Handler.MuffinsGathered);
		int playerLevel = GamePlayController.Instance.PrefKeeper.PlayerLevel;
		int baseXp;
		int totalXp;
		if (GConst.levelInfo[(GConst.Level)GamePlayController.Instance.LEVEL_ACTUALLY_LOADED].difficultyXPMultiplier < 1f)
		{
			baseXp = Mathf.CeilToInt((float)GamePlayController.Handler.XpGathered * GConst.levelInfo[(GConst.Level)GamePlayController.Instance.LEVEL_ACTUALLY_LOADED].difficultyXPMultiplier);
			totalXp = baseXp;
		}
		else
		{
			baseXp = GamePlayController.Handler.XpGathered;
			totalXp = Mathf.CeilToInt((float)baseXp * GConst.levelInfo[(GConst.Level)GamePlayController.Instance.LEVEL_ACTUALLY_LOADED].difficultyXPMultiplier);
		}
		if (GamePlayController.Instance.playerController.PrestigeModeLevel > 0)
		{
			// Prestige adds only the extra part of its multiplier: ceil(xp * factor - xp).
			totalXp += Mathf.CeilToInt((float)GamePlayController.Handler.XpGathered * GConst.PRESTIGE_MODE_MULTIPLIER[GamePlayController.Instance.playerController.PrestigeModeLevel - 1] - (float)GamePlayController.Handler.XpGathered);
		}
		if (GamePlayController.Handler is MultiPlayerGC || GamePlayController.Handler is MultiplayerSTEAM)
		{
			// Multiplayer adds 20 percent: 41 XP gives ceil(49.2 - 41) = 9 extra.
			totalXp += Mathf.CeilToInt((float)GamePlayController.Handler.XpGathered * 1.2f - (float)GamePlayController.Handler.XpGathered);
		}
		int storedXp = GamePlayController.Instance.PrefKeeper.XP;
		this.UpdatePointsAndStuff(playerLevel, totalXp + storedXp);
	}

	/// <summary>
	/// Progress is saved before the handler leaves the scene.
	/// </summary>
	private void OnbuttonQuitYesPressed(object sender, EventArgs ea)
	{
		this.SaveGameProgress();
		GamePlayController.Handler.OnbuttonQuitYesPressed(sender, ea);
	}

	private void OnbuttonQuitNoPressed(object sender, EventArgs ea)
	{
		this.ShowConfirmQuitMenu(false);
		this.ShowPauseMenu(true);
	}

	/// <summary>
	/// Puts the draggable buttons back at their default positions.
	/// </summary>
	private void OnbuttonResetButtonPositionsPressed(object sender, EventArgs ea)
	{
		GUILayoutCreator layoutCreator = this.draggButtonsParent.GetComponent<GUILayoutCreator>();
		if (layoutCreator)
		{
			layoutCreator.LoadDefaultButtonPosFromPref();
		}
		else
		{
			DebugMuffin.LogError("GUILayoutCreator not found");
		}
	}

	/// <summary>
	/// Positions are saved before the custom layout at index 2 rereads them from prefs, so the
	/// reread sees the new values; the touch bounds are then rebuilt. Returns to options either
	/// way.
	/// </summary>
	private void OnbuttonBackButtonPositionsPressed(object sender, EventArgs ea)
	{
		GUILayoutCreator layoutCreator = this.draggButtonsParent.GetComponent<GUILayoutCreator>();
		if (layoutCreator)
		{
			layoutCreator.CalculateCollidersAndSaveButtonsPositions();
			(GamePlayController.Instance.inputController.mainGUILayouts[2] as CustomGUILayout).ReadPostionFromPrefs();
			GamePlayController.Instance.inputController.InitUIControlsBounds();
		}
		else
		{
			DebugMuffin.LogError("Layout manager not found");
		}
		this.ShowButtonPositioningMenu(false);
		this.ShowOptionsMenu(true);
	}

	/// <summary>
	/// Hides both Moga screens, whichever was open, and returns to options.
	/// </summary>
	private void OnbuttonBackMogaPressed(object sender, EventArgs ea)
	{
		this.buttonBackMoga.transform.parent.gameObject.SetActive(false);
		this.buttonBackMogaPro.transform.parent.gameObject.SetActive(false);
		this.ShowOptionsMenu(true);
	}

	/// <summary>
	/// The back button was disabled while the popup was open; it is re-enabled before the popup
	/// closes, then the store page opens in the browser and a page view is logged.
	/// </summary>
	private void OnButtonBuyFullGamePressed(object sender, EventArgs args)
	{
		this.buttonBackFromLvlUpCharacters.enabled = true;
		this.ShowBuyMoreCharactersPopUp(false);
		Application.OpenURL("http://itunes.apple.com/us/app/muffin-knight/id447610616?mt=8");
		Analytics.logPageView("PURCHASE", "FULL_GAME");
	}

	/// <summary>
	/// Closes the popup and upgrade menu and shows the connection panel with the 30-second
	/// BuyPointsTimer countdown.
	/// </summary>
	private void OnButtonBuyOtherCharactersPressed(object sender, EventArgs args)
	{
		this.buttonBackFromLvlUpCharacters.enabled = true;
		base.StartCoroutine("BuyPointsTimer");
		this.ShowCharacterUpgradeMenu(false);
		this.ShowBuyMoreCharactersPopUp(false);
		this.ShowConnectionProgressMenu(true);
	}

	/// <summary>
	/// Dismisses the buy popup and re-enables the back button it had disabled.
	/// </summary>
	private void OnButtonBuyLaterPressed(object sender, EventArgs args)
	{
		this.buttonBackFromLvlUpCharacters.enabled = true;
		this.ShowBuyMoreCharactersPopUp(false);
	}

	/// <summary>
	/// The pause camera and button group are switched on only while the four buttons' colliders are
	/// projected through pauseCamera into pixel rectangles, then both are switched off again.
	/// </summary>
	public void InitPauseMenu()
	{
		this.pauseCamera.enabled = true;
		this.buttonResumeGame.transform.parent.gameObject.SetActive(true);
		this.buttonQuitToMenu.ButtonPixelBoundaries = InputManager.TranslateButtonPoz(this.buttonQuitToMenu.collider, this.pauseCamera);
		this.buttonResumeGame.ButtonPixelBoundaries = InputManager.TranslateButtonPoz(this.buttonResumeGame.collider, this.pauseCamera);
		this.buttonOptions.ButtonPixelBoundaries = InputManager.TranslateButtonPoz(this.buttonOptions.collider, this.pauseCamera);
		this.buttonHelp.ButtonPixelBoundaries = InputManager.TranslateButtonPoz(this.buttonHelp.collider, this.pauseCamera);
		this.pauseCamera.enabled = false;
		this.buttonResumeGame.transform.parent.gameObject.SetActive(false);
	}

	/// <summary>
	/// Showing the menu hides any tutorial, writes achievements, shows the cursor and next-unlock
	/// progress, and starts polling the controller's pause button; hiding only deactivates the
	/// group.
	/// </summary>
	public void ShowPauseMenu(bool aValue)
	{
		this.buttonResumeGame.transform.parent.gameObject.SetActive(aValue);
		if (aValue)
		{
			if (GamePlayController.Instance.TutorialGUIManager)
			{
				GamePlayController.Instance.TutorialGUIManager.ForceHideTutorial();
			}
			GamePlayController.Instance.PrefKeeper.WriteAch2Prefs();
			ConditionalCompile.ToggleCursor(true);
			this.ShowNextUnlockProgress();
			base.StartCoroutine(this.DelayCheckStartButtonPress());
		}
	}

	/// <summary>
	/// Skips 20 frames before polling, so a pause press still registering as the menu opens is not
	/// taken as a resume. Polling stops once the resume button's group is hidden, which the resume
	/// handler does through ShowPauseMenu(false).
	/// </summary>
	private IEnumerator DelayCheckStartButtonPress()
	{
		for (int i = 0; i < 20; i++)
		{
			yield return null;
		}

		while (this.buttonResumeGame.gameObject.activeInHierarchy)
		{
			if (JoyStickInputHelper.GamePlayPausePressed())
			{
				this.OnbuttonResumeGamePressed(this, EventArgs.Empty);
			}
			yield return null;
		}
		yield break;
	}

	/// <summary>
	/// On Ouya builds this asks for the five point-pack products with MORE_LEVELS set, and the buy
	/// menu is shown only when OuyaGetProductsOnSuccess receives them. Other builds open the buy
	/// menu at once.
	/// </summary>
	private void OnButtonBuyPointsPressed(object sender, EventArgs ea)
	{
		this.ShowCharacterUpgradeMenu(false);
		if (GConst.OuyaBuild)
		{
			this.ShowConnectionProgressMenu(true);
			this.buyPointsConnectionMessage.SetText(Language.Instance.GetText("CONNECTING_TO_SERVER"), true);
			this.ouyaRequestType = OuyaRequestType.MORE_LEVELS;
			List<OuyaSDK.Purchasable> list = new List<OuyaSDK.Purchasable>();
			// Product identifiers are built from the pack size, so the list order follows 5, 15,
			// 25, 50, 100.
			foreach (string points in new string[] { "5", "15", "25", "50", "100" })
			{
				list.Add(new OuyaSDK.Purchasable("com.zenvavo.muffinknight." + points + "points.m"));
			}
			OuyaSDK.requestProductList(list);
		}
		else
		{
			this.ShowBuyPointsMenu(true, null, null);
		}
	}

	/// <summary>
	/// When the network is reachable this returns without doing anything; otherwise the upgrade
	/// menu closes and the connection panel shows a reachability message with its back button.
	/// </summary>
	private void OnButtonGetMorePointsChineseLmMobPressed(object sender, EventArgs ea)
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			return;
		}
		this.ShowCharacterUpgradeMenu(false);
		this.buttonBuyPointsConnectionBack.gameObject.SetActive(true);
		this.buyPointsConnectionMessage.SetText(Language.Instance.GetText("CHECK_NETWORK_REACHABILITY"), true);
		this.ShowConnectionProgressMenu(true);
	}

	/// <summary>
	/// A zoomed card is zoomed out first, the full-house achievement is checked across all cards,
	/// and then the handler shows the perk selection menu.
	/// </summary>
	private void OnButtonBackFromLvlUpCharactersPressed(object sender, EventArgs ea)
	{
		if (CharacterCard.theMenuThatIsZooming != null)
		{
			CharacterCard.theMenuThatIsZooming.QuickZoomOut();
		}
		AchievementManager.AchCheckFullHouse(this.characterUpgradeMenus);
		this.ShowCharacterUpgradeMenu(false);
		GamePlayController.Handler.ShowPerkSelectionMenu();
	}

	/// <summary>
	/// Opening refreshes the points label, clears productsToBuy and collapses each card's zoomed-in
	/// detail group. Third-party store builds other than LmMob and Ouya hide the buy-points button.
	/// Ouya builds request the all-characters product until it has been found.
	/// </summary>
	public void ShowCharacterUpgradeMenu(bool aValue)
	{
		this.buttonBackFromLvlUpCharacters.transform.parent.gameObject.SetActive(aValue);
		if (aValue)
		{
			this.RefreshPointsText();
			this.productsToBuy = null;
			for (int i = 0; i < this.characterUpgradeMenus.Items.Count; i++)
			{
				this.characterUpgradeMenus[i].textLevelZoomedIn.transform.parent.parent.gameObject.SetActive(false);
			}
			if (GConst.Use3rdPartyAppStores && !GConst.UseChineseLmMob && !GConst.OuyaBuild && this.buttonBuyPoints)
			{
				this.buttonBuyPoints.gameObject.SetActive(false);
			}
			if (GConst.OuyaBuild && this.moreCharactersOuyaProduct == null)
			{
				List<OuyaSDK.Purchasable> list = new List<OuyaSDK.Purchasable>();
				list.Add(new OuyaSDK.Purchasable("com.zenvavo.muffinknightfree.allcharacters"));
				OuyaSDK.requestProductList(list);
				this.ouyaRequestType = OuyaRequestType.MORE_CHARACTERS;
			}
		}
	}

	private void ShowConnectionProgressMenu(bool p)
	{
		this.buyPointsConnectionMessage.gameObject.SetActive(p);
	}

	/// <summary>
	/// Sorts the given list in place by price, each price converted to a double, then writes "BUY
	/// name\n$price" onto the button for each known pack; 199 cents shows as $1.99. Identifiers
	/// outside the five packs are skipped, and with a null list only visibility changes.
	/// </summary>
	public void ShowBuyPointsMenuOuya(bool b, List<OuyaSDK.Product> l = null)
	{
		if (l != null)
		{
			l.Sort(delegate(OuyaSDK.Product p1, OuyaSDK.Product p2)
			{
				double num = Convert.ToDouble(p1.priceInCents);
				double value = Convert.ToDouble(p2.priceInCents);
				return num.CompareTo(value);
			});
			for (int i = 0; i < l.Count; i++)
			{
				string text = Language.Instance.GetText("BUY") + " " + l[i].name + "\n$" + (float) l[i].getPriceInCents() / 100f;
				if (l[i].identifier == "com.zenvavo.muffinknight.5points.m")
				{
					this.buttonBuyPoints5.buttonText.SetText(text, true);
				}
				else if (l[i].identifier == "com.zenvavo.muffinknight.15points.m")
				{
					this.buttonBuyPoints15.buttonText.SetText(text, true);
				}
				else if (l[i].identifier == "com.zenvavo.muffinknight.25points.m")
				{
					this.buttonBuyPoints25.buttonText.SetText(text, true);
				}
				else if (l[i].identifier == "com.zenvavo.muffinknight.50points.m")
				{
					this.buttonBuyPoints50.buttonText.SetText(text, true);
				}
				else if (l[i].identifier == "com.zenvavo.muffinknight.100points.m")
				{
					this.buttonBuyPoints100.buttonText.SetText(text, true);
				}
			}
		}
		this.groupBuyPointsMenu.SetActive(b);
	}

	/// <summary>
	/// Only toggles the buy-points group; the product and listing arguments are not read.
	/// </summary>
	public void ShowBuyPointsMenu(bool b, List<StoreKitProduct> l = null, AMGListingInformation li = null)
	{
		this.groupBuyPointsMenu.SetActive(b);
	}

	/// <summary>
	/// Dollar prices get the sign in front ("$" and "4.99" give "$4.99"); any other currency code
	/// gets its symbol from CurrencyTable after a space.
	/// </summary>
	private string GetPriceAndCurrency(string price, string currencyString)
	{
		if (currencyString.Equals("$"))
		{
			return currencyString + price;
		}
		return price + " " + CurrencyTable.GetSymbolStringforCurrency(currencyString);
	}

	/// <summary>
	/// Platform callback adapter; the error text is passed on but the shown message is fixed.
	/// </summary>
	private void OnPurchaseCancelledAndroid(string error)
	{
		OnPurchaseCancelled(error);
	}

	private void OnPurchaseCancelled(string error)
	{
		this.ShowTransactionStatus("Transaction cancelled.", false);
	}

	/// <summary>
	/// Only the product argument is passed on; the payload is dropped.
	/// </summary>
	private void OnPurchaseFailedAndroid(string product, string payload)
	{
		OnPurchaseFailed(product);
	}

	private void OnPurchaseFailed(string error)
	{
		this.ShowTransactionStatus("Purchase failed", false);
	}

	/// <summary>
	/// Used for the demo unlock purchases: the countdown is stopped and the panel reports what was
	/// bought, with the finish button.
	/// </summary>
	private void ShowTransactionStatusDemoUpgrade(string p)
	{
		this.buyPointsConnectionMessage.gameObject.SetActive(true);
		base.StopCoroutine("BuyPointsTimer");
		this.buyPointsConnectionMessage.SetText(Language.Instance.GetText("YOU_HAVE_PURCHASED") + "\n" + p, true);
		this.buttonFinishTransaction.gameObject.SetActive(true);
	}

	/// <summary>
	/// Counts down 30 seconds of frame time; once under 15 seconds the message gains a rounded-up
	/// countdown (14.2 seconds left shows 15). On expiry the finish button appears so the player
	/// can leave. It must be started by its string name, because the transaction and back handlers
	/// stop it by that name.
	/// </summary>
	private IEnumerator BuyPointsTimer()
	{
		this.buyPointsConnectionMessage.SetText("WAIT_FOR_TRANSACTION_TO_FINISH", true);
		float timer = 30f;
		while (timer > 0f)
		{
			timer -= Time.deltaTime;
			if (timer < 15f)
			{
				this.buyPointsConnectionMessage.SetText(Language.Instance.GetText("WAIT_FOR_TRANSACTION_TO_FINISH") + " : " + Mathf.CeilToInt(timer), true);
			}
			yield return null;
		}
		this.buyPointsConnectionMessage.SetText(Language.Instance.GetText("PURCHASE_TAKING_TO_LONG"), true);
		this.buttonFinishTransaction.gameObject.SetActive(true);
		yield break;
	}

	/// <summary>
	/// Waits 30 seconds, then reports that the server could not be reached and shows the back
	/// button.
	/// </summary>
	private IEnumerator BuyPointAppleTimer()
	{
		this.buyPointsConnectionMessage.SetText(Language.Instance.GetText("CONNECTING_TO_SERVER"), true);
		for (float timer = 30f; timer > 0f; timer -= Time.deltaTime)
		{
			yield return null;
		}
		this.buyPointsConnectionMessage.SetText(Language.Instance.GetText("CANNOT_CONNECT_TO_SERVER"), true);
		this.buttonBuyPointsConnectionBack.gameObject.SetActive(true);
		yield break;
	}

	/// <summary>
	/// On success, message carries the product identifier, which is resolved through productsToBuy.
	/// The pack's points are added to LevelUpPoints and saved under "L.U.P." as well as in
	/// PrefKeeper. On failure the message is shown as given; either way the finish button appears.
	/// </summary>
	private void ShowTransactionStatus(string message, bool success)
	{
		base.StopCoroutine("BuyPointsTimer");
		if (success)
		{
			StoreKitProduct storeKitProductForProdId = this.GetStoreKitProductForProdId(message);
			if (storeKitProductForProdId != null)
			{
				int pointsForProduct = this.GetPointsForProduct(storeKitProductForProdId);
				int num = GamePlayController.Instance.PrefKeeper.LevelUpPoints;
				num += pointsForProduct;
				GamePlayController.Instance.PrefKeeper.SetValueCS<int>("L.U.P.", num);
				GamePlayController.Instance.PrefKeeper.LevelUpPoints = num;
				this.RefreshPointsText();
				message = "You have received level up points: " + storeKitProductForProdId.title;
			}
			else
			{
				message = "There is no product matching that Product Identifier";
			}
		}
		this.buttonFinishTransaction.gameObject.SetActive(true);
		this.buyPointsConnectionMessage.SetText(message, true);
	}

	/// <summary>
	/// Ouya variant of ShowTransactionStatus: resolves the identifier against ouya_products and
	/// names the product with its name field.
	/// </summary>
	private void ShowTransactionStatusOuya(string message, bool success)
	{
		base.StopCoroutine("BuyPointsTimer");
		if (success)
		{
			OuyaSDK.Product ouyaProductForProdId = this.GetOuyaProductForProdId(message);
			if (ouyaProductForProdId != null)
			{
				int pointsForProductOuya = this.GetPointsForProductOuya(ouyaProductForProdId);
				int num = GamePlayController.Instance.PrefKeeper.LevelUpPoints;
				num += pointsForProductOuya;
				GamePlayController.Instance.PrefKeeper.SetValueCS<int>("L.U.P.", num);
				GamePlayController.Instance.PrefKeeper.LevelUpPoints = num;
				this.RefreshPointsText();
				message = "You have received level up points: " + ouyaProductForProdId.name;
			}
			else
			{
				message = "There is no product matching that Product Identifier";
			}
		}
		this.buttonFinishTransaction.gameObject.SetActive(true);
		this.buyPointsConnectionMessage.SetText(message, true);
	}

	/// <summary>
	/// Finds the pack size by searching the message for ".Npoints"; ".5points" does not match
	/// inside ".15points" or ".50points", so at most one size matches. The purchase counts as
	/// successful when the message contains "PURCHASED"; with no size found, pt stays 0.
	/// </summary>
	private void OnAndroidCB(string msg)
	{
		int pt = 0;
		foreach (int points in new int[] { 5, 15, 25, 50, 100 })
		{
			if (msg.Contains("." + points + "points"))
			{
				pt = points;
			}
		}
		this.ShowTransactionStatusAndroid(pt, msg.Contains("PURCHASED"));
	}

	/// <summary>
	/// Credits pt points on success and saves them; otherwise shows a not-made message. The finish
	/// button appears in both cases.
	/// </summary>
	private void ShowTransactionStatusAndroid(int pt, bool success)
	{
		base.StopCoroutine("BuyPointsTimer");
		this.buttonFinishTransaction.gameObject.SetActive(true);
		if (success)
		{
			int num = GamePlayController.Instance.PrefKeeper.LevelUpPoints;
			num += pt;
			GamePlayController.Instance.PrefKeeper.SetValueCS<int>("L.U.P.", num);
			GamePlayController.Instance.PrefKeeper.LevelUpPoints = num;
			this.RefreshPointsText();
			this.buyPointsConnectionMessage.SetText(string.Format(Language.Instance.GetText("YOU_HAVE_RECEIVED_LEVEL_UP_POINTS"), pt), true);
		}
		else
		{
			this.buyPointsConnectionMessage.SetText("PURCHASE_NOT_MADE", true);
		}
	}

	/// <summary>
	/// Returns the first product whose identifier equals prodId, or null when the list is null or
	/// nothing matches.
	/// </summary>
	private StoreKitProduct GetStoreKitProductForProdId(string prodId)
	{
		if (this.productsToBuy != null)
		{
			foreach (StoreKitProduct storeKitProduct in this.productsToBuy)
			{
				if (storeKitProduct.productIdentifier.Equals(prodId))
				{
					return storeKitProduct;
				}
			}
			return null;
		}
		return null;
	}

	/// <summary>
	/// Same lookup as GetStoreKitProductForProdId, over ouya_products.
	/// </summary>
	private OuyaSDK.Product GetOuyaProductForProdId(string prodId)
	{
		if (this.ouya_products != null)
		{
			foreach (OuyaSDK.Product product in this.ouya_products)
			{
				if (product.identifier.Equals(prodId))
				{
					return product;
				}
			}
			return null;
		}
		return null;
	}

	/// <summary>
	/// Maps each of the five pack identifiers to its point count; any other identifier yields 0
	/// points.
	/// </summary>
	private int GetPointsForProduct(StoreKitProduct product)
	{
		if (product.productIdentifier.Equals("com.zenvavo.muffinknight.5points.m"))
		{
			return 5;
		}
		if (product.productIdentifier.Equals("com.zenvavo.muffinknight.15points.m"))
		{
			return 15;
		}
		if (product.productIdentifier.Equals("com.zenvavo.muffinknight.25points.m"))
		{
			return 25;
		}
		if (product.productIdentifier.Equals("com.zenvavo.muffinknight.50points.m"))
		{
			return 50;
		}
		if (product.productIdentifier.Equals("com.zenvavo.muffinknight.100points.m"))
		{
			return 100;
		}
		return 0;
	}

	private int GetPointsForProductOuya(OuyaSDK.Product product)
	{
		if (product.identifier.Equals("com.zenvavo.muffinknight.5points.m"))
		{
			return 5;
		}
		if (product.identifier.Equals("com.zenvavo.muffinknight.15points.m"))
		{
			return 15;
		}
		if (product.identifier.Equals("com.zenvavo.muffinknight.25points.m"))
		{
			return 25;
		}
		if (product.identifier.Equals("com.zenvavo.muffinknight.50points.m"))
		{
			return 50;
		}
		if (product.identifier.Equals("com.zenvavo.muffinknight.100points.m"))
		{
			return 100;
		}
		return 0;
	}

	/// <summary>
	/// Shows the failure text with a back button on the connection panel.
	/// </summary>
	public void OnProductListRequestFailed(string message)
	{
		this.buyPointsConnectionMessage.SetText(message, true);
		this.buttonBuyPointsConnectionBack.gameObject.SetActive(true);
	}

	/// <summary>
	/// The handler decides how the character upgrade menu opens and passes this controller along.
	/// </summary>
	private void OnButtonLevelUpCharactersPressed(object sender, EventArgs ea)
	{
		GamePlayController.Handler.OnCharacterUpgradeMenuPressed(this);
	}

	private void OnButtonRestartPressed(object sender, EventArgs ea)
	{
		ConditionalCompile.ToggleCursor(false);
		GamePlayController.Handler.OnButtonRestartPressed();
	}

	/// <summary>
	/// Counts muffins as this run plus the saved total. The next-character group is shown until the
	/// last character in the unlock order is reachable. The next-level hint is shown as this run's
	/// muffins over the requirement, for example "12/50", when the level at index
	/// LEVEL_ACTUALLY_LOADED - 1 is still locked and the loaded level is not the last.
	/// </summary>
	public void ShowNextUnlockProgress()
	{
		int totalMuffins = GamePlayController.Handler.MuffinsGathered + GamePlayController.Instance.PrefKeeper.MuffinCount;
		if (!this.AllCharactersHaveBeenUnlocked(totalMuffins))
		{
			this.pauseNextCharacterUnlockMuffinCount.transform.parent.gameObject.SetActive(true);
			this.ShowNextUnlockGroup(NextCharacterUnlockThumb.pauseThumb, totalMuffins);
		}
		else
		{
			this.pauseNextCharacterUnlockMuffinCount.transform.parent.gameObject.SetActive(false);
		}
		if (!GamePlayController.Instance.PrefKeeper.GetLevelUnlock("LevelUnlocked" + GConst.levelInfo[(GConst.Level)(GamePlayController.Instance.LEVEL_ACTUALLY_LOADED - 1)].sceneName) && GamePlayController.Instance.LEVEL_ACTUALLY_LOADED < GConst.levelInfo.Count - 1)
		{
			this.pauseNextLevelUnlockMuffinCount.SetText(string.Concat(new object[]
			{
				GamePlayController.Handler.MuffinsGathered,
				"/",
				DifficultyManager.MuffinsRequiredToUnlockLevel(GamePlayController.Instance.LEVEL_ACTUALLY_LOADED - 1)
			}), true);
			this.pauseNextLevelUnlockMuffinCount.transform.parent.parent.gameObject.SetActive(true);
		}
		else
		{
			this.pauseNextLevelUnlockMuffinCount.transform.parent.parent.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Runs only when the first perk list is visible. It first clears PERK_0 to PERK_5, then sets a
	/// flag for each list's selection. Item index i means perk i + 1, and no selection or Index
	/// equal to Count means None. A flag is written only when the perk is below the limit
	/// PerksUnlocked() + 1; with 3 unlocked the limit is 4, so perks 0 to 3 can be written. With 0
	/// unlocked the limit stays 0 and nothing is set.
	/// </summary>
	public void WritePerksToPrefs()
	{
		if (this.perkScrollList1.gameObject.activeInHierarchy)
		{
			for (int i = 0; i < 6; i++)
			{
				GamePlayController.Handler.OnWritePerksToPrefs("PERK_" + i, 0);
			}
			int perkTypeLimit = this.PerksUnlocked();
			if (perkTypeLimit > 0)
			{
				perkTypeLimit++;
			}
			if (this.perkScrollList1.gameObject.activeInHierarchy)
			{
				if (this.perkScrollList1.SelectedItem == null || this.perkScrollList1.SelectedItem.Index == this.perkScrollList1.Count)
				{
					this.perkSelected1 = PerkType.None;
				}
				else
				{
					this.perkSelected1 = (PerkType)(this.perkScrollList1.SelectedItem.Index + 1);
				}
				if (perkTypeLimit > (int)this.perkSelected1)
				{
					GamePlayController.Handler.OnWritePerksToPrefs("PERK_" + (int)this.perkSelected1, 1);
				}
			}
			if (this.perkScrollList2.gameObject.activeInHierarchy)
			{
				if (this.perkScrollList2.SelectedItem == null || this.perkScrollList2.SelectedItem.Index == this.perkScrollList2.Count)
				{
					this.perkSelected2 = PerkType.None;
				}
				else
				{
					this.perkSelected2 = (PerkType)(this.perkScrollList2.SelectedItem.Index + 1);
				}
				if (perkTypeLimit > (int)this.perkSelected2)
				{
					GamePlayController.Handler.OnWritePerksToPrefs("PERK_" + (int)this.perkSelected2, 1);
				}
			}
		}
	}

	/// <summary>
	/// Posts totals and saves cached achievements before leaving; XP and the run's muffins are not
	/// applied here as they are in SaveGameProgress.
	/// </summary>
	private void OnButtonBackToMenuPressed(object sender, EventArgs ea)
	{
		this.OnSceneExit();
		AchievementManager.SaveCachedToPrefs();
		GamePlayController.Handler.OnButtonBackToMenuPressed();
	}

	/// <summary>
	/// Game Center multiplayer back button; the handler does all the work.
	/// </summary>
	private void OnButtonBackToMenuFromMultiGC(object sender, EventArgs ea)
	{
		GamePlayController.Handler.OnButtonBackToMenuFromGCPressed();
	}

	/// <summary>
	/// Closes Bluetooth help and returns to options.
	/// </summary>
	private void OnButtonBluetoothHelpBackPressed(object sender, EventArgs ea)
	{
		this.buttonBluetoothHelpBack.transform.parent.gameObject.SetActive(false);
		this.ShowOptionsMenu(true);
	}

	private void OnButtonMoreGamesPressed(object sender, EventArgs ae)
	{
	}

	/// <summary>
	/// Flips the Bluetooth arcade pref and rebuilds the label from it.
	/// </summary>
	private void OnButtonBluetoothTogglePressed(object sender, EventArgs ea)
	{
		bool bluetoothArcadeOn = !PrefsWriter.GetValue<bool>("BluetoothArcadeOn", false);
		PrefsWriter.SetValue<bool>("BluetoothArcadeOn", bluetoothArcadeOn);
		this.buttonBluetoothToggle.buttonText.SetText((!PrefsWriter.GetValue<bool>("BluetoothArcadeOn", true)) ? (Language.Instance.GetText("BLUETOOTH") + "\n" + Language.Instance.GetText("OFF")) : (Language.Instance.GetText("BLUETOOTH") + "\n" + Language.Instance.GetText("ARCADE")), true);
	}

	private void OnButtonBluetoothHelpPressed(object sender, EventArgs ea)
	{
		this.buttonBluetoothHelpBack.transform.parent.gameObject.SetActive(true);
		this.ShowOptionsMenu(false);
	}

	/// <summary>
	/// Returns from the buy menu to the character upgrade menu, which refreshes the points label.
	/// </summary>
	private void OnButtonBackFromBuyPointsMenuPressed(object sender, EventArgs ea)
	{
		this.ShowCharacterUpgradeMenu(true);
		this.ShowBuyPointsMenu(false, null, null);
	}

	/// <summary>
	/// Cancels the countdown and returns from the connection panel to the upgrade menu.
	/// </summary>
	private void OnButtonBackFromConnectionProcessMenuPressed(object sender, EventArgs ea)
	{
		base.StopCoroutine("BuyPointsTimer");
		this.ShowConnectionProgressMenu(false);
		this.buttonBuyPointsConnectionBack.gameObject.SetActive(false);
		this.ShowCharacterUpgradeMenu(true);
	}

	/// <summary>
	/// Stops any countdown, hides the panel and its finish button, and reopens the upgrade menu,
	/// where RefreshPointsText shows the credited points.
	/// </summary>
	private void OnButtonFinishTransactionPressed(object sender, EventArgs ea)
	{
		base.StopCoroutine("BuyPointsTimer");
		this.ShowConnectionProgressMenu(false);
		this.buttonFinishTransaction.gameObject.SetActive(false);
		this.ShowCharacterUpgradeMenu(true);
	}

	/// <summary>
	/// Each pack button passes its own product identifier to PurchaseProduct.
	/// </summary>
	private void OnButtonBuyPoints5Pressed(object sender, EventArgs ea)
	{
		this.PurchaseProduct("com.zenvavo.muffinknight.5points.m");
	}

	private void OnButtonBuyPoints15Pressed(object sender, EventArgs ea)
	{
		this.PurchaseProduct("com.zenvavo.muffinknight.15points.m");
	}

	private void OnButtonBuyPoints25Pressed(object sender, EventArgs ea)
	{
		this.PurchaseProduct("com.zenvavo.muffinknight.25points.m");
	}

	private void OnButtonBuyPoints50Pressed(object sender, EventArgs ea)
	{
		this.PurchaseProduct("com.zenvavo.muffinknight.50points.m");
	}

	private void OnButtonBuyPoints100Pressed(object sender, EventArgs ea)
	{
		this.PurchaseProduct("com.zenvavo.muffinknight.100points.m");
	}

	/// <summary>
	/// The countdown starts before the request, and each backend's callback stops it by name.
	/// Amazon and StoreKit failure handlers are removed before being added, so repeated purchases
	/// leave a single subscription.
	/// </summary>
	private void PurchaseProduct(string productId)
	{
		this.ShowBuyPointsMenu(false, null, null);
		this.ShowConnectionProgressMenu(true);
		base.StartCoroutine("BuyPointsTimer");
		if (GConst.OuyaBuild)
		{
			OuyaSDK.requestPurchase(new OuyaSDK.Purchasable(productId));
		}
		else if (GConst.UseAmazonIAP)
		{
			AmazonIAPManager.purchaseFailedEvent -= this.OnPurchaseFailed;
			AmazonIAPManager.purchaseFailedEvent += this.OnPurchaseFailed;
			AmazonIAP.initiatePurchaseRequest(productId);
		}
		else if (GConst.ChinaMobile)
		{
			CmBillingAndroid.Instance.RunBillingView(true, false, productId);
		}
		else
		{
			StoreKitManager.purchaseFailedEvent -= this.OnPurchaseFailed;
			StoreKitManager.purchaseFailedEvent += this.OnPurchaseFailed;
			StoreKitBinding.purchaseProduct(productId, 1);
		}
	}

	/// <summary>
	/// The perk-slot upgrade level clamped to 0..5; a stored 6 (the second slot) still counts as 5
	/// perks.
	/// </summary>
	public int PerksUnlocked()
	{
		int perkSlotsLevel = GamePlayController.Instance.PrefKeeper.GetValueCSPM<int>(PlayerType.CharacterType.PerkSlots.ToString(), 0);
		return Mathf.Clamp(perkSlotsLevel, 0, 5);
	}

	/// <summary>
	/// Hides both after-death next-unlock groups.
	/// </summary>
	private void HideNextUnlockGroup()
	{
		this.nextUnlockText[0].transform.parent.gameObject.SetActive(false);
		this.nextUnlockText[1].transform.parent.gameObject.SetActive(false);
	}

	/// <summary>
	/// Walks the unlock order from last to first. The first character whose requirement is met
	/// makes the next entry in the order the target, if its index is inside the pool. With none
	/// met, card 0 is used. Example: requirements 0, 100, 250 and 120 muffins pick the third,
	/// needing 130 more. The thumb mode then picks which display gets the picture and count.
	/// </summary>
	private void ShowNextUnlockGroup(NextCharacterUnlockThumb nextCharacterUnlockThumb, int totalMuffins)
	{
		CharacterCard characterCard = null;
		for (int i = GConst.UNLOCK_ORDER.Length - 1; i >= 0; i--)
		{
			if (totalMuffins >= this.characterUpgradeMenus[(int)GConst.UNLOCK_ORDER[i]].muffinsRequiredToUnlock)
			{
				if ((int)GConst.UNLOCK_ORDER[i + 1] < this.characterUpgradeMenus.Items.Count)
				{
					characterCard = this.characterUpgradeMenus[(int)GConst.UNLOCK_ORDER[i + 1]];
				}
				break;
			}
		}
		if (characterCard == null)
		{
			characterCard = this.characterUpgradeMenus[0];
		}
		int muffinsStillNeeded = characterCard.muffinsRequiredToUnlock - totalMuffins;
		switch (nextCharacterUnlockThumb)
		{
		// The small and large after-death groups are exclusive: each case shows its own group and
		// hides the other.
		case NextCharacterUnlockThumb.afterDeathSmall:
			this.nextUnlockThumb[1].material.mainTexture = ResourceLoader.LoadCharacterTexture(characterCard.playerType, true);
			this.nextUnlockText[1].SetText(Language.Instance.GetText("NEXT_UNLOCK") + " : ", true);
			GConst.SetRequiredText(this.textMeshRequiredSmall, this.textMeshUnlockCost, muffinsStillNeeded);
			this.nextUnlockText[1].transform.parent.gameObject.SetActive(true);
			this.nextUnlockText[0].transform.parent.gameObject.SetActive(false);
			break;
		case NextCharacterUnlockThumb.afterDeathLarge:
			this.nextUnlockThumb[0].material.mainTexture = ResourceLoader.LoadCharacterTexture(characterCard.playerType, true);
			GConst.SetRequiredTextLarge(this.nextUnlockText[0], this.textMeshRequiredLarge, muffinsStillNeeded);
			this.nextUnlockText[0].transform.parent.gameObject.SetActive(true);
			this.nextUnlockText[1].transform.parent.gameObject.SetActive(false);
			break;
		case NextCharacterUnlockThumb.pauseThumb:
			this.pauseNextCharacterUnlockMuffinCount.SetText(muffinsStillNeeded.ToString(), true);
			this.pauseNextUnlockThumb.material.mainTexture = ResourceLoader.LoadCharacterTexture(characterCard.playerType, true);
			break;
		}
	}

	/// <summary>
	/// Hides the after-death group and the Game Center back button, and stops the high-score text
	/// tween and any looping XP sound.
	/// </summary>
	public void HidePerkSelectionMenu()
	{
		this.groupAfterDeathMenu.SetActive(false);
		if (this.buttonBackToMainMenuFromMultiplayerGC)
		{
			this.buttonBackToMainMenuFromMultiplayerGC.gameObject.SetActive(false);
		}
		iTween.StopByName(this.textBelowXPBar.gameObject, "HighScoreTextAnimation");
		base.audio.Stop();
	}

	/// <summary>
	/// Centre mode restores the cached position, scale and collider. Corner mode copies the marker
	/// transform and halves the collider width, so a size of (4, 1, 1) becomes (2, 1, 1). Both
	/// branches recompute the button's rectangle boundaries so input matches the new layout.
	/// </summary>
	public void SetRestartbuttonPosition(bool toCenterPosition)
	{
		BoxCollider boxCollider = this.buttonRestart.collider as BoxCollider;
		if (toCenterPosition)
		{
			this.restartButtonInRightCorner = false;
			this.buttonRestart.buttonText.SetText("CLICK_HERE_TO_START", true);
			boxCollider.size = this.restartButtonColliderSize;
			this.buttonRestart.transform.position = this.restartButtonInitPos;
			this.buttonRestart.transform.localScale = this.restartButtonInitScale;
			this.buttonRestart.ComputeRectangleBoundaries();
		}
		else
		{
			this.restartButtonInRightCorner = true;
			this.buttonRestart.buttonText.SetText("CLICK_HERE_TO_START_SP", true);
			this.buttonRestart.transform.position = this.restartButtonRightTransform.position;
			this.buttonRestart.transform.localScale = this.restartButtonRightTransform.localScale;
			Vector3 halfWidthSize = this.restartButtonColliderSize;
			halfWidthSize.x = halfWidthSize.x / 2f;
			boxCollider.size = halfWidthSize;
			this.buttonRestart.ComputeRectangleBoundaries();
		}
	}

	/// <summary>
	/// Prefs are flushed first. Without a perk unlocked, both lists hide and the large next-unlock
	/// group is shown; otherwise the small group or a choose-perk prompt appears with one or two
	/// perk lists. The second list appears only when the stored slot level equals 6.
	/// </summary>
	public void ShowPerkSelectionMenu()
	{
		PlayerPrefs.Save();
		if (!GConst.GameStickBuild && !GConst.OuyaBuild)
		{
			// Outside game-stick and Ouya builds the restart button's key polling list is cleared.
			buttonRestart.pollForKeys = new List<KeyCode>();
		}

		ConditionalCompile.ToggleCursor(true);
		this.groupAfterDeathMenu.SetActive(true);
		iTween.StopByName(this.textBelowXPBar.gameObject, "HighScoreTextAnimation");
		this.textBelowXPBar.transform.localScale = this.textBelowXPBarInitialLocalScale;
		this.SetRestartbuttonPosition(true);
		this.XpProgressBar.gameObject.SetActive(true);
		this.multiplierText.gameObject.SetActive(false);
		this.AnimateLevelSelectIfNeeded();
		this.buttonLevelSelect.gameObject.SetActive(true);
		this.buttonLevelUpCharacters.gameObject.SetActive(true);
		int levelUpPoints = GamePlayController.Instance.PrefKeeper.LevelUpPoints;
		// The badge is refreshed when points are available and hidden when there are none.
		if (levelUpPoints > 0)
		{
			this.notificationBadgeText.SetText(levelUpPoints.ToString(), true);
		}
		else
		{
			this.notificationBadge.gameObject.SetActive(false);
		}
		int muffinCount = GamePlayController.Instance.PrefKeeper.MuffinCount;
		int perksUnlocked = this.PerksUnlocked();
		bool secondPerkSlotUnlocked = GamePlayController.Instance.PrefKeeper.GetValueCSPM<int>(PlayerType.CharacterType.PerkSlots.ToString(), 0) == 6;
		if (perksUnlocked == 0)
		{
			this.perkScrollList1.gameObject.SetActive(false);
			this.perkScrollList2.gameObject.SetActive(false);
			if (!this.AllCharactersHaveBeenUnlocked(muffinCount))
			{
				this.ShowNextUnlockGroup(NextCharacterUnlockThumb.afterDeathLarge, muffinCount);
			}
			else
			{
				this.HideNextUnlockGroup();
			}
			this.textBelowXPBar.gameObject.SetActive(false);
		}
		else
		{
			if (!this.AllCharactersHaveBeenUnlocked(muffinCount))
			{
				this.ShowNextUnlockGroup(NextCharacterUnlockThumb.afterDeathSmall, muffinCount);
				this.textBelowXPBar.gameObject.SetActive(false);
			}
			else
			{
				this.HideNextUnlockGroup();
				this.textBelowXPBar.gameObject.SetActive(true);
				if (!secondPerkSlotUnlocked)
				{
					this.textBelowXPBar.SetText("CHOOSE_YOUR_PERK", true);
				}
				else
				{
					this.textBelowXPBar.SetText("CHOOSE_YOUR_PERKS", true);
				}
			}
			if (!secondPerkSlotUnlocked)
			{
				// With one slot the first list is centred at x = 0; the two-slot branch restores
				// its original position.
				Vector3 localPosition = this.perkScrollList1.transform.localPosition;
				localPosition.x = 0f;
				this.perkScrollList1.transform.localPosition = localPosition;
				this.perkScrollList1.gameObject.SetActive(true);
				this.perkScrollList2.gameObject.SetActive(false);
				this.AddPerksInList(perksUnlocked, this.perkScrollList1);
			}
			else
			{
				this.perkScrollList1.transform.localPosition = this.oldPerkSelectPoz;
				this.perkScrollList1.gameObject.SetActive(true);
				this.perkScrollList2.gameObject.SetActive(true);
				this.AddPerksInList(perksUnlocked, this.perkScrollList1);
				this.AddPerksInList(perksUnlocked, this.perkScrollList2);
			}
			// Runs after the lists are filled so the scroll targets exist.
			this.SetPerkListToSelectedPerk();
		}
		if (GConst.SteamBuild)
		{
			this.perkScrollList1.transform.localScale = Vector3.one * 0.7f;
			this.perkScrollList2.transform.localScale = Vector3.one * 0.7f;
		}
		GamePlayController.Instance.PrefKeeper.WriteAch2Prefs();
	}

	/// <summary>
	/// Acts once per pending reactivation: clears the flag, restarts gameplay music if the music
	/// pref is on, and re-enables effects if the sound pref is on.
	/// </summary>
	private static void CheckSoundReactivation()
	{
		if (GamePlayController.Instance.WaitingSoundReactivation)
		{
			GamePlayController.Instance.WaitingSoundReactivation = false;
			if (PrefsWriter.GetValue<bool>("MusicOn", true))
			{
				GamePlayController.Instance.musicManager.StopCoroutine("FadeGameplayMusic");
				GamePlayController.Instance.musicManager.StartCoroutine("FadeGameplayMusic", false);
			}
			if (PrefsWriter.GetValue<bool>("SoundOn", true))
			{
				AudioUtils.SfxOn = true;
			}
		}
	}

	/// <summary>
	/// True once the total reaches the requirement of the last character in the unlock order.
	/// </summary>
	private bool AllCharactersHaveBeenUnlocked(int totalMuffins)
	{
		return totalMuffins >= this.characterUpgradeMenus[(int)GConst.UNLOCK_ORDER[GConst.UNLOCK_ORDER.Length - 1]].muffinsRequiredToUnlock;
	}

	/// <summary>
	/// Starts the level-select pulse only for single player when that player's
	/// AnimateLevelSelectButton flag is set.
	/// </summary>
	private void AnimateLevelSelectIfNeeded()
	{
		if (GamePlayController.Instance.eventsHandler is SinglePlayer && (GamePlayController.Instance.eventsHandler as SinglePlayer).AnimateLevelSelectButton)
		{
			base.StartCoroutine("LevelSelectAnimate");
		}
	}

	/// <summary>
	/// Punches the level-select button once a second for as long as the after-death group stays
	/// active, so hiding the group ends it.
	/// </summary>
	private IEnumerator LevelSelectAnimate()
	{
		while (this.groupAfterDeathMenu.activeInHierarchy)
		{
			this.buttonLevelSelect.gameObject.PunchScale(Vector3.one * 0.2f, 1f, 1f);
			yield return new WaitForSeconds(1f);
		}
		yield break;
	}

	/// <summary>
	/// Same pulse for the level-up-characters button, after a one-second delay.
	/// </summary>
	public IEnumerator LvlUpCharactersAnimate()
	{
		yield return new WaitForSeconds(1f);
		while (this.groupAfterDeathMenu.activeInHierarchy)
		{
			this.buttonLevelUpCharacters.gameObject.PunchScale(Vector3.one * 0.2f, 1f, 1f);
			yield return new WaitForSeconds(1f);
		}
		yield break;
	}

	/// <summary>
	/// Fills a perk list incrementally. An empty list first gets PERK_NAME_0 at position 0. Items
	/// are then created from position Count - 1 up to perksUnlocked - 1, each named PERK_NAME_(i +
	/// 1) with thumb i + 1. Reopening with 3 items and 3 perks unlocked adds only PERK_NAME_3 at
	/// position 2.
	/// </summary>
	private void AddPerksInList(int perksUnlocked, UIScrollList scrollList)
	{
		{
			if (perksUnlocked > 0 && scrollList.Count == 0)
			{
				scrollList.CreateItem(this.scrollListItemPrefab, 0, Language.Instance.GetText("PERK_NAME_0"), this.thumbsPerks[0]);
			}
			for (int i = scrollList.Count - 1; i < perksUnlocked; i++)
			{
				scrollList.CreateItem(this.scrollListItemPrefab, i,
					Language.Instance.GetText("PERK_NAME_" + (i + 1)),
					this.thumbsPerks[i + 1]);
			}
		}
	}

	/// <summary>
	/// A new high score is saved under a per-scene key, checked for achievements and posted, but
	/// only when it beats the stored score and play is not local co-op. The run's muffins are added
	/// to the saved total in every case. Returns whether a new high score was set.
	/// </summary>
	public bool MuffinCountSet(int muffinsGathered)
	{
		bool result = false;
		string highScoreKey = "LevelHighScore_" + GConst.levelInfo[(GConst.Level)GamePlayController.Instance.LEVEL_ACTUALLY_LOADED].sceneName;
		int levelHighScore = GamePlayController.Instance.PrefKeeper.LevelHighScore;
		if (levelHighScore < muffinsGathered && PrefsWriter.PlayMode != PlayMode.MultiplayerCOOPLocal)
		{
			result = true;
			GamePlayController.Instance.PrefKeeper.SetValueCSPM<int>(highScoreKey, muffinsGathered);
			GamePlayController.Instance.PrefKeeper.LevelHighScore = muffinsGathered;
			AchievementManager.AchLevelHighscoreCheck(GamePlayController.Instance.LEVEL_ACTUALLY_LOADED, muffinsGathered);
			this.PostLeaderBoardHighScore(muffinsGathered);
		}
		int totalMuffins = GamePlayController.Instance.PrefKeeper.MuffinCount + muffinsGathered;
		GamePlayController.Instance.PrefKeeper.SetValueCSPM<int>("TOTAL_COUNT", totalMuffins);
		GamePlayController.Instance.PrefKeeper.MuffinCount = totalMuffins;
		return result;
	}

	/// <summary>
	/// Maps the loaded level index to its leaderboard; indices without a case post nothing. The
	/// flag marks online co-op results.
	/// </summary>
	private void PostLeaderBoardHighScore(int muffinsGathered)
	{
		bool isMultiplayerCoopOnline = PrefsWriter.PlayMode == PlayMode.MultiplayerCOOPOnline;
		switch (GamePlayController.Instance.LEVEL_ACTUALLY_LOADED)
		{
		case 2:
			Achievements.PostLeaderboardResult(Achievements.Leaderboard.TotalMuffinsOnLevelBridge, muffinsGathered, isMultiplayerCoopOnline);
			break;
		case 3:
			Achievements.PostLeaderboardResult(Achievements.Leaderboard.TotalMuffinsOnLevelForest, muffinsGathered, isMultiplayerCoopOnline);
			break;
		case 4:
			Achievements.PostLeaderboardResult(Achievements.Leaderboard.TotalMuffinsOnLevelGraveyard, muffinsGathered, isMultiplayerCoopOnline);
			break;
		case 5:
			Achievements.PostLeaderboardResult(Achievements.Leaderboard.TotalMuffinsOnLevelWindMill, muffinsGathered, isMultiplayerCoopOnline);
			break;
		case 7:
			Achievements.PostLeaderboardResult(Achievements.Leaderboard.TotalMuffinsOnLevelCastle, muffinsGathered, isMultiplayerCoopOnline);
			break;
		case 8:
			Achievements.PostLeaderboardResult(Achievements.Leaderboard.TotalMuffinsOnLevelGhostTown, muffinsGathered, isMultiplayerCoopOnline);
			break;
		case 10:
			Achievements.PostLeaderboardResult(Achievements.Leaderboard.TotalMuffinsOnLevelLavaPit, muffinsGathered, isMultiplayerCoopOnline);
			break;
		case 9:
			Achievements.PostLeaderboardResult(Achievements.Leaderboard.TotalMuffinsOnLevelChristmas, muffinsGathered, isMultiplayerCoopOnline);
			break;
        case 11:
			Achievements.PostLeaderboardResult(Achievements.Leaderboard.TotalMuffinsOnLevelBeanstalk, muffinsGathered, isMultiplayerCoopOnline);
			break;
		}
	}

	/// <summary>
	/// Computes XP exactly as SaveCurrentXpandHighscore does, saves it and starts the staged bar
	/// animation with the pre-bonus amount. Demo-character builds at level 20 or higher save no XP
	/// and show a full bar with MAX text. It then unlocks every level from index 2 whose
	/// player-level requirement is now met, queues a popup for each, and shows all queued popups at
	/// the end.
	/// </summary>
	public void XpSet(int gatheredXP)
	{
		int playerLevel = GamePlayController.Instance.PrefKeeper.PlayerLevel;
		int baseXp;
		int totalXp;
		if (GConst.levelInfo[(GConst.Level)GamePlayController.Instance.LEVEL_ACTUALLY_LOADED].difficultyXPMultiplier < 1f)
		{
			baseXp = Mathf.CeilToInt((float)gatheredXP * GConst.levelInfo[(GConst.Level)GamePlayController.Instance.LEVEL_ACTUALLY_LOADED].difficultyXPMultiplier);
			totalXp = baseXp;
		}
		else
		{
			baseXp = gatheredXP;
			totalXp = Mathf.CeilToInt((float)baseXp * GConst.levelInfo[(GConst.Level)GamePlayController.Instance.LEVEL_ACTUALLY_LOADED].difficultyXPMultiplier);
		}
		if (GamePlayController.Instance.playerController.PrestigeModeLevel > 0)
		{
			totalXp += Mathf.CeilToInt((float)gatheredXP * GConst.PRESTIGE_MODE_MULTIPLIER[GamePlayController.Instance.playerController.PrestigeModeLevel - 1] - (float)gatheredXP);
		}
		if (GamePlayController.Handler is MultiPlayerGC || GamePlayController.Handler is MultiplayerSTEAM)
		{
			totalXp += Mathf.CeilToInt((float)gatheredXP * 1.2f - (float)gatheredXP);
		}
		int storedXp = GamePlayController.Instance.PrefKeeper.XP;
		if (!GConst.DemoModeCharacters || playerLevel < 20)
		{
			this.UpdatePointsAndStuff(playerLevel, totalXp + storedXp);
			base.StartCoroutine(this.UpdateXPBarWithMultipliers(playerLevel, baseXp, storedXp));
		}
		else
		{
			this.XpProgressBar.SetValues(0f, (float)DifficultyManager.PlayerLevelUpAt(playerLevel), (float)DifficultyManager.PlayerLevelUpAt(playerLevel));
			this.playerLevelText.SetText(Language.Instance.GetText("MAX") + " " + Language.Instance.GetText("PLAYER_LEVEL"), true);
		}
		for (int i = 2; i < GConst.levelInfo.Count; i++)
		{
			string levelUnlockKey = "LevelUnlocked" + GConst.levelInfo[(GConst.Level)i].sceneName;
			// Skips levels already unlocked, so each unlock is recorded, synced remotely and
			// announced once.
			if (!GamePlayController.Instance.PrefKeeper.GetLevelUnlock(levelUnlockKey) && GamePlayController.Instance.PrefKeeper.PlayerLevel >= DifficultyManager.PlayerLevelRequiredToUnlockLevel(i))
			{
				base.StartCoroutine("LevelSelectAnimate");
				GamePlayController.Instance.PrefKeeper.SetValueCSPM<bool>(levelUnlockKey, true);
				GamePlayController.Instance.PrefKeeper.SetLevelUnlock(levelUnlockKey, true);
				GamePlayController.Handler.OnUpdateRemoteLevelStatus(levelUnlockKey, 1);
				// Level thumbnails are indexed from level 3, so level i uses material i - 3.
				Texture mainTexture = GamePlayController.Instance.levelThumbsMaterials[i - 3].GetTexture("_MainTex");
				string unlockMessage = Language.Instance.GetText(GConst.levelInfo[(GConst.Level)i].levelNameKey) + "\n" + Language.Instance.GetText("LEVEL_UNLOCKED");
				if (GamePlayController.Instance.eventsHandler is SinglePlayer)
				{
					SinglePlayer singlePlayer = (SinglePlayer)GamePlayController.Instance.eventsHandler;
					if (!GConst.UseChineseLmMob)
					{
						singlePlayer.AnimateLevelSelectButton = true;
					}
					// Tutorial mode uses a popup with buttons that can take the player to the
					// forest level.
					if (singlePlayer.TutorialMode)
					{
						GamePlayController.Instance.popUpSystem.AddLevelUnlockWithButtonsMessage(mainTexture, i, Language.Instance.GetText("TUTORIAL_FOREST_UNLOCKED_POPUP"), unlockMessage, new EventHandler(singlePlayer.OnVisitLevelForestClicked), new EventHandler(this.OnPopUpHideOnClickClicked), GamePlayController.Instance.popUpSystem.popupWithThumbAndConfirmButtons, GamePlayController.Instance.popUpSystem.soundUnlock);
					}
					else
					{
						GamePlayController.Instance.popUpSystem.AddLevelUnlockedMessage(mainTexture, i, unlockMessage, new EventHandler(this.OnPopUpHideOnClickClicked), GamePlayController.Instance.popUpSystem.popupLevelUnlocked, GamePlayController.Instance.popUpSystem.soundUnlock);
					}
					GamePlayController.Instance.PrefKeeper.SetValueCS<bool>("noob at device", false);
				}
				else
				{
					GamePlayController.Instance.popUpSystem.AddLevelUnlockedMessage(mainTexture, i, unlockMessage, new EventHandler(this.OnPopUpHideOnClickClicked), GamePlayController.Instance.popUpSystem.popupLevelUnlocked, GamePlayController.Instance.popUpSystem.soundUnlock);
				}
				Analytics.logEvent("LEVEL", GConst.levelInfo[(GConst.Level)GamePlayController.Instance.LEVEL_ACTUALLY_LOADED].levelNameKey, "UNLOCK", "XP UNLOCK", GConst.levelInfo[(GConst.Level)i].levelNameKey, 1);
			}
		}
		// Run points are reset after the XP has been saved.
		GamePlayController.Handler.ResetPlayerPoints();
		GamePlayController.Instance.popUpSystem.ShowAllMessages();
	}

	public void OnPopUpHideOnClickClicked(object sender, EventArgs args)
	{
		GamePlayController.Instance.popUpSystem.HidePopUpMessage();
	}

	public void OnNewCharacterUnlockedAnyButtonPressed(object sender, EventArgs ea)
	{
	}

	/// <summary>
	/// Waits until the bar is active, then plays up to four stages: base XP, difficulty bonus,
	/// prestige bonus and, outside single player, the online bonus. Each stage runs UpdateXPBar,
	/// which advances the display fields so the next stage continues from where the last ended.
	/// Nothing animates when xpGathered is 0 or less.
	/// </summary>
	private IEnumerator UpdateXPBarWithMultipliers(int playerlevel, int xpGathered, int xpFromPrefs)
	{
		while (!this.XpProgressBar.gameObject.activeInHierarchy)
		{
			yield return null;
		}

		this.displayPlayerLevel = playerlevel;
		this.displayXpFromPrefs = xpFromPrefs;
		this.XpProgressBar.SetValues(0f, (float)DifficultyManager.PlayerLevelUpAt(playerlevel), (float)xpFromPrefs);
		this.playerLevelText.SetText(string.Format(Language.Instance.GetText("LEVEL_CHARACTER"), playerlevel.ToString()), true);
		if (xpGathered > 0)
		{
			this.AnimateMultiplierMessage(xpGathered, "+" + xpGathered.ToString());
			AudioUtils.PlayClipAtPoint(this.xpMultiplierSound, base.transform.position);
			AudioUtils.PlayLoopingSound(base.audio, this.xpLoopSound);
			yield return base.StartCoroutine(this.UpdateXPBar(this.displayPlayerLevel, xpGathered));
			AudioUtils.StopLoopingSound(base.audio, this.xpLoopSound);
			this.StopAnimateMultiplierMessage();
			if (!(GamePlayController.Handler is SinglePlayer))
			{
				this.playerLevelText.gameObject.SetActive(false);
			}
			yield return new WaitForSeconds(0.5f);
			// Difficulty bonus is ceil(x * m - x): 40 XP at m = 1.25 gives 10 and a label of +25.
			// With m below 1 the value is not positive and the stage is skipped.
			int multiplierXp = Mathf.CeilToInt((float)xpGathered * GConst.levelInfo[(GConst.Level)GamePlayController.Instance.LEVEL_ACTUALLY_LOADED].difficultyXPMultiplier - (float)xpGathered);
			int percent = Mathf.RoundToInt((GConst.levelInfo[(GConst.Level)GamePlayController.Instance.LEVEL_ACTUALLY_LOADED].difficultyXPMultiplier - 1f) * 100f);
            if (multiplierXp > 0 && XpProgressBar.gameObject.activeInHierarchy)
            {
                AudioUtils.PlayClipAtPoint(this.xpMultiplierSound, base.transform.position);
                this.AnimateMultiplierMessage(multiplierXp, "+" + percent + Language.Instance.GetText("XP_BAR_MSG_LEVEL"));
                AudioUtils.PlayLoopingSound(base.audio, this.xpLoopSound);
                yield return base.StartCoroutine(this.UpdateXPBar(this.displayPlayerLevel, multiplierXp));
                AudioUtils.StopLoopingSound(base.audio, this.xpLoopSound);
                this.StopAnimateMultiplierMessage();
                yield return new WaitForSeconds(0.1f);
            }

            if (GamePlayController.Instance.playerController.PrestigeModeLevel > 0)
			{
				int prestigeXp = Mathf.CeilToInt((float)xpGathered * GConst.PRESTIGE_MODE_MULTIPLIER[GamePlayController.Instance.playerController.PrestigeModeLevel - 1] - (float)xpGathered);
				percent = Mathf.RoundToInt((GConst.PRESTIGE_MODE_MULTIPLIER[GamePlayController.Instance.playerController.PrestigeModeLevel - 1] - 1f) * 100f);
				if (prestigeXp > 0 && this.XpProgressBar.gameObject.activeInHierarchy)
				{
					AudioUtils.PlayClipAtPoint(this.xpMultiplierSound, base.transform.position);
					this.AnimateMultiplierMessage(prestigeXp, string.Concat(new object[]
					{
						"+",
						percent,
						"% ",
						GamePlayController.Handler.CurrentPrestigeModeTitle(),
						" ",
						Language.Instance.GetText("MULTIPLIER")
					}));
					AudioUtils.PlayLoopingSound(base.audio, this.xpLoopSound);
					yield return base.StartCoroutine(this.UpdateXPBar(this.displayPlayerLevel, prestigeXp));
					AudioUtils.StopLoopingSound(base.audio, this.xpLoopSound);
					this.StopAnimateMultiplierMessage();
					yield return new WaitForSeconds(0.1f);
				}
			}
			if (!(GamePlayController.Handler is SinglePlayer))
			{
				int onlineXp = Mathf.CeilToInt((float)xpGathered * 1.2f - (float)xpGathered);
				// Evaluates to 20, the percentage of the 1.2 online factor.
				percent = Mathf.RoundToInt(20.000004f);
				if (onlineXp > 0 && this.XpProgressBar.gameObject.activeInHierarchy)
				{
					AudioUtils.PlayClipAtPoint(this.xpMultiplierSound, base.transform.position);
					this.AnimateMultiplierMessage(onlineXp, "+" + percent + Language.Instance.GetText("XP_BAR_MSG_ONLINE"));
					AudioUtils.PlayLoopingSound(base.audio, this.xpLoopSound);
					yield return base.StartCoroutine(this.UpdateXPBar(this.displayPlayerLevel, onlineXp));
					AudioUtils.StopLoopingSound(base.audio, this.xpLoopSound);
					this.StopAnimateMultiplierMessage();
					yield return new WaitForSeconds(0.1f);
				}
				this.playerLevelText.gameObject.SetActive(true);
			}
			// The handler is told the final displayed level once all stages finish.
			GamePlayController.Handler.OnFinishedUpdatingXPBar(this, this.displayPlayerLevel);
		}
		yield break;
	}

	/// <summary>
	/// Shows the message and slides it one unit left over two seconds under a named tween so it can
	/// be stopped.
	/// </summary>
	public void AnimateMultiplierMessage(int multiplierXp, string message)
	{
		this.multiplierText.SetText(message, true);
		this.multiplierText.gameObject.SetActive(true);
		this.multiplierText.gameObject.MoveBy(new Vector3(-1f, 0f, 0f), 2f, 0f, "MultiTextMoveByAnime");
	}

	/// <summary>
	/// Stops the slide, hides the text and puts it back at its cached start.
	/// </summary>
	public void StopAnimateMultiplierMessage()
	{
		iTween.StopByName(this.multiplierText.gameObject, "MultiTextMoveByAnime");
		this.multiplierText.gameObject.SetActive(false);
		this.multiplierText.transform.position = this.multiplierTextPoz;
	}

	/// <summary>
	/// If the gain keeps the bar under the level threshold, the bar fades to the new total;
	/// otherwise the level-up coroutine rolls the bar over. Example: threshold 100, 70 shown and 50
	/// gained gives 120, one rollover, then level + 1 with 20. The display fields are then advanced
	/// so the next stage starts there.
	/// </summary>
	public IEnumerator UpdateXPBar(int currentPlayerLevel, int xpGathered)
	{
		// Bar fill speed scales with the size of the gain.
		this.XpProgressBar.RelativeSpeed = xpGathered;
		if (this.XpProgressBar.gameObject.activeInHierarchy)
		{
			if (xpGathered + this.displayXpFromPrefs < DifficultyManager.PlayerLevelUpAt(currentPlayerLevel))
			{
				this.XpProgressBar.StopCoroutine("SetBarToValueFade");
				yield return this.XpProgressBar.StartCoroutine("SetBarToValueFade", (float)(xpGathered + this.displayXpFromPrefs));
			}
			else
			{
				yield return base.StartCoroutine(this.OnPlayerLevelChangedXpUpdate(xpGathered + this.displayXpFromPrefs, currentPlayerLevel));
			}
			this.UpdateDisplayPointsAndStuffAfterXpBar(currentPlayerLevel, xpGathered + this.displayXpFromPrefs);
		}
		this.RefreshPointsText();
		yield break;
	}

	/// <summary>
	/// Joystick state is polled every frame while this object is active.
	/// </summary>
	private void Update()
	{
		InputPoller.UpdateJoystickState();
	}

	/// <summary>
	/// Folds XP into whole levels by subtracting each threshold; at level 350 with a full bar the
	/// display fields stay unchanged.
	/// </summary>
	private void UpdateDisplayPointsAndStuffAfterXpBar(int currentPlayerLevel, int currentDisplayXP)
	{
		if (currentPlayerLevel == 350 && currentDisplayXP >= DifficultyManager.PlayerLevelUpAt(currentPlayerLevel))
		{
			return;
		}
		while (currentDisplayXP >= DifficultyManager.PlayerLevelUpAt(currentPlayerLevel))
		{
			currentDisplayXP -= DifficultyManager.PlayerLevelUpAt(currentPlayerLevel);
			currentPlayerLevel++;
		}
		this.displayPlayerLevel = currentPlayerLevel;
		this.displayXpFromPrefs = currentDisplayXP;
	}

	/// <summary>
	/// Each pass fills the bar to the threshold, subtracts it, raises the level, plays the level-up
	/// punch and resets the bar to the next threshold. The badge shows the already-saved
	/// LevelUpPoints. The fade to the remainder is started without waiting, and the next pass stops
	/// it if another level follows. At level 350 the bar is filled and the loop ends.
	/// </summary>
	private IEnumerator OnPlayerLevelChangedXpUpdate(int xp, int pLevel)
	{
		while (xp >= DifficultyManager.PlayerLevelUpAt(pLevel) && this.XpProgressBar.gameObject.activeInHierarchy)
		{
			if (pLevel == 350)
			{
				yield return this.XpProgressBar.StartCoroutine("SetBarToValueFade", (float)DifficultyManager.PlayerLevelUpAt(pLevel));
				yield break;
			}
			this.XpProgressBar.changing = true;
			this.XpProgressBar.StopCoroutine("SetBarToValueFade");
			yield return this.XpProgressBar.StartCoroutine("SetBarToValueFade", (float)DifficultyManager.PlayerLevelUpAt(pLevel));
			xp -= DifficultyManager.PlayerLevelUpAt(pLevel);
			pLevel++;
			this.XpBarLevelUpAnimation(pLevel);
			this.XpProgressBar.SetValues(0f, (float)DifficultyManager.PlayerLevelUpAt(pLevel), 0f);
			this.NotificationBadgeAnimation(GamePlayController.Instance.PrefKeeper.LevelUpPoints.ToString());
			this.XpProgressBar.StopCoroutine("SetBarToValueFade");
			this.XpProgressBar.StartCoroutine("SetBarToValueFade", (float)xp);
		}
		yield break;
	}

	/// <summary>
	/// Each threshold crossed adds one level-up point, subtracts the threshold and raises the
	/// level, capped at 350. Example: level 5 (threshold 100), level 6 (threshold 120) and 250 XP
	/// give level 7 with 30 XP and two points. At 350, XP is pinned to the threshold. Points, level
	/// and XP are written both to prefs and to PrefKeeper's fields.
	/// </summary>
	public void UpdatePointsAndStuff(int currentPlayerLevel, int currentXP)
	{
		int levelUpPoints = GamePlayController.Instance.PrefKeeper.LevelUpPoints;
		if (GamePlayController.Instance.eventsHandler is SinglePlayer)
		{
			SinglePlayer singlePlayer = (SinglePlayer)GamePlayController.Instance.eventsHandler;
			// In tutorial mode, reaching the first threshold triggers the character level-up
			// tutorial message.
			if (singlePlayer.TutorialMode && currentXP >= DifficultyManager.PlayerLevelUpAt(currentPlayerLevel))
			{
				singlePlayer.CheckAndShowTutorialMessage((int)GConst.TUT_MSG.POINT_TO_CHARACTER_LVL_UP);
			}
		}
		while (currentXP >= DifficultyManager.PlayerLevelUpAt(currentPlayerLevel))
		{
			if (currentPlayerLevel >= 350)
			{
				currentXP = DifficultyManager.PlayerLevelUpAt(currentPlayerLevel);
				break;
			}
			levelUpPoints++;
			currentXP -= DifficultyManager.PlayerLevelUpAt(currentPlayerLevel);
			currentPlayerLevel = Mathf.Clamp(currentPlayerLevel + 1, 0, 350);
		}
		GamePlayController.Instance.PrefKeeper.SetValueCS<int>("L.U.P.", levelUpPoints);
		GamePlayController.Instance.PrefKeeper.LevelUpPoints = levelUpPoints;
		GamePlayController.Instance.PrefKeeper.SetValueCSPM<int>("PLAYER_LEVEL", currentPlayerLevel);
		GamePlayController.Instance.PrefKeeper.PlayerLevel = currentPlayerLevel;
		GamePlayController.Instance.PrefKeeper.SetValueCSPM<int>("XP", currentXP);
		GamePlayController.Instance.PrefKeeper.XP = currentXP;
		AchievementManager.AchPlayerLvlNrCheck(currentPlayerLevel);
	}

	/// <summary>
	/// Shows all queued popups after half a second.
	/// </summary>
	private IEnumerator DelayedShowUnlockMessage()
	{
		yield return new WaitForSeconds(0.5f);
		GamePlayController.Instance.popUpSystem.ShowAllMessages();
		yield break;
	}

	/// <summary>
	/// Punches the bar frame and level text; from 350 upward the text reads MAX LEVEL in place of
	/// the level number.
	/// </summary>
	private void XpBarLevelUpAnimation(int newPlayerLevel)
	{
		this.XpProgressBarFrame.PunchScale(Vector3.one * 0.18f, 1f, 0f);
		if (newPlayerLevel >= 350)
		{
			this.playerLevelText.SetText(Language.Instance.GetText("MAX") + " " + Language.Instance.GetText("LEVEL"), true);
		}
		else
		{
			this.playerLevelText.SetText(string.Format(Language.Instance.GetText("LEVEL_CHARACTER"), newPlayerLevel.ToString()), true);
		}
		this.playerLevelText.gameObject.PunchScale(Vector3.one * 0.18f, 1f, 1f);
	}

	/// <summary>
	/// Shows the badge with the given point count and punches it.
	/// </summary>
	private void NotificationBadgeAnimation(string lupPoints)
	{
		this.notificationBadge.gameObject.SetActive(true);
		this.notificationBadge.gameObject.PunchScale(Vector3.one * 0.18f, 1f, 0f);
		this.notificationBadgeText.SetText(lupPoints, true);
	}

	/// <summary>
	/// Reads LevelUpPoints from PrefKeeper, so it reflects credits and level-ups already saved.
	/// </summary>
	public void RefreshPointsText()
	{
		this.pointsText.SetText(Language.Instance.GetText("POINTS") + ": \n" + GamePlayController.Instance.PrefKeeper.LevelUpPoints, true);
	}

	/// <summary>
	/// Character cards behind the popup are disabled while it shows, except on ChinaMobile, where
	/// showing it just leaves the upgrade menu. The popup is instantiated once and then reused, so
	/// its click handlers are attached only once. The back button stays disabled until a popup
	/// button re-enables it.
	/// </summary>
	public void ShowBuyMoreCharactersPopUp(bool value)
	{
		if (!GConst.ChinaMobile)
		{
			GamePlayController.Instance.SetEnableCharCardsInBackground(!value, null);
		}
		if (value)
		{
			if (GConst.ChinaMobile)
			{
				this.OnButtonBackFromLvlUpCharactersPressed(this, EventArgs.Empty);
			}
			else
			{
				if (this.popupBuyAllCharacters)
				{
					this.popupBuyAllCharacters.gameObject.SetActive(true);
				}
				else
				{
					if (GConst.OuyaBuild)
					{
						this.popupBuyAllCharacters = UnityEngine.Object.Instantiate(this.popupBuyAllCharactersPrefabOuya) as PopUpScreenshotsLevels;
						if (this.moreCharactersOuyaProduct != null)
						{
							this.popupBuyAllCharacters.buttonUnlockAllLevels.buttonText.SetText(Language.Instance.GetText("UNLOCK") + "\n$" + this.moreCharactersOuyaProduct.priceInCents / 100f, true);
						}
					}
					else
					{
						this.popupBuyAllCharacters = (UnityEngine.Object.Instantiate(this.popupBuyAllCharactersPrefab) as PopUpScreenshotsLevels);
					}
					this.popupBuyAllCharacters.gameObject.AddNewTextMeshesToLanguageUpdates();
					if (GConst.UseAmazonIAP)
					{
						// Amazon builds turn the full-version button into a plain dismiss.
						this.popupBuyAllCharacters.buttonGetFullVersion.clicked += this.OnButtonBuyLaterPressed;
					}
					else
					{
						this.popupBuyAllCharacters.buttonGetFullVersion.clicked += this.OnButtonBuyFullGamePressed;
					}
					this.popupBuyAllCharacters.buttonDismissPopup.clicked += this.OnButtonBuyLaterPressed;
					if (this.popupBuyAllCharacters.buttonUnlockAllLevels)
					{
						this.popupBuyAllCharacters.buttonUnlockAllLevels.clicked += this.OnButtonBuyOtherCharactersPressed;
					}
					if (this.popupBuyAllCharacters.buttonGetFullVersion && this.popupBuyAllCharacters.buttonUnlockAllLevels)
					{
						GConst.PrepForKorean(this.popupBuyAllCharacters.buttonGetFullVersion.transform.parent, this.popupBuyAllCharacters.buttonUnlockAllLevels.transform.parent.gameObject, -1.023897f);
					}
				}
				this.buttonBackFromLvlUpCharacters.enabled = false;
				if (this.popupBuyAllCharacters.buttonUnlockAllLevels)
				{
					// Uses the stored price text, so prices that arrived before the popup existed
					// still appear.
					this.popupBuyAllCharacters.buyLevelsText.SetText(this.textUnlockAllCharactersPrice, true);
				}
			}
		}
		else if (this.popupBuyAllCharacters)
		{
			this.popupBuyAllCharacters.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Stores the all-characters price text ("UNLOCK", price and currency code) and updates the
	/// popup if it already exists.
	/// </summary>
	private void PopulateDemoPopUpPrices(List<StoreKitProduct> productList)
	{
		foreach (StoreKitProduct current in productList)
		{
			if (current.productIdentifier == "com.zenvavo.muffinknightfree.allcharacters")
			{
				this.textUnlockAllCharactersPrice = Language.Instance.GetText("UNLOCK") + "\n" + current.price + " " + current.currencyCode;
				if (this.popupBuyAllCharacters)
				{
					this.popupBuyAllCharacters.buyLevelsText.SetText(this.textUnlockAllCharactersPrice, true);
				}
			}
		}
	}

	/// <summary>
	/// Ouya price is cents over 100 with a fixed currency suffix: 299 cents shows as 2.99 USD.
	/// </summary>
	private void PopulateDemoPopUpPricesOuya(List<OuyaSDK.Product> productList)
	{
		foreach (OuyaSDK.Product current in productList)
		{
			if (current.identifier == "com.zenvavo.muffinknightfree.allcharacters")
			{
				this.textUnlockAllCharactersPrice = Language.Instance.GetText("UNLOCK") + "\n" + (float)current.priceInCents / 100f + " USD";
				if (this.popupBuyAllCharacters)
				{
					this.popupBuyAllCharacters.buyLevelsText.SetText(this.textUnlockAllCharactersPrice, true);
				}
			}
		}
	}

	/// <summary>
	/// Copies the list, then branches on ouyaRequestType: point packs open the priced buy menu, and
	/// otherwise the all-characters product is stored and its price is filled into the popup text.
	/// </summary>
	public void OuyaGetProductsOnSuccess(List<OuyaSDK.Product> products)
	{
		this.ouya_products = new List<OuyaSDK.Product>(products);
		if (this.ouyaRequestType == OuyaRequestType.MORE_LEVELS)
		{
			this.ShowConnectionProgressMenu(false);
			this.ShowBuyPointsMenuOuya(true, this.ouya_products);
		}
		else
		{
			foreach (OuyaSDK.Product moreCharactersOuyaProduct in this.ouya_products)
			{
				if (moreCharactersOuyaProduct.identifier == "com.zenvavo.muffinknightfree.allcharacters")
				{
					this.moreCharactersOuyaProduct = moreCharactersOuyaProduct;
					break;
				}
			}
			this.PopulateDemoPopUpPricesOuya(this.ouya_products);
		}
	}

	/// <summary>
	/// Shows the store's error text with a back button on the connection panel.
	/// </summary>
	public void OuyaGetProductsOnFailure(int errorCode, string errorMessage)
	{
		this.buyPointsConnectionMessage.SetText(errorMessage, true);
		this.buttonBuyPointsConnectionBack.gameObject.SetActive(true);
	}

	/// <summary>
	/// A cancelled product request goes through the non-success path, showing the message with the
	/// finish button.
	/// </summary>
	public void OuyaGetProductsOnCancel()
	{
		this.ShowTransactionStatus("Transaction cancelled.", false);
	}

	/// <summary>
	/// Demo unlock products clear their demo pref and report the upgrade; any other identifier is
	/// treated as a point pack and credited.
	/// </summary>
	public void OuyaPurchaseOnSuccess(OuyaSDK.Product product)
	{
		if (product.identifier.Equals("com.zenvavo.muffinknightfree.alllevels"))
		{
			PrefsWriter.SetValue<bool>("DEMO_MODE_LVLS", false);
			this.ShowTransactionStatusDemoUpgrade("Levels");
		}
		else if (product.identifier.Equals("com.zenvavo.muffinknightfree.allcharacters"))
		{
			PrefsWriter.SetValue<bool>("DEMO_MODE_CHARACTERS", false);
			this.ShowTransactionStatusDemoUpgrade("All the Characters");
		}
		else
		{
			this.ShowTransactionStatusOuya(product.identifier, true);
		}
	}

	/// <summary>
	/// Failure and cancel both show a message and the finish button without crediting points.
	/// </summary>
	public void OuyaPurchaseOnFailure(int errorCode, string errorMessage)
	{
		this.ShowTransactionStatusOuya("Purchase failed", false);
	}

	public void OuyaPurchaseOnCancel()
	{
		this.ShowTransactionStatusOuya("Purchase cancelled", false);
	}

	/// <summary>
	/// Selects which display ShowNextUnlockGroup fills: the small or large after-death group, or
	/// the pause-menu thumbnail.
	/// </summary>
	private enum NextCharacterUnlockThumb
	{
		afterDeathSmall,
		afterDeathLarge,
		pauseThumb
	}
}
