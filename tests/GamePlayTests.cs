/*
 * Each fact writes a fresh prefs file, starts a host on it and drives the game in one of two ways.
 * One is text commands through Do. The other is simulated keys and touches through bots that step
 * one frame at a time and choose their keys from positions read anew on each frame. The assertions
 * then read live game objects, saved prefs and the text the host prints. The host and its output
 * writer are shared by all helpers, so a step only sees output printed after it began. Each bot
 * releases every key it used before it returns, so the next step starts with no key held.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Single-player gameplay from the host, reached the game's own way (a first launch plays the first level, other
// levels come from the menu's level select). Prefs are "key=value" ints; a step is a host command. The tests read
// the game's state; the bots watch it and press keys (the character test switches as the editor's debug keys do).
public class GamePlayTests
{
	/// <summary>
	/// Collects everything the host prints for the whole test. Do slices off only the part added
	/// during its own steps.
	/// </summary>
	readonly StringWriter output = new StringWriter();
	HostRunner host;

	/// <summary>
	/// The two suffixes end the per-slot and per-slot-and-mode pref keys. Lives starts a run with
	/// two extra lives, and its trailing semicolon lets further prefs be appended directly.
	/// </summary>
	const string CS = "Slot_0", CSPM = "Slot_0_Mode_0", Lives = "HealthSlot_0_Mode_0=2;";

	void Start(string prefs = "", string level = null, string args = "")
	{
		string file = HostRun.TempPrefs();
		// For example, Start(Lives, "Level_Castle") yields "noob at
		// deviceSlot_0=0;HealthSlot_0_Mode_0=2;;FIRST_TIME_RUNNING_GAME=0;LevelUnlockedLevel_CastleSlot_0_Mode_0=1".
		// A later entry for the same key, as in the first-play test, is written after the first
		// one.
		prefs = "noob at device" + CS + "=0;" + prefs + (level == null ? "" : ";FIRST_TIME_RUNNING_GAME=0;LevelUnlocked" + level + CSPM + "=1");
		// The empty piece that ";;" leaves is dropped, and each "key=value" becomes a
		// tab-separated line "i, key, value".
		File.WriteAllLines(file, prefs.Split(';').Where(p => p.Length > 0).Select(p => "i\t" + p.Replace("=", "\t")));
		host = new HostRunner(("--movie 0.1 --prefs " + file + " " + args).Trim().Split(' '), output);
		// Fifteen frames run before any navigation, so the menu exists when the level-select
		// clicks follow.
		host.Run(new StringReader("frames 15\n"));
		// The level name doubles as the name of its button in the level select.
		if (level != null) Do("click buttonSinglePlayer, frames 15, click " + level + ", frames 30, click buttonPlayLevelSelect");
		// This waits at most 120 frames; the assertion below fails the test if the GamePlay scene
		// never loaded.
		Until(() => Application.loadedLevelName == "GamePlay", 120);
		Do("frames 10");
		Assert.Equal("GamePlay", Application.loadedLevelName);
	}

	// Runs the steps (host commands, comma-separated) and returns what they printed.
	string Do(string steps)
	{
		int from = output.ToString().Length;
		// Split(' ', 2) keeps the rest of a step as one argument: "key LeftArrow down" gives the
		// command "key" and the argument "LeftArrow down". Steps are split on commas, so an
		// argument cannot contain one.
		foreach (string[] w in steps.Split(',').Select(s => s.Trim().Split(' ', 2)))
			if (!Engine.QuitRequested) host.Command(w[0], w.Length > 1 ? w[1] : "");
		// Removing carriage returns keeps the expected strings independent of the platform's line
		// endings.
		return output.ToString().Substring(from).Replace("\r", "");
	}

	// After a death: the after-death screen (and a high-score pop-up), then a new run.
	void Restart() { Do("wait 4, click PopUpBackground, wait 1, click ButtonRestart, wait 1"); }

	/// <summary>
	/// Stops at the frame limit without failing; callers assert afterwards.
	/// </summary>
	void Until(Func<bool> done, int frames) { for (int i = 0; i < frames && !done(); i++) host.Frames(1); }

	static PlayerController Player { get { return GamePlayController.Instance.playerController; } }
	static BaseGameMode Mode { get { return GamePlayController.Handler; } }
	static Instantiator Inst { get { return Instantiator.Instance; } }
	/// <summary>
	/// -1 marks a key that was never saved, as the check for the second unlocked character relies
	/// on.
	/// </summary>
	static int Pref(string key) { return PlayerPrefs.GetInt(key, -1); }
	static void Shows(string expected, string shown) { Assert.True(shown.Contains(expected), "no \"" + expected + "\" in:\n" + shown); }
	static void Key(KeyCode key, bool down) { HostInput.SetKey(key, down); }
	/// <summary>
	/// Positive when the component is to the right of the player.
	/// </summary>
	static float Dx(Component c) { return c.transform.position.x - Player.XForm.position.x; }
	/// <summary>
	/// Counts only living enemies within 1.5 units vertically, so those on other platforms are
	/// ignored.
	/// </summary>
	static bool AtPlayersHeight(EnemyModel e) { return !e.IsDead && Mathf.Abs(e.XForm.position.y - Player.XForm.position.y) < 1.5f; }

	// Bot: faces the nearest enemy at the player's height and taps Z, until done.
	void Hunt(Func<bool> done, int frames = 1800)
	{
		// The loop also ends once the player object is inactive, so a death ends the hunt.
		for (int i = 0; i < frames && Player.gameObject.activeInHierarchy && !done(); i++)
		{
			EnemyModel target = Inst.activeEnemies.Where(AtPlayersHeight).OrderBy(e => Mathf.Abs(Dx(e))).FirstOrDefault();
			// Without a target the current direction is kept, so no arrow is pressed.
			float side = target ? Mathf.Sign(Dx(target)) : Player.Direction;
			// An arrow is held only to turn. With the target on the left (side -1) and the player
			// facing right (+1), LeftArrow is down and RightArrow is up.
			Key(KeyCode.LeftArrow, side < Player.Direction);
			Key(KeyCode.RightArrow, side > Player.Direction);
			// Z is down on frames 0-3 of every 8 and up on frames 4-7, so each shot is a fresh
			// press rather than a held key.
			Key(KeyCode.Z, target && i % 8 < 4);
			host.Frames(1);
		}
		Key(KeyCode.LeftArrow, false); Key(KeyCode.RightArrow, false); Key(KeyCode.Z, false);
	}

	// Bot: walks into the pit until dead.
	void Die()
	{
		// Walks towards x = 0, where the pit is; the frame advances in the loop's iterator.
		for (int i = 0; i < 1200 && Player.Alive; i++, host.Frames(1)) { Key(KeyCode.LeftArrow, Player.XForm.position.x > 0f); Key(KeyCode.RightArrow, Player.XForm.position.x < 0f); }
		Key(KeyCode.LeftArrow, false); Key(KeyCode.RightArrow, false);
	}

	// Bots: walk to the muffin (or a place), jumping the pit and onto platforms and shooting enemies ahead.
	void Fetch(int muffins)
	{
		// The goal is relative to the current count, so muffins already gathered do not count
		// towards it.
		int goal = Mode.MuffinsGathered + muffins;
		Fetch(() => Mode.MuffinsGathered >= goal);
	}

	void Fetch(Func<bool> done)
	{
		// Pool 0's first active muffin is the target. With none active the target is Vector3.zero,
		// which Walk treats as no target.
		Walk(() => Inst.muffinPools[0].Items.Where(m => m.gameObject.activeSelf).Select(m => m.transform.position).FirstOrDefault(), done);
	}

	void Walk(Func<Vector3> to, Func<bool> done, int frames = 3000)
	{
		// jump counts down every frame. After it is set to 15, UpArrow stays down for 15 frames
		// and a new jump waits until jump reaches -16, 31 frames later. Because it starts at 0, no
		// jump can happen in the first 16 frames.
		for (int i = 0, jump = 0; i < frames && !done() && Player.gameObject.activeInHierarchy; i++, jump--)
		{
			Vector3 target = to();
			// A zero target stops horizontal movement, so a target exactly at the origin is
			// treated as none.
			float x = Player.XForm.position.x, dx = target == Vector3.zero ? 0f : target.x - x;
			Key(KeyCode.LeftArrow, dx < -0.3f);
			Key(KeyCode.RightArrow, dx > 0.3f);
			// Set when the player is just beside the pit and heading across it. For example, at x
			// = 2.2 with the target at x = -5, dx is negative and x is positive.
			bool pit = Mathf.Abs(x) > 1.9f && Mathf.Abs(x) < 2.5f && Mathf.Sign(dx) != Mathf.Sign(x);
			// The target is more than 1.5 units above the player and within 3 units sideways, so
			// it sits on a platform to climb to.
			bool up = target.y > Player.XForm.position.y + 1.5f && Mathf.Abs(dx) < 3f;
			if ((pit || up) && jump < -15) jump = 15; // a full jump, then the key is up long enough to land
			Key(KeyCode.UpArrow, jump > 0);
			// Shoots only at living enemies at the player's height that are ahead of it (Dx times
			// Direction is positive) and within 6 units.
			Key(KeyCode.Z, i % 8 < 4 && Inst.activeEnemies.Any(e => AtPlayersHeight(e) && Dx(e) * Player.Direction > 0f && Mathf.Abs(Dx(e)) < 6f));
			host.Frames(1);
		}
		Key(KeyCode.LeftArrow, false); Key(KeyCode.RightArrow, false); Key(KeyCode.UpArrow, false); Key(KeyCode.Z, false);
	}

	// A touch for one frame per phase (scroll-list items have no unique name to click).
	void Touch(Vector2 at, params TouchPhase[] phases)
	{
		foreach (TouchPhase phase in phases)
		{
			HostInput.SetTouches(new Touch { fingerId = 0, position = at, phase = phase, tapCount = 1 });
			host.Frames(1);
		}
		// Calling it with no touches clears the touch input after the last phase.
		HostInput.SetTouches();
	}

	/// <summary>
	/// Projects the collider's centre through the camera that renders that object's layer, giving a
	/// screen point that Touch can use.
	/// </summary>
	static Vector2 OnScreen(Component c) { return InputManager.CameraForLayer(c.gameObject.layer).WorldToScreenPoint(c.collider.bounds.center); }

	[Fact]
	public void ThePlayerMovesJumpsAndShootsEnemiesThatWalkTurnAtWallsAndDieForXp()
	{
		Start(Lives);
		// Exactly one PlayerController exists, and it is the one the controller holds.
		Assert.Equal(new[] { Player }, UnityEngine.Object.FindObjectsOfType(typeof(PlayerController)));
		float x = Player.XForm.position.x;
		Do("key LeftArrow down, wait 0.3, key LeftArrow up");
		// Holding LeftArrow for 0.3 s must move the player between 1.5 and 2 units to the left.
		Assert.InRange(x - Player.XForm.position.x, 1.5f, 2f);
		Do("key UpArrow down, frames 15");
		Assert.True(Player.XForm.position.y > 2f);
		Do("key UpArrow up, wait 1");
		// Compares to one decimal place, so after the jump the player is back on the ground.
		Assert.Equal(0f, Player.XForm.position.y, 1);
		Do("press Z");
		Assert.Contains(Player.CurrentPlayerType.projectilePool.Cast<Transform>(), t => t.gameObject.activeSelf);
		// Until the first kill; the assertion that follows expects that kill to give at least 10
		// xp.
		Hunt(() => Mode.XpGathered > 0);
		Assert.True(Mode.XpGathered >= 10, "xp " + Mode.XpGathered);

		// an enemy walks until it turns at a wall (one that falls into the pit, to come back at the top, or dies meanwhile
		// does not count)
		EnemyModel walker = null;
		int direction = 0;
		// Up to 5 walkers are tried. The loop repeats while the last one never changed direction,
		// whether it fell, died, was deactivated or ran out of 600 frames.
		for (int tries = 0; tries < 5 && (walker == null || walker.MovementDirectionSign == direction); tries++)
		{
			Until(() => Inst.activeEnemies.Any(e => !e.IsDead), 600);
			walker = Inst.activeEnemies.First(e => !e.IsDead);
			direction = walker.MovementDirectionSign;
			Until(() => walker.MovementDirectionSign != direction || !walker.gameObject.activeSelf || walker.IsDead || walker.XForm.position.y < -1f, 600);
		}
		Bounds body = walker.CharacterController.bounds;
		// Casts 1-unit rays from 10% to 90% of the walker's height in the direction it had walked,
		// against layer 8 only (mask 1 << 8), to prove that a wall stood where it turned.
		Assert.True(Enumerable.Range(1, 9).Any(k => Physics.Raycast(new Vector3(body.center.x, body.min.y + body.size.y * k / 10f, 0f),
			Vector3.right * direction, 1f, 1 << 8)), "turned at " + body.center);
	}

	[Fact]
	public void MuffinsComeAlongTheChainAndEachCountsGivesXpAndSwitchesCharacter()
	{
		Start(Lives);
		Do("wait 1");
		MuffinSpawnPoint point = Inst.CurrentMuffinSpawnPoint;
		Assert.Contains(point, Inst.muffinSpawnPositions.Items);
		// Exactly one muffin is active, and it lies within 1.5 units of the current spawn point.
		Assert.True((Inst.muffinPools[0].Items.Single(m => m.gameObject.activeSelf).transform.position - point.transform.position).magnitude < 1.5f);
		PlayerType.CharacterType before = Player.CurrentPlayerCharacterType;
		Fetch(1);
		Assert.Equal(1, Mode.MuffinsGathered);
		Assert.True(Mode.XpGathered >= 30);
		Assert.NotEqual(before, Player.CurrentPlayerCharacterType);
		Assert.Contains(Player.CurrentPlayerCharacterType, Player.unlockedCharacters);
		// The next spawn point must be one of the collected point's successors, so muffins follow
		// the chain.
		Assert.Contains(Inst.CurrentMuffinSpawnPoint, point.nextMuffinSpawnPoints);
		Shows("text InGameMuffinCount: 1", Do("screen"));
	}

	[Fact]
	public void EnemyContactCostsALifeAndDeathShowsTheXpBarAndSavesScoreLevelAndTotals()
	{
		// Starts with one extra life, 140 xp and a muffin total of 7. The one muffin fetched below
		// raises the total to 8 and sets the level's high score to 1.
		Start("Health" + CSPM + "=1;XP" + CSPM + "=140;TOTAL_COUNT" + CSPM + "=7");
		Assert.Equal(1, Player.ExtraLifesAvailable);
		Fetch(1);
		// First waits until enemy contact has used up the extra life while the player stays alive,
		// and then until the death itself.
		Until(() => Player.ExtraLifesAvailable == 0, 3000);
		Assert.True(Player.Alive);
		Until(() => !Player.Alive, 3000);
		// Four seconds give the after-death screen time to appear.
		string death = Do("wait 4, screen");
		Shows("button ButtonRestart", death);
		Shows("text Title: Meadow Scene:", death);
		Shows("text PlayerLevel: Level 2", death);
		Assert.Equal(2, Pref("PLAYER_LEVEL" + CSPM));
		Assert.Equal(1, Pref("L.U.P." + CS));
		Assert.Equal(8, Pref("TOTAL_COUNT" + CSPM));
		Assert.Equal(1, Pref("LevelHighScore_Level_Meadow" + CSPM));
	}

	[Fact]
	public void ReachingTheMuffinCountUnlocksTheNextLevelAndTheLifetimeTotalUnlocksACharacter()
	{
		GConst.LevelInfo forest = GConst.levelInfo[GConst.Level.Level_Forest];
		int needed = forest.levelUnlockAtMuffin;
		// The threshold is static data shared by every test, so it is lowered to 2 here and
		// restored in finally.
		forest.levelUnlockAtMuffin = 2;
		try
		{
			// A total of 48 plus the two muffins fetched below makes 50, the lifetime total that
			// the second Start shows to unlock Cyclops.
			Start(Lives + "TOTAL_COUNT" + CSPM + "=48");
			Fetch(1);
			Assert.DoesNotContain("unlocked", Do("screen"));
			Fetch(1);
			Shows("text Message: Forest\\nunlocked", Do("screen"));
			Assert.Equal(1, Pref("LevelUnlockedLevel_Forest" + CSPM));
			Shows("text Message: Throws boulders", Do("click PopUpBackground, wait 1, screen"));
			Assert.Equal(1, Pref("CharacterUnlockedCyclops" + CSPM));
			Assert.Contains(PlayerType.CharacterType.Cyclops, Player.unlockedCharacters);
			Do("click PopUpBackground, wait 1");
			// Up to three more muffins, restarting after a death, until UnlockedCharacterIndex is
			// -1, which is taken to mean the switch to the newly unlocked character has happened.
			for (int tries = 0; tries < 3 && GamePlayController.Instance.UnlockedCharacterIndex != -1; tries++)
			{
				if (!Player.Alive) Restart();
				Fetch(1);
			}
			Assert.Equal(PlayerType.CharacterType.Cyclops, Player.CurrentPlayerCharacterType);
			// a start with that lifetime total unlocks the card under its own name
			Start(Lives + "TOTAL_COUNT" + CSPM + "=50");
			Assert.Equal(1, Pref("CharacterUnlockedCyclops" + CSPM));
			// -1 means the key was never saved, so only the one character was unlocked.
			Assert.Equal(-1, Pref("CharacterUnlockedNinjaKitty" + CSPM));
		}
		finally { forest.levelUnlockAtMuffin = needed; }
	}

	[Fact]
	public void PauseStopsTimeResumeCountsDownOptionsToggleAndQuitAsksFirst()
	{
		Start();
		Shows("button ButtonResume", Do("wait 1, press Escape, screen"));
		// Escape pauses the game with the time scale at 0.
		Assert.Equal(0f, Time.timeScale);
		float x = Player.XForm.position.x;
		// An arrow held during the pause does not move the player. Fifteen frames after Resume, a
		// countdown shows 3.
		Assert.DoesNotContain("ButtonResume", Do("key LeftArrow down, wait 1, key LeftArrow up, click ButtonResume, frames 15, screen"));
		Assert.Equal(x, Player.XForm.position.x);
		Shows("text InGameMessageTextCentered: 3", Do("screen"));
		// After 3.5 s the countdown is over, time runs again and the player is controllable.
		Do("wait 3.5");
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Player.controllable);
		Shows("text Text: Sound\\nOff", Do("press Escape, click ButtonOptions, frames 15, click ButtonSound, frames 15, screen"));
		Assert.Equal(0, Pref("SoundOn"));
		Shows("text DO_YOU_WANT_TO_QUIT", Do("click ButtonOptionsBack, frames 15, click ButtonQuitToMenu, frames 15, screen"));
		Shows("button ButtonResume", Do("click ButtonQuitNo, frames 15, screen"));
		// Quit asks first: No returns to the pause menu, and Yes loads MainMenu.
		Shows("[scene] MainMenu", Do("click ButtonQuitToMenu, frames 15, click ButtonQuitYes, frames 15"));
	}

	[Fact]
	public void EachCharacterAttacksAsItsClassSays()
	{
		// The Knight pref is set to 1 before the run.
		Start(Lives + "Knight" + CSPM + "=1");
		Player.ChangeWeaponLocal(PlayerType.CharacterType.Knight);
		Do("key Z down, wait 1, key Z up");
		// Holding Z for one second leaves two heavy projectiles active at once.
		Assert.Equal(2, ((Knight)Player.CurrentPlayerType).heavyProjectilePool.Cast<Transform>().Count(t => t.gameObject.activeSelf));

		Player.ChangeWeaponLocal(PlayerType.CharacterType.Grizzly);
		Do("key Z down, frames 2");
		Assert.True(((Grizzly)Player.CurrentPlayerType).triggerL.gameObject.activeSelf);
		Do("key Z up, wait 1");
		Assert.False(((Grizzly)Player.CurrentPlayerType).triggerL.gameObject.activeSelf);

		// Waits up to 600 frames for enemies, so the nuke below has targets that give xp.
		Until(() => Inst.activeEnemies.Count > 0, 600);
		Player.ChangeWeaponLocal(PlayerType.CharacterType.RainbowMan);
		MrRainbow rainbow = (MrRainbow)Player.CurrentPlayerType;
		// The nuke is usable once, and every active enemy is dead five frames after it.
		Assert.Equal(1, rainbow.NukeReuseCount);
		int xp = Mode.XpGathered;
		Do("press Z, frames 5");
		Assert.Equal(0, rainbow.NukeReuseCount);
		Assert.True(Mode.XpGathered > xp);
		Assert.All(Inst.activeEnemies, e => Assert.True(e.IsDead));

		Player.ChangeWeaponLocal(PlayerType.CharacterType.Panda);
		Do("wait 1, press Z, frames 5");
		// Panda's attack gives god mode, and it has ended 1.5 s later.
		Assert.True(Player.GodMode);
		Do("wait 1.5");
		Assert.False(Player.GodMode);
		// a switch during the air attack's spin stops the looping spin sound
		AudioClip spin = ((Panda)Player.CurrentPlayerType).airSpinSound;
		// Z pressed eight frames into a jump starts the air attack, which plays the spin clip.
		Do("key UpArrow down, frames 8, press Z, key UpArrow up");
		Assert.True(Player.CachedAudioSource.isPlaying && Player.CachedAudioSource.clip == spin);

		Player.ChangeWeaponLocal(PlayerType.CharacterType.Bull);
		Do("wait 1.5");
		Assert.False(Player.CachedAudioSource.isPlaying && Player.CachedAudioSource.clip == spin);
		float x = Player.XForm.position.x;
		Do("key Z down, wait 0.5");
		Assert.True(Player.BullCharging);
		// Within 0.5 s of holding Z, the Bull's charge carries the player more than 2 units.
		Assert.True(Mathf.Abs(Player.XForm.position.x - x) > 2f);
		Do("key Z up, wait 1");
		Assert.False(Player.BullCharging);

		Player.ChangeWeaponLocal(PlayerType.CharacterType.Yeti);
		// Faces towards the side of the level the player is on, then throws.
		Do("wait 1, press " + (Player.XForm.position.x < 0f ? "LeftArrow" : "RightArrow") + ", press Z");
		Func<bool> ice = () => UnityEngine.Object.FindObjectsOfType(typeof(IceWall)).Length + UnityEngine.Object.FindObjectsOfType(typeof(IceCube)).Length > 0;
		// Waits up to 90 frames for the throw to leave either an ice wall or an ice cube.
		Until(ice, 90);
		Assert.True(ice(), "an ice wall where the snowball landed, or an enemy frozen in an ice cube");
	}

	[Fact]
	public void PerksChosenAfterDeathAreSavedAndTheSlowDownPerkSlowsEnemiesWithACooldown()
	{
		// Three perk slots, and a "--joystick Gamepad" host argument for the pad-button check
		// below.
		Start(Lives + "PerkSlots" + CSPM + "=3", null, "--joystick Gamepad");
		Shows("text Text: Perk 3", Do("screen"));
		Touch(OnScreen(UnityEngine.Object.FindObjectsOfType(typeof(ScrollListItem)).Cast<ScrollListItem>().First(i => i.textMesh.text == "Perk 3")),
			TouchPhase.Began, TouchPhase.Ended);
		Do("frames 20, click ButtonRestart, wait 3");
		// Only PERK_3 is set to 1 among the six perk prefs, indices 0 to 5.
		Assert.Equal(new[] { 0, 0, 0, 1, 0, 0 }, Enumerable.Range(0, 6).Select(i => Pref("PERK_" + i + CSPM)));
		Assert.True(Player.ActivePerk[3]);
		Transform perkButton = GamePlayController.Instance.inputController.buttonPerk;
		Assert.True(perkButton.gameObject.activeSelf);
		Do("key Joystick1Button2 down, frames 15, key Joystick1Button2 up");
		Assert.True(Player.XForm.position.y > 2f, "a generic pad's jump button jumps");
		Assert.Equal(1f, GamePlayController.Instance.GlobalEnemyPerkSlowdown);
		Do("press Space");
		// Space triggers the perk, which halves enemy speed and hides the perk button.
		Assert.Equal(0.5f, GamePlayController.Instance.GlobalEnemyPerkSlowdown);
		Assert.False(perkButton.gameObject.activeSelf);
		Do("wait 5.1, press Space");
		// By 5.1 s the slowdown is over, and a press then does not restart it; the button is back
		// by about 10 s.
		Assert.Equal(1f, GamePlayController.Instance.GlobalEnemyPerkSlowdown);
		Do("wait 5");
		Assert.True(perkButton.gameObject.activeSelf);
		// after a death the perk list has the keyboard focus again
		Die();
		Do("wait 4, click PopUpBackground, wait 1, press LeftArrow, click ButtonRestart, wait 1");
		// LeftArrow moved the focus from Perk 3 to Perk 2, so PERK_2 is now the saved one.
		Assert.Equal(new[] { 0, 0, 1, 0, 0, 0 }, Enumerable.Range(0, 6).Select(i => Pref("PERK_" + i + CSPM)));
	}

	[Fact]
	public void UpgradingACardSpendsPointsAndRaisesThatCharactersLevelAndWeaponThenLevelSelect()
	{
		// One level-up point is available to spend.
		Start("PerkSlots" + CSPM + "=1;L.U.P." + CS + "=1");
		Shows("button CardKnight", Do("click ButtonLevelUpCharacters, frames 15, screen"));
		Shows("text Text: Upgrade\\n1 Points", Do("click CardKnight, wait 1, screen"));
		Shows("text Points: Points: \\n0", Do("click ButtonUpgradeKnight, wait 0.5, screen"));
		Assert.Equal(0, Pref("L.U.P." + CS));
		Assert.Equal(1, Pref("Knight" + CSPM));
		Assert.Equal(1, Player.characters[(int)PlayerType.CharacterType.Knight].CharacterLevel);
		Assert.True(Player.characters[0].WeaponDamage > 25f);
		// With no points left, a second click leaves the Knight pref at 1. The label shows one
		// more than the stored CharacterLevel of 1.
		Shows("text Level: Knight - Level 2", Do("click ButtonUpgradeKnight, wait 0.5, screen"));
		Assert.Equal(1, Pref("Knight" + CSPM));
		Shows("button ButtonLevelSelect", Do("click CardKnight, wait 1, click ButtonUpgradeBack, frames 15, screen"));
		Shows("[scene] MainMenu", Do("click ButtonLevelSelect, frames 15"));
	}

	[Fact]
	public void WithoutSteamTheUpArrowZoomsTheUpgradeCardOutAndLeavesTheUpgradeScreen()
	{
		// The host argument sets SteamBuild to false for this run.
		Start("PerkSlots" + CSPM + "=1", null, "--gconst SteamBuild=false");
		Do("click ButtonLevelUpCharacters, frames 15, click CardKnight, wait 1");
		Shows("button ButtonUpgradeBack", Do("press UpArrow, wait 1, screen"));
		Shows("button ButtonLevelUpCharacters", Do("press UpArrow, frames 15, screen"));
	}

	[Fact]
	public void TheFirstPlayShowsEachHintUntilItsInputThenEnemiesAndMuffinsCome()
	{
		// Written after the =0 entry that Start adds, so the first-play hints show.
		Start("noob at device" + CS + "=1");
		string hints = Do("wait 2, screen");
		Shows("Move: Left / Right arrow", hints);
		Shows("Jump: Up arrow", hints);
		// No enemies come while the hints are up.
		Assert.Empty(Inst.activeEnemies);
		string moved = Do("press RightArrow, screen");
		Assert.DoesNotContain("Move:", moved);
		Shows("Shoot: Z", moved);
		Do("press UpArrow, wait 1, press Z, wait 3");
		Assert.NotEmpty(Inst.activeEnemies);
		Shows("text Message: Go get my muffins back!", Do("screen"));
	}

	[Fact]
	public void FallingIntoThePitBurnsALifeAndRespawnsAndFallenEnemiesComeBackAngry()
	{
		Start(Lives);
		// Walks towards the centre, into the pit.
		Key(Player.XForm.position.x > 0 ? KeyCode.LeftArrow : KeyCode.RightArrow, true);
		Until(() => Player.ExtraLifesAvailable < 2, 300);
		Do("key LeftArrow up, key RightArrow up, frames 2");
		Assert.Equal(1, Player.ExtraLifesAvailable);
		// After the pit, the player is alive, in god mode, on the ground and about 6 units from
		// the centre.
		Assert.True(Player.Alive && Player.GodMode && Player.XForm.position.y >= 0f && Mathf.Abs(Mathf.Abs(Player.XForm.position.x) - 6f) < 0.5f);
		Until(() => Inst.activeEnemies.Any(e => e.IsInRageMode), 1200);
		// An enemy in rage mode comes back in more than 10 units up.
		Assert.True(Inst.activeEnemies.First(e => e.IsInRageMode).XForm.position.y > 10f, "an angry enemy comes in again at the top");
		// the very first play ends in the pit: Return starts it over (the after-death screen has the focus), and
		// after the next death Level Select shows the level's name and Play loads it
		Die();
		Do("wait 4, click PopUpBackground, wait 1, press Return");
		Until(() => Player.Alive, 300);
		Assert.True(Player.Alive);
		Die();
		Shows("text textMeshLevelName: Scene Meadow", Do("wait 4, click PopUpBackground, wait 1, click ButtonLevelSelect, frames 30, screen"));
		Shows("[scene] Level_Meadow", Do("click buttonPlayLevelSelect, frames 60"));
	}

	[Fact]
	public void APortalTeleportsThePlayerToTheOtherPortal()
	{
		Start(Lives, "Level_Castle");
		Assert.Equal(2, GamePlayController.Instance.Portals.Count);
		float side = Mathf.Sign(Player.XForm.position.x);
		string walk = "key " + (side < 0 ? "LeftArrow" : "RightArrow") + " down";
		Do(walk);
		// Waits up to 180 frames for the player's x to change sign, that is, to come out of the
		// portal on the other side.
		Until(() => Player.XForm.position.x * side < 0f, 180);
		Do("key LeftArrow up, key RightArrow up");
		Assert.True(Player.XForm.position.x * side < -14f, "came out at " + Player.XForm.position);
		// Both portals are inactive after a use. Walking 0.5 s and then waiting 5.5 s finds them
		// active again.
		Assert.All(GamePlayController.Instance.Portals, p => Assert.False(p.activ));
		Do(walk + ", wait 0.5, key LeftArrow up, key RightArrow up, wait 5.5");
		Assert.All(GamePlayController.Instance.Portals, p => Assert.True(p.activ));
	}

	[Fact]
	public void HalloweenSendsEnemiesInAtTheBottomCornerOnThePlayersSideAndNoBirds()
	{
		Start(Lives, "Level_Graveyard");
		Assert.NotNull(GamePlayController.Instance.Dracula);
		Until(() => Inst.activeEnemies.Count > 0, 600);
		EnemyModel enemy = Inst.activeEnemies[0];
		// The first enemy comes in below y = 1, on the same side as the player.
		Assert.True(enemy.XForm.position.y < 1f && Mathf.Sign(enemy.XForm.position.x) == Mathf.Sign(Player.XForm.position.x));
		Assert.DoesNotContain(Inst.activeEnemies, e => e is EnemyFlying);
	}

	[Fact]
	public void ChristmasGiftsArePickedUpAndDeliveredToTheChimneyThenSantaBringsTheNext()
	{
		Start(Lives, "Level_Christmas");
		Assert.False(GamePlayController.Instance.ChimneyON.activeSelf);
		bool carried = false;
		// Up to three tries. A death before the delivery restarts the run.
		for (int tries = 0; tries < 3 && (Mode.MuffinsGathered == 0 || !Player.Alive); tries++)
		{
			if (!Player.Alive) Restart();
			Do("wait 3");
			// Exactly one gift is active in pool 0; Cast fails if the pool holds other types.
			SantaGiftScript gift = Inst.muffinPools[0].Items.Cast<SantaGiftScript>().Single(g => g.gameObject.activeSelf);
			Fetch(() => gift.PickedUp);
			carried = gift.transform.parent == Player.transform;
			// Walks to (-16, 1) until the gift counts, then on until the player is above y = 5.
			Walk(() => new Vector3(-16f, 1f, 0f), () => Mode.MuffinsGathered > 0, 900);
			Walk(() => new Vector3(-16f, 1f, 0f), () => Player.XForm.position.y > 5f, 300);
		}
		Assert.True(carried);
		Assert.Equal(1, Mode.MuffinsGathered);
		Assert.True(Player.XForm.position.y > 5f); // the chimney takes the player in, out at the teleport point
		Assert.True(GamePlayController.Instance.SantaIsComingAnime.gameObject.activeSelf);
		Assert.DoesNotContain(Inst.muffinPools[0].Items, g => g.gameObject.activeSelf);
		Do("wait 2.5");
		Assert.Contains(Inst.muffinPools[0].Items, g => g.gameObject.activeSelf);
	}

	// Bot: fetches muffins (each makes the boss throw a rock that rolls into the pit) and waits on the left, until done.
	void Rocks(Func<bool> done, int muffins)
	{
		for (int i = 0; i < muffins && !done(); i++)
		{
			if (!Player.Alive) Restart();
			Fetch(1);
			Walk(() => new Vector3(-8f, 0f, 0f), done, 300);
		}
	}

	[Fact]
	public void TheLavaBossTakesTheRocksThatFallIntoThePitAndItsDeathAdvancesThePrestigeRank()
	{
		Start(Lives, "Level_DemonGates");
		LavaBoss boss = GamePlayController.Instance.Diablo;
		// Set to 10 so the rocks still rolling when the player dies cannot kill the boss.
		boss.ballHitsToKill = 10; // (more than the rocks still rolling when the player dies)
		Transform health = GamePlayController.Instance.BossHealthBar.fill;
		// A hit is any health fill below full. Prestige is the saved PrestigeMode pref reaching 1.
		Func<bool> hit = () => health.localScale.x < 1f, prestige = () => Pref("PrestigeMode" + CS) == 1;
		Rocks(hit, 8);
		// some rocks, then a death and a restart: the boss takes its full count again
		Die();
		Restart();
		Assert.Equal(1f, health.localScale.x);
		Rocks(hit, 8);
		// The first rock after the restart leaves 1 - 1/10 = 0.9 of the bar, checked to three
		// decimals.
		Assert.Equal(1f - 1f / boss.ballHitsToKill, health.localScale.x, 3);
		boss.ballHitsToKill = 2; // (the bot seldom lives through three rocks)
		Rocks(prestige, 20);
		Assert.True(prestige());
		Shows("text Title: Prince Mode unlocked", Do("screen"));
		// Dismisses up to four pop-ups while still in GamePlay, after which MainMenu must be
		// loaded.
		for (int i = 0; i < 4 && Application.loadedLevelName == "GamePlay"; i++) Do("click PopUpBackground, wait 1");
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void TheBeanstalkCountsTheHeightClimbedAndStacksModulesAsThePlayerClimbs()
	{
		Start(Lives, "Level_Beanstalk");
		Assert.IsType<SinglePlayerBeanstalk>(Mode);
		Assert.NotEqual(0, GamePlayController.Instance.LevelModuleController.transform.childCount);
		string inward = Player.XForm.position.x > 0 ? "LeftArrow" : "RightArrow", outward = inward == "LeftArrow" ? "RightArrow" : "LeftArrow";
		// Walks inward for 0.45 s, then jumps while steering outward, which lands the player on a
		// higher module.
		Do("key " + inward + " down, wait 0.45, key " + inward + " up, key UpArrow down, key " + outward + " down, wait 0.5, key UpArrow up, key " + outward + " up, wait 1");
		Assert.True(Mode.HeightReached > 2f, "height " + Mode.HeightReached);
		// The "0.0" format rounds to one decimal, so a height of 2.34 is shown as "2.3".
		Shows("text InGameMuffinCount: " + Mode.HeightReached.ToString("0.0"), Do("screen"));
	}

	[Fact]
	public void KillsAndMuffinsReachTheAchievementsWhichAreSavedAndPostedToSteam()
	{
		Start(Lives + "TOTAL_COUNT" + CSPM + "=20", args: "--persona Tester");
		Hunt(() => Mode.KillCount > 0);
		Until(() => !Player.Alive, 3600);
		// A muffin the hunt picked up counts towards the total too.
		int muffins = Mode.MuffinsGathered; // (the hunt may pick one up)
		Shows("[Steam] stat ", Do("wait 3"));
		// Starts from the 20 saved muffins plus those gathered in this run.
		Assert.Equal(20 + muffins, Pref(Achievements.ID_COLLECT_NR_MUFFINS_TOTAL_L1));
		Assert.True(Pref(Achievements.ID_KILL_NR_MONSTERS_TOTAL_L1) > 0);
	}

	[Fact]
	public void WithoutSteamTheHudLayoutEditorSavesButtonPlacesThatTheGameThenUses()
	{
		Start("", null, "--gconst SteamBuild=false");
		Do("wait 1, press Escape, click ButtonOptions, frames 15, click ButtonCustomizeControls, frames 15");
		DraggButton jump = ((GUILayoutCreator)UnityEngine.Object.FindObjectOfType(typeof(GUILayoutCreator))).jump;
		// Drags the jump button 300 screen units up in the editor, backs out through both menus
		// and resumes, then waits through the countdown.
		Do("drag JumpButton 0 300, click ButtonPositionsBack, frames 15, click ButtonOptionsBack, frames 15, click ButtonResume, wait 4");
		Assert.Equal(1, Pref("rebel at device"));
		Vector3 place = jump.transform.localPosition;
		Assert.True(place.y > -2f, "dragged up to " + place);
		Transform hudJump = GamePlayController.Instance.inputController.buttonJump;
		// The HUD's jump button takes exactly the position saved in the editor.
		Assert.Equal(place, hudJump.localPosition);
		Do("click ButtonJump, frames 8");
		Assert.True(Player.XForm.position.y > 1f, "the jump button there jumps");
	}
}
