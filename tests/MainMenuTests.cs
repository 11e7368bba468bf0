/*
 * Drives the main menu through a HostRunner in this process and checks what its screen dumps print
 * and which prefs, quality levels, scenes and static flags change. Each test calls Launch first,
 * which writes a prefs file, starts the host with it and runs 20 frames; Do then sends
 * comma-separated steps and returns only the text they printed. Pref reads saved integers, and
 * Find picks a scene object by name so its components can be checked. The output writer is kept
 * across launches, so a test can also read everything printed since startup.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The main menu's jobs from the host. The licence refusal quits the game 3 s after the menu appears, so each
// run starts a returning player (prefs "key=value", FIRST_TIME_RUNNING_GAME off) with a short splash and stays
// within that time. A step is a host command, or a button name: a click plus the frames of its press animation.
public class MainMenuTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so this writer starts empty in every test but
	/// keeps growing across repeated Launch calls within one.
	/// </summary>
	readonly StringWriter output = new StringWriter();
	/// <summary>
	/// Replaced by each Launch; the play test launches twice and later steps go to the newest host.
	/// </summary>
	HostRunner host;

	/// <summary>
	/// Must run before Do, Pref checks on the menu, or Find, since it creates the host and lets the
	/// menu appear.
	/// </summary>
	void Launch(string prefs = "", string args = "", bool firstLaunch = false)
	{
		// Leaving out FIRST_TIME_RUNNING_GAME=0 makes the host treat the run as a first launch;
		// the result is passed as the --prefs argument.
		string file = HostRun.Prefs((firstLaunch ? "" : "FIRST_TIME_RUNNING_GAME=0 ") + prefs);
		// Trim drops the trailing space left when args is empty, so Split never yields an empty
		// last argument.
		host = new HostRunner(("--movie 0.1 --prefs " + file + " " + args).Trim().Split(' '), output);
		host.Run(new StringReader("frames 20\n"));
	}

	// Runs the steps and returns what they printed.
	string Do(string steps) { return HostRun.Do(host, output, steps); }

	/// <summary>
	/// The -1 default tells a key that was never written apart from a saved 0, which the tests use
	/// to assert that nothing was stored.
	/// </summary>
	static int Pref(string key) { return PlayerPrefs.GetInt(key, -1); }

	/// <summary>
	/// First throws if no object has that name, so a missing object fails the test at the lookup.
	/// </summary>
	static GameObject Find(string name) { return Engine.AllObjects.First(o => o.name == name); }

	[Fact]
	public void MainMenuShowsItsTextsAndTheLicenceRefusalQuitsThreeSecondsLater()
	{
		Launch();
		// The second screen comes 150 frames later and must still show no quit; the half second
		// waited next pushes the run past the refusal delay.
		string shown = Do("screen, frames 150, screen");
		// The expected text spans a line break, so carriage returns are removed to match on either
		// line-ending style.
		Assert.Contains("button buttonSinglePlayer\n  text SINGLE_PLAYER: Single Player", shown.Replace("\r", ""));
		Assert.Contains("text OPTIONS: Options", shown);
		Assert.Contains("text UNAUTHORIZED_USER: This copy is not licensed. Click for help.", shown);
		Assert.DoesNotContain("[Quit]", shown);
		Assert.Contains("[OpenURL] http://www.studio.example/faq/", Do("wait 0.5"));
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void ClickingTheUnauthorisedUserMessageOpensTheFaqAndQuitsAtOnce()
	{
		Launch();
		// The screen step after the click prints nothing, showing that the click ends the run
		// before the steps that follow.
		string shown = Do("UnauthorizedUserMsg, screen");
		Assert.Contains("[OpenURL] http://www.studio.example/faq/", shown);
		Assert.DoesNotContain("[screen]", shown);
	}

	[Fact]
	public void OptionTogglesFlipTheirCheckmarksAreSavedAndApplied()
	{
		// Sound starts off, while music keeps its default on state, so the two checkmarks start in
		// opposite states.
		Launch("SoundOn=0");
		string before = Do("buttonOptions, screen");
		Assert.DoesNotContain("Checkmark_SOUND", before);
		Assert.Contains("text Checkmark_MUSIC: [x]", before);
		// Music is toggled later, apart from these, so its audio source can be checked while it is
		// still on.
		Do("buttonSoundToggle, buttonVfxToggle, buttonJoystickUpToggle, buttonBluetoothToggle");
		AudioSource music = MainMenuView.Instance.musicManager.gamePlayAudioSource;
		Assert.True(music.isPlaying);
		string after = Do("buttonMusicToggle, screen");
		Assert.Contains("text Checkmark_SOUND: [x]", after);
		Assert.DoesNotContain("Checkmark_MUSIC", after);
		Assert.DoesNotContain("Checkmark_VOICEFX", after);
		Assert.Contains("text Checkmark_JOYSTICK_UP_JUMPS: [x]", after);
		Assert.Contains("text Checkmark_BLUETOOTH: [x]", after);
		// Traced from the start states: sound 0 toggled to 1, music on toggled to 0, voice toggled
		// to 0, joystick-up and the arcade option toggled to 1, in the order of the key list.
		Assert.Equal(new[] { 1, 0, 0, 1, 1 }, new[] { "SoundOn", "MusicOn", "VoiceFxOn", "JoystickUpJumps", "BluetoothArcadeOn" }.Select(Pref));
		Assert.True(AudioUtils.SfxOn);
		Assert.False(music.isPlaying);
		// The voice flag is private and static, so it is read by reflection with a null target;
		// GetField returns null if no field matches the name.
		Assert.False((bool)typeof(VoiceManager).GetField("vfxOn", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
		Assert.True(InputPoller.jumpWithJoystickUp);
		// A second toggle must start the same audio source again, not only stop it.
		Do("buttonMusicToggle");
		Assert.True(music.isPlaying);
	}

	[Fact]
	public void GraphicsQualityAsksToConfirm_NoRevertsAndYesSaves()
	{
		Launch();
		// Choosing low applies quality level 0 at once, before Yes or No is chosen.
		Assert.Contains("text CONFIRM_GRAPHICS_SETTINGS: Keep these graphics settings?", Do("buttonOptions, qualityLowButton, screen"));
		Assert.Equal(0, QualitySettings.GetQualityLevel());
		Assert.Contains("button qualityLowButton", Do("confirmGraqphicsNO, screen"));
		// No puts back the level the game had before, 3, and writes no GRAPHICS_QUALITY pref.
		Assert.Equal(3, QualitySettings.GetQualityLevel());
		Assert.Equal(-1, Pref("GRAPHICS_QUALITY"));
		Do("qualityHighButton, confirmGraphicsYES");
		// Only Yes saves: high applies level 5 and stores 2 in the pref.
		Assert.Equal(5, QualitySettings.GetQualityLevel());
		Assert.Equal(2, Pref("GRAPHICS_QUALITY"));
	}

	[Fact]
	public void LanguageButtonReloadsTheTextsAndRestylesTheRegisteredTextMeshes()
	{
		Launch();
		string german = Do("buttonOptions, buttonLanguage, buttonGerman, screen");
		Assert.Contains("text BACK: Zurück", german);
		Assert.Contains("text LANGUAGE: Deutsch", german);
		Assert.Contains("text UNAUTHORIZED_USER: Diese Kopie ist nicht lizenziert.", german);
		Assert.Equal((int)SystemLanguage.German, Pref("Language"));
		TextMesh sound = Find("SOUND").GetComponent<TextMesh>();
		// SOUND is one of the text meshes restyled on a language change, so its font and size show
		// the restyling.
		Assert.Equal("MenuFontGerman", sound.font.name);
		// The German style scales the English size 0.5 by 0.85, giving 0.425, compared to four
		// decimal places.
		Assert.Equal(0.5f * 0.85f, sound.characterSize, 4);
		// Switching back to English must restore both the texts and the original font and size.
		Assert.Contains("text BACK: Back", Do("buttonLanguage, buttonEnglish, screen"));
		Assert.Equal("MenuFont", sound.font.name);
		Assert.Equal(0.5f, sound.characterSize, 4);
	}

	[Fact]
	public void ALanguagesFileWithABlankLineAndAnEmptyCellKeepsEachTextInItsColumn()
	{
		// The resources are copied into a fresh temp folder so the changed languages file never
		// touches the shared one.
		string original = Engine.ResourcesDir, dir = Path.Combine(Path.GetTempPath(), "host-test-" + Path.GetRandomFileName());
		foreach (string file in Directory.GetFiles(original, "*", SearchOption.AllDirectories))
			File.Copy(file, Directory.CreateDirectory(Path.GetDirectoryName(file.Replace(original, dir))).FullName + "/" + Path.GetFileName(file));
		string[] rows = File.ReadAllLines(dir + "/Languages.txt");
		// A blank line goes in after the header row, and the OPTIONS row becomes
		// "OPTIONS||Optionen"; split on '|' that is OPTIONS, an empty cell and Optionen, so if the
		// empty cell were dropped Optionen would move into the English column.
		File.WriteAllLines(dir + "/Languages.txt", rows.Take(1).Append("").Concat(rows.Skip(1).Select(r => r.StartsWith("OPTIONS|") ? "OPTIONS||Optionen" : r)));
		// The folder is static and read by every later launch, so the finally block puts it back
		// even when an assertion fails.
		Engine.ResourcesDir = dir;
		try
		{
			Launch();
			string shown = Do("screen");
			Assert.Contains("text SINGLE_PLAYER: Single Player", shown);
			// English rows after the blank line still load, and the empty cell leaves Optionen out
			// of the English text.
			Assert.DoesNotContain("Optionen", shown);
		}
		finally { Engine.ResourcesDir = original; }
	}

	[Fact]
	public void SaveSlotLabelsShowEachSlotsProgressAndPickingOneStoresCharacterSlot()
	{
		Launch("PLAYER_LEVELSlot_1_Mode_0=3 TOTAL_COUNTSlot_1_Mode_0=42");
		string slots = Do("buttonOptions, buttonCharacterSlots, screen");
		// The screen dump prints line breaks inside labels as the two characters backslash and n,
		// which the doubled backslash matches.
		Assert.Contains("button 1\n  text Label: Knight\\n\\nPlayer level\\n3\\n\\nMuffins\\n42", slots.Replace("\r", ""));
		Assert.Contains("button 2\n  text Label: Slot 3", slots.Replace("\r", ""));
		// Picking button 1 stores CharacterSlot 1 but the slot number text shows 2.
		Assert.Contains("text textNumberPlayerSlot: 2", Do("1, buttonBackCharacterSlots, screen"));
		Assert.Equal(1, Pref("CharacterSlot"));
	}

	[Fact]
	public void SinglePlayerOffersThePrestigeModesWhenPrestigeModeIsAboveZero()
	{
		// A prestige mode of 2 offers two modes, and the Forest unlocked in mode 1 makes the first
		// mode's progress non-zero.
		Launch("PrestigeModeSlot_0=2 LevelUnlockedLevel_ForestSlot_0_Mode_1=1");
		string modes = Do("buttonSinglePlayer, screen");
		Assert.Contains("text Label: Prince\\n11%", modes);
		Assert.Contains("text Label: King\\n0%", modes);
		// No third mode button appears beyond the two that prestige mode 2 allows.
		Assert.DoesNotContain("button 3", modes);
		Assert.Contains("text textMeshLevelName: Scene Meadow", Do("1, screen"));
		// Choosing button 1 stores 1 as the slot's player mode and opens that mode's level select.
		Assert.Equal(1, Pref("PlayerModeSlot_0"));
	}

	[Fact]
	public void LevelSelectShowsEachLevelsNameStarsLockStateAndUnlockHint()
	{
		// Only the Meadow high score is set, so the next level stays locked.
		Launch("LevelHighScore_Level_MeadowSlot_0_Mode_0=20");
		string meadow = Do("buttonSinglePlayer, screen");
		Assert.Contains("text textMeshLevelName: Scene Meadow", meadow);
		Assert.Contains("text textLevelXpMultiplier: XP Multiplier\\n1.0X", meadow);
		Assert.Contains("button buttonPlayLevelSelect", meadow);
		LevelScrollListitem item = Find("Level_Meadow").GetComponent<LevelScrollListitem>();
		Assert.Equal("Level_Meadow", item.thumbImage.sharedMaterial.name);
		// A high score of 20 shows as three full stars out of five.
		Assert.Equal(new[] { "StarFull", "StarFull", "StarFull", "StarEmpty", "StarEmpty" }, item.starMeshes.Select(s => s.sharedMaterial.name));
		// One arrow press moves the list from the Meadow to the locked Forest.
		string forest = Do("press RightArrow, screen");
		Assert.Contains("text textMeshLevelInfo: Gather 10 muffins in the level before or reach player level 3 to unlock", forest);
		Assert.Contains("text UNLOCK: Unlock\\n5 Points", forest);
		Assert.DoesNotContain("button buttonPlayLevelSelect", forest);
		item = Find("Level_Forest").GetComponent<LevelScrollListitem>();
		Assert.Equal("Locked", item.thumbImage.sharedMaterial.name);
		// A locked level shows the lock material and hides every star.
		Assert.DoesNotContain(item.starMeshes, s => s.gameObject.activeSelf);
	}

	[Fact]
	public void ALockedLevelUnlocksWithLevelUpPointsAfterTheConfirmPopup()
	{
		Launch("L.U.P.Slot_0=7");
		// With 7 points and a cost of 5 the unlock popup asks to confirm.
		Assert.Contains("text textMessage: You have 7 points. Unlock Level Forest for 5 points?", Do("buttonSinglePlayer, press RightArrow, buttonForceUnlockLevel, screen"));
		string unlocked = Do("buttonPositive, screen");
		Assert.Contains("text textMeshLevelName: Scene Forest", unlocked);
		// 7 minus the cost of 5 leaves 2 points, shown and saved.
		Assert.Contains("text availablePoints: 2", unlocked);
		Assert.Equal(1, Pref("LevelUnlockedLevel_ForestSlot_0_Mode_0"));
		Assert.Equal(2, Pref("L.U.P.Slot_0"));
	}

	[Fact]
	public void WithTooFewPointsTheBuyMoreMessageShowsAndNothingUnlocks()
	{
		Launch("L.U.P.Slot_0=3");
		string shown = Do("buttonSinglePlayer, press RightArrow, buttonForceUnlockLevel, screen");
		Assert.Contains("text textTitle: Buy some points", shown);
		// 3 points against a cost of 5 leaves 2 missing.
		Assert.Contains("text textMessage: You need 2 more points to unlock Level Forest. Buy some?", shown);
		// Confirming the buy popup closes it without spending points or unlocking.
		Assert.DoesNotContain("button buttonPositive", Do("buttonPositive, screen"));
		Assert.Equal(-1, Pref("LevelUnlockedLevel_ForestSlot_0_Mode_0"));
		Assert.Equal(3, Pref("L.U.P.Slot_0"));
	}

	[Fact]
	public void PlayShowsTheLoadingScreenAndLoadsGamePlayWithLevelToLoad()
	{
		Launch();
		// Loading is spread over frames, so the test steps one frame at a time until GamePlay is
		// up, capped at frame 300 so it cannot hang.
		Do("buttonSinglePlayer, click buttonPlayLevelSelect");
		while (Application.loadedLevelName != "GamePlay" && Time.frameCount < 300) host.Frames(1);
		string shown = Do("screen");
		Assert.Contains("[screen] scene GamePlay", shown);
		Assert.Contains("text LOADING: Loading", shown);
		// The level chosen for play is handed over in this pref, read after the new scene loads.
		Assert.Equal(2, Pref("LevelToLoad"));
		// with every level unlocked, seed 171 draws the stats of the last monster of the list
		Launch(string.Join(" ", GConst.levelInfo.Values.Select(l => "LevelUnlocked" + l.sceneName + "Slot_0_Mode_0=1")));
		// The second run unlocks every level from the level table before entering single player.
		Do("buttonSinglePlayer");
		Random.seed = 171;
		Do("click buttonPlayLevelSelect");
		while (Application.loadedLevelName != "GamePlay" && Time.frameCount < 300) host.Frames(1);
		Assert.Contains("text textMonsterName: Beanstalk: flying", Do("screen"));
	}

	[Fact]
	public void OneTouchOnTwoStackedButtonsClicksOnlyOne()
	{
		Launch();
		Do("buttonOptions");
		// Giving the music toggle the sound toggle's pixel bounds makes one touch land on both
		// buttons.
		MainMenuView.Instance.buttonMusicToggle.SetButtonBoundaries(MainMenuView.Instance.buttonSoundToggle.ButtonPixelBoundaries);
		string shown = Do("buttonSoundToggle, screen");
		// Exactly one of the two checkmarks may change, so one is shown and the other is not.
		Assert.NotEqual(shown.Contains("Checkmark_SOUND"), shown.Contains("Checkmark_MUSIC"));
	}

	[Fact]
	public void CreditsAndTheBackButtonsReturnToTheMenuBefore()
	{
		Launch();
		Assert.Contains("text CREDITS_TEXT: Design, code and art by the studio team", Do("buttonOptions, buttonCredits, screen"));
		// The credits back button returns to the options menu and the options back button returns
		// to the main menu.
		Assert.Contains("button buttonCredits", Do("buttonBackCredits, screen"));
		Assert.Contains("button buttonSinglePlayer", Do("buttonBackOptions, screen"));
	}

	[Fact]
	public void QuitAsksFirst_NoStays_YesSavesAndQuits()
	{
		Launch();
		Assert.Contains("text DO_YOU_WANT_TO_QUIT: Do you really want to quit?", Do("buttonQuit, screen"));
		// No closes the question and keeps the game running.
		Assert.DoesNotContain("DO_YOU_WANT_TO_QUIT", Do("buttonNegative, screen"));
		string quit = Do("buttonQuit, buttonPositive");
		Assert.Contains("[Quit]", quit);
		// Quitting this way does not open the help page that the licence refusal opens.
		Assert.DoesNotContain("[OpenURL]", quit);
	}

	[Fact]
	public void SocialLinksOpenTheirPagesFromTheExtrasMenuOfTheBuildsThatHaveIt()
	{
		Launch();
		// The default build shows no social buttons; wait gives the extras menu a little time
		// before the screen.
		Assert.DoesNotContain("buttonYouTube", Do("buttonExtras, wait 1.2, screen"));
		Launch("", "--gconst SteamBuild=false");
		Assert.Contains("button buttonTwitter", Do("buttonExtras, wait 1.2, screen"));
		string opened = Do("buttonYouTube, buttonFacebook, buttonTwitter");
		Assert.Equal(new[] { "youtube.com", "facebook.com", "twitter.com" }, opened.Split('\n').Where(l => l.StartsWith("[OpenURL] ")).Select(l => l.Split('/')[2].Replace("www.", "")));
	}

	[Fact]
	public void CustomizeControlsOpensTheControlsMenuAndItsBackButtonReturns()
	{
		Launch();
		string controls = Do("buttonOptions, buttonCustomizeButtonPositions, screen");
		Assert.Contains("text CUSTOMIZE_CONTROLS: Controls", controls);
		Assert.DoesNotContain("button buttonCredits", controls);
		// The controls menu turns on the NGUI camera, and its back button must turn it off again.
		Assert.True(MainMenuView.Instance.NGUICamera.activeSelf);
		Assert.Contains("button buttonCredits", Do("buttonBack, screen"));
		Assert.False(MainMenuView.Instance.NGUICamera.activeSelf);
	}

	[Fact]
	public void FirstLaunchGoesStraightToPlaying()
	{
		Launch(firstLaunch: true);
		// Reading the whole output shows the menu scene followed directly by gameplay, with no
		// steps in between.
		Assert.Contains("[scene] MainMenu\n[scene] GamePlay", output.ToString().Replace("\r", ""));
		Assert.Equal(2, Pref("LevelToLoad"));
		Assert.Equal(1, Pref("LevelUnlockedLevel_MeadowSlot_0_Mode_0"));
		// The first-launch flag is cleared so the next start is a normal one.
		Assert.Equal(0, Pref("FIRST_TIME_RUNNING_GAME"));
	}
}
