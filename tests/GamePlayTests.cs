using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Single-player gameplay from the host. Each run goes the game's own way: a first launch plays the first
// level at once; another level is picked in the main menu's level select. Prefs are "key=value" (int) with
// the save-slot suffixes; a step is a host command. In-process the tests only read the game's state, except
// the bots below, which watch it and press keys as a player would.
public class GamePlayTests
{
	readonly StringWriter output = new StringWriter();
	HostRunner host;

	const string CS = "Slot_0", CSPM = "Slot_0_Mode_0";

	void Start(string prefs = "", string level = null, string args = "")
	{
		string file = HostRun.TempPrefs();
		prefs = "noob at device" + CS + "=0;" + prefs + (level == null ? "" : ";FIRST_TIME_RUNNING_GAME=0;LevelUnlocked" + level + CSPM + "=1");
		File.WriteAllLines(file, prefs.Split(';').Where(p => p.Length > 0).Select(p => "i\t" + p.Replace("=", "\t")));
		host = new HostRunner(("--movie 0.1 --prefs " + file + " " + args).Trim().Split(' '), output);
		host.Run(new StringReader("frames 15\n"));
		if (level != null) Do("click buttonSinglePlayer, frames 15, click " + level + ", frames 30, click buttonPlayLevelSelect");
		for (int i = 0; i < 120 && Application.loadedLevelName != "GamePlay"; i++) host.Frames(1);
		Do("frames 10");
		Assert.Equal("GamePlay", Application.loadedLevelName);
	}

	// Runs the steps (host commands, comma-separated) and returns what they printed.
	string Do(string steps)
	{
		int from = output.ToString().Length;
		foreach (string[] w in steps.Split(',').Select(s => s.Trim().Split(' ', 2)))
			if (!Engine.QuitRequested) host.Command(w[0], w.Length > 1 ? w[1] : "");
		return output.ToString().Substring(from).Replace("\r", "");
	}

	static PlayerController Player { get { return GamePlayController.Instance.playerController; } }
	static BaseGameMode Mode { get { return GamePlayController.Handler; } }
	static int Pref(string key) { return PlayerPrefs.GetInt(key, -1); }

	void Key(KeyCode key, bool down) { HostInput.SetKey(key, down); }

	// Bot: faces the nearest enemy at the player's height and taps Z, for that many frames.
	void Hunt(int frames)
	{
		for (int i = 0; i < frames && Player.gameObject.activeInHierarchy; i++)
		{
			EnemyModel target = Instantiator.Instance.activeEnemies.Where(e => !e.IsDead && Mathf.Abs(e.XForm.position.y - Player.XForm.position.y) < 1.5f)
				.OrderBy(e => Mathf.Abs(e.XForm.position.x - Player.XForm.position.x)).FirstOrDefault();
			float side = target ? Mathf.Sign(target.XForm.position.x - Player.XForm.position.x) : Player.Direction;
			Key(KeyCode.LeftArrow, side != Player.Direction && side < 0);
			Key(KeyCode.RightArrow, side != Player.Direction && side > 0);
			Key(KeyCode.Z, target && i % 8 < 4);
			host.Frames(1);
		}
		Key(KeyCode.LeftArrow, false); Key(KeyCode.RightArrow, false); Key(KeyCode.Z, false);
	}

	// Bot: walks (and jumps the pit and onto platforms) to the muffin until that many more are gathered.
	void Fetch(int muffins, int frames = 3000)
	{
		int goal = Mode.MuffinsGathered + muffins;
		for (int i = 0; i < frames && Mode.MuffinsGathered < goal && Player.gameObject.activeInHierarchy; i++)
		{
			MuffinScript muffin = Instantiator.Instance.muffinPools[0].Items.FirstOrDefault(m => m.gameObject.activeSelf);
			float x = Player.XForm.position.x, dx = muffin ? muffin.transform.position.x - x : 0f;
			Key(KeyCode.LeftArrow, dx < -0.3f);
			Key(KeyCode.RightArrow, dx > 0.3f);
			bool pit = Mathf.Abs(x) > 2f && Mathf.Abs(x) < 3.5f && Mathf.Sign(dx) != Mathf.Sign(x);
			bool up = muffin && muffin.transform.position.y > Player.XForm.position.y + 1.5f && Mathf.Abs(dx) < 3f;
			Key(KeyCode.UpArrow, (pit || up) && i % 30 < 15);
			host.Frames(1);
		}
		Key(KeyCode.LeftArrow, false); Key(KeyCode.RightArrow, false); Key(KeyCode.UpArrow, false);
	}

	[Fact]
	public void ThePlayerMovesJumpsAndShootsEnemiesThatWalkTurnAtWallsAndDieForXp()
	{
		Start("Health" + CSPM + "=2");
		float x = Player.XForm.position.x;
		Do("key LeftArrow down, wait 0.3, key LeftArrow up");
		Assert.InRange(x - Player.XForm.position.x, 1.5f, 2f);
		Do("key UpArrow down, frames 15");
		Assert.True(Player.XForm.position.y > 2f, "jumped to " + Player.XForm.position);
		Do("key UpArrow up, wait 1");
		Assert.Equal(0f, Player.XForm.position.y, 1);

		Do("press Z");
		Assert.Contains(Player.CurrentPlayerType.projectilePool.Cast<Transform>(), t => t.gameObject.activeSelf);
		for (int i = 0; i < 300 && Instantiator.Instance.activeEnemies.Count == 0; i++) host.Frames(1);
		EnemyModel first = Instantiator.Instance.activeEnemies.First();
		int direction = first.MovementDirectionSign;
		for (int i = 0; i < 300 && first.MovementDirectionSign == direction; i++) host.Frames(1);
		Bounds body = first.CharacterController.bounds;
		Assert.True(Physics.Raycast(new Vector3(body.center.x, body.min.y + 0.2f, 0f), Vector3.right * direction, 1f, 1 << 8), "turned at " + body.center);
		Hunt(900);
		Assert.True(Mode.XpGathered >= 10, "xp " + Mode.XpGathered);
	}

	[Fact]
	public void MuffinsComeAlongTheChainAndEachCountsGivesXpAndSwitchesCharacter()
	{
		Start("Health" + CSPM + "=2");
		Do("wait 1");
		MuffinScript muffin = Instantiator.Instance.muffinPools[0].Items.Single(m => m.gameObject.activeSelf);
		Assert.Contains(Instantiator.Instance.CurrentMuffinSpawnPoint, Instantiator.Instance.muffinSpawnPositions.Items);
		Assert.True((muffin.transform.position - Instantiator.Instance.CurrentMuffinSpawnPoint.transform.position).magnitude < 1.5f);
		PlayerType.CharacterType before = Player.CurrentPlayerCharacterType;
		MuffinSpawnPoint point = Instantiator.Instance.CurrentMuffinSpawnPoint;
		Fetch(1);
		Assert.Equal(1, Mode.MuffinsGathered);
		Assert.True(Mode.XpGathered >= 30);
		Assert.NotEqual(before, Player.CurrentPlayerCharacterType);
		Assert.Contains(Player.CurrentPlayerCharacterType, Player.unlockedCharacters);
		Assert.Contains(Instantiator.Instance.CurrentMuffinSpawnPoint, point.nextMuffinSpawnPoints);
		Assert.Contains("text InGameMuffinCount: 1", Do("screen"));
	}

	[Fact]
	public void EnemyContactCostsALifeAndDeathShowsTheXpBarAndSavesScoreLevelAndTotals()
	{
		Start("Health" + CSPM + "=1;XP" + CSPM + "=140;TOTAL_COUNT" + CSPM + "=7");
		Assert.Equal(1, Player.ExtraLifesAvailable);
		Fetch(1);
		for (int i = 0; i < 3000 && Player.ExtraLifesAvailable == 1; i++) host.Frames(1);
		Assert.Equal(0, Player.ExtraLifesAvailable);
		Assert.True(Player.Alive);
		for (int i = 0; i < 3000 && Player.Alive; i++) host.Frames(1);
		string death = Do("wait 4, screen");
		Assert.Contains("button ButtonRestart", death);
		Assert.Contains("text Title: Meadow Scene:", death);
		Assert.Contains("text PlayerLevel: Level 2", death);
		Assert.Equal(2, Pref("PLAYER_LEVEL" + CSPM));
		Assert.Equal(1, Pref("L.U.P." + CS));
		Assert.Equal(8, Pref("TOTAL_COUNT" + CSPM));
		Assert.Equal(1, Pref("LevelHighScore_Level_Meadow" + CSPM));
	}

	[Fact]
	public void PauseStopsTimeResumeCountsDownAndQuitAsksFirst()
	{
		Start();
		Assert.Contains("button ButtonResume", Do("wait 1, press Escape, screen"));
		Assert.Equal(0f, Time.timeScale);
		float x = Player.XForm.position.x;
		Assert.DoesNotContain("ButtonResume", Do("key LeftArrow down, wait 1, key LeftArrow up, click ButtonResume, frames 15, screen"));
		Assert.Equal(x, Player.XForm.position.x);
		Assert.Contains("text InGameMessageTextCentered: 3", Do("screen"));
		Do("wait 3.5");
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Player.controllable);

		Do("press Escape, click ButtonOptions, frames 15, click ButtonSound, frames 15");
		Assert.Equal(0, Pref("SoundOn"));
		Assert.Contains("text Text: Sound\\nOff", Do("screen"));
		Assert.Contains("text DO_YOU_WANT_TO_QUIT", Do("click ButtonOptionsBack, frames 15, click ButtonQuitToMenu, frames 15, screen"));
		Assert.Contains("button ButtonResume", Do("click ButtonQuitNo, frames 15, screen"));
		Assert.Contains("[scene] MainMenu", Do("click ButtonQuitToMenu, frames 15, click ButtonQuitYes, frames 15"));
	}

	[Fact]
	public void TheFirstPlayShowsEachHintUntilItsInputThenEnemiesAndMuffinsCome()
	{
		Start("noob at device" + CS + "=1");
		string hints = Do("wait 2, screen");
		Assert.Contains("Move: Left / Right arrow", hints);
		Assert.Contains("Jump: Up arrow", hints);
		Assert.Empty(Instantiator.Instance.activeEnemies);
		string moved = Do("press RightArrow, screen");
		Assert.DoesNotContain("Move:", moved);
		Assert.Contains("Shoot: Z", moved);
		Do("press UpArrow, wait 1, press Z, wait 3");
		Assert.NotEmpty(Instantiator.Instance.activeEnemies);
		Assert.Contains("text Message: Go get my muffins back!", Do("screen"));
	}
}
