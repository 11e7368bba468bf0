using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using ManagedSteam.SteamTypes;
using UnityEngine;
using Xunit;

// The Steam jobs between host processes on this machine (a loopback hub on each test's own port), each with its own
// prefs and persona, at wall-clock speed. The licence refusal quits each main menu after 3 s of its frames; a process
// runs frames only when told, so both sides' steps are interleaved to fit in that time. A side run in this process, or a
// Steam user of its own, uses the port Shared (this process keeps one hub link at a time). Ports differ per test run.
public class SteamTests
{
	static readonly int Shared = 20000 + Environment.ProcessId % 1000 * 10;

	// A side; steps: a button name (a click plus the frames of its press animation) or a host command.
	abstract class Side : IDisposable
	{
		public abstract void Send(string steps);
		public abstract string Wait();
		public string Do(string steps) { Send(steps); return Wait(); }
		public virtual void Dispose() { }

		protected static string[] Lines(string steps)
		{
			return steps.Split(',').Select(s => s.Trim()).SelectMany(s => s.Contains(' ') || s == "screen" ? new[] { s } : new[] { "click " + s, "frames 12" }).ToArray();
		}

		protected static string Args(string persona, int port, string prefs, bool realtime = true)
		{
			string file = HostRun.TempPrefs();
			File.WriteAllLines(file, ("FIRST_TIME_RUNNING_GAME=0;" + prefs).Split(';', StringSplitOptions.RemoveEmptyEntries).Select(p => "i\t" + p.Replace("=", "\t")));
			return (realtime ? "--realtime " : "") + "--movie 0.1 --prefs " + file + " --persona " + persona + " --steamport " + port;
		}
	}

	// A host process (dotnet Host.dll) on standard input; the host's answer to "sync" (no command) ends each batch of steps.
	sealed class Peer : Side
	{
		readonly Process process;
		readonly StringBuilder text = new StringBuilder();
		int read, syncs;

		public Peer(string persona, int port, string prefs = "", string args = "")
		{
			var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
			info.ArgumentList.Add(Path.Combine(Path.GetDirectoryName(typeof(SteamTests).Assembly.Location), "Host.dll"));
			foreach (string a in (Args(persona, port, prefs) + " " + args).Split(' ', StringSplitOptions.RemoveEmptyEntries)) info.ArgumentList.Add(a);
			process = Process.Start(info);
			process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (text) text.Append(e.Data).Append('\n'); };
			process.BeginOutputReadLine();
			Do("frames 12");
		}

		string All { get { lock (text) return text.ToString(); } }

		public override void Send(string steps)
		{
			foreach (string line in Lines(steps).Append("sync")) process.StandardInput.WriteLine(line);
			syncs++;
		}

		public override string Wait()
		{
			for (var clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 20 && !process.HasExited && All.Split("command: sync").Length <= syncs; ) Thread.Sleep(5);
			string all = All, got = all.Substring(read);
			read = all.Length;
			return got;
		}

		public override void Dispose()
		{
			if (!process.HasExited) process.Kill();
			process.Dispose();
		}
	}

	// A side run in this process (its objects can be looked at); Send runs the steps at once.
	sealed class Local : Side
	{
		public readonly HostRunner Runner;
		readonly StringWriter output = new StringWriter();
		int read;

		public Local(string persona, string prefs = "", bool realtime = true)
		{
			Runner = new HostRunner(Args(persona, Shared, prefs, realtime).Split(' '), output);
			Runner.Run(new StringReader("frames 12\n"));
		}

		public override void Send(string steps)
		{
			foreach (string[] w in Lines(steps).Select(l => l.Split(' ', 2)))
				if (!Engine.QuitRequested) Runner.Command(w[0], w.Length > 1 ? w[1] : "");
		}

		public override string Wait()
		{
			string all = output.ToString(), got = all.Substring(read);
			read = all.Length;
			return got;
		}
	}

	// Both sides run the steps at once, at least once, until each has shown its text or the tries run out.
	static string[] Together(Side a, string aShows, Side b, string bShows, string steps = "frames 10, screen", int tries = 12)
	{
		string[] seen = { "", "" };
		for (int i = 0; i < tries && (i == 0 || !(seen[0].Contains(aShows) && seen[1].Contains(bShows))); i++)
		{
			a.Send(steps);
			b.Send(steps);
			seen[0] += a.Wait();
			seen[1] += b.Wait();
		}
		return seen;
	}

	static string LobbyId(string output, string type)
	{
		string line = output.Split('\n').First(l => l.StartsWith("[Steam] lobby "));
		Assert.EndsWith(" created (" + type + ")", line);
		return line.Split(' ')[2];
	}

	// Multiplayer, Versus or Coop, Create: returns what the host printed.
	static string Host(Side host, string mode = "buttonSteamVersus")
	{
		string menu = host.Do("buttonMultiplayer, screen");
		Assert.Contains("button buttonSteamVersus", menu);
		Assert.Contains("button buttonSteamCoop", menu);
		Assert.Contains("text textMeshSearchingForServersSTEAM", host.Do(mode + ", screen"));
		string created = host.Do("buttonCreateSteamServer, frames 2, screen");
		Assert.Contains("text textMeshPlayerInfoSTEAM: Waiting for a player", created);
		return created;
	}

	// The handshake ends in both level selects: the host's with Play, the client's waiting for the host.
	static void Connected(Side host, string hostName, Side client, string clientName)
	{
		string[] seen = Together(host, clientName + "\\nConnected", client, hostName + "\\nConnected");
		Assert.Contains("text textMeshPlayerInfoSTEAM: " + clientName + "\\nConnected", seen[0]);
		Assert.Contains("button buttonPlayLevelSelectSTEAM", seen[0]);
		Assert.Contains("text textMeshPlayerInfoSTEAM: " + hostName + "\\nConnected", seen[1]);
		Assert.Contains("text textMeshServerInfoSTEAM: Waiting for the server to choose a level", seen[1]);
	}

	// The host creates, the other lists the lobby by the host's name and clicks it.
	static void Pair(Side host, string hostName, Side client, string clientName, string mode = "buttonSteamVersus")
	{
		Host(host, mode);
		Assert.Contains("text HostLabel: " + hostName + "\\nMax level unlocked: ", client.Do("buttonMultiplayer, " + mode + ", frames 2, screen"));
		client.Do("click 0");
		Connected(host, hostName, client, clientName);
	}

	[Fact]
	public void CreateMakesAPublicLobby_ASearcherListsItByTheHostsNameWithinASecond()
	{
		using var alice = new Peer("Alice", Shared + 1);
		using var bob = new Peer("Bob", Shared + 1);
		Assert.DoesNotContain("HostLabel", bob.Do("buttonMultiplayer, buttonSteamVersus, screen"));
		LobbyId(Host(alice), "Public");
		string listed = "";
		for (int frames = 0; frames < 66 && !listed.Contains("HostLabel"); frames += 6) listed = bob.Do("frames 6, screen");
		Assert.Contains("text HostLabel: Alice\\nMax level unlocked: Meadow", listed);
	}

	[Fact]
	public void ClickingTheLobbyJoins_TheHandshakeEndsInBothLevelSelects_TheHostsLevelShowsOnTheClient()
	{
		using var alice = new Peer("Alice2", Shared, "LevelUnlockedLevel_ForestSlot_0_Mode_0=1");
		using var bob = new Local("Bob2");
		Pair(alice, "Alice2", bob, "Bob2");
		alice.Send("press RightArrow, frames 8, screen");
		bob.Do("frames 12");
		Assert.Contains("text textMeshLevelInfoSTEAM: Scene Forest", alice.Wait());
		Assert.Equal("Level_Forest", MainMenuView.Instance.buttonOtherPlayerLevelSTEAM.transform.GetChild(0).renderer.material.name);
	}

	[Fact]
	public void TheFriendsOnlyToggleMakesAFriendsOnlyCoopLobby_ConnectLobbyOnTheCommandLineJoinsIt()
	{
		using var alice = new Peer("Alice3", Shared + 2);
		alice.Do("buttonOptions, multiFriendsButton, buttonBackOptions");
		string id = LobbyId(Host(alice, "buttonSteamCoop"), "FriendsOnly");
		using var bob = new Peer("Bob3", Shared + 2, "", "+connect_lobby " + id);
		Connected(alice, "Alice3", bob, "Bob3");
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void FindMatchOnTheSinglePlayerLevelSelectJoinsTheFirstCoopLobby_AlsoOnceThePlayerHasGoneOnToPlay(bool play)
	{
		using var alice = new Peer("Alice4", Shared + (play ? 5 : 3));
		using var bob = new Peer("Bob4", Shared + (play ? 5 : 3), "FIRST_TIME_PRESSING_AUTOMATCH_2=0");
		if (!play) Host(alice, "buttonSteamCoop");
		Assert.Contains("button buttonGCFindMatch", bob.Do("buttonSinglePlayer, screen"));
		bob.Do("buttonGCFindMatch");
		if (play)
		{
			// the search goes on during play (a new search each second): a lobby that appears takes the player to the menu, which joins it
			Assert.Contains("[scene] GamePlay", bob.Do("buttonPlayLevelSelect, frames 30"));
			Host(alice, "buttonSteamCoop");
			Assert.Contains("[scene] MainMenu", bob.Do("frames 75"));
		}
		Connected(alice, "Alice4", bob, "Bob4");
	}

	[Fact]
	public void AnInviteInTheMenuShowsTheAcceptPopup_AcceptingJoinsTheLobby()
	{
		// the inviter (Carol) is a Steam user of this test process
		using var bob = new Peer("Bob5", Shared, "", "--steamid 4242");
		Engine.Out = Engine.Out ?? TextWriter.Null;
		ManagedSteam.Steam.PersonaName = "Carol";
		ManagedSteam.Steam.HubPort = Shared;
		ManagedSteam.Steam carol = ManagedSteam.Steam.Initialize();
		SteamID lobby = default(SteamID);
		carol.Matchmaking.LobbyCreatedResult += (created, ioFailure) => lobby = created.SteamIDLobby;
		carol.Matchmaking.CreateLobby(LobbyType.Public, 2);
		carol.Update();
		try
		{
			Assert.True(carol.Matchmaking.InviteUserToLobby(lobby, new SteamID(4242)));
			string shown = "";
			for (int i = 0; i < 10 && !shown.Contains("invited"); i++) shown = bob.Do("frames 3, screen");
			Assert.Contains("text textTitle: Game invite", shown);
			Assert.Contains("text textMessage: Carol invited you to play", shown);
			Assert.Contains("Gathering the other player's data", bob.Do("buttonPositive, frames 4, screen"));
			for (int i = 0; i < 100 && carol.Matchmaking.GetNumLobbyMembers(lobby) < 2; i++) Thread.Sleep(10);
			Assert.Equal(2u, carol.Matchmaking.GetNumLobbyMembers(lobby));
		}
		finally
		{
			carol.Shutdown();
		}
	}

	[Fact]
	public void AKillThatCompletesAnAchievementSetsItInSteam_TheLevelHighScoreGoesToItsLeaderboard()
	{
		// In-process: a bot shoots at the nearest enemy at the player's height, as a player would; 499 of 500 kills made before.
		using var hunter = new Local("Hunter", "noob at deviceSlot_0=0;HealthSlot_0_Mode_0=2;1196792=499;LevelHighScore_Level_MeadowSlot_0_Mode_0=7", false);
		hunter.Do("buttonSinglePlayer, buttonPlayLevelSelect, wait 1.5");
		PlayerController player = GamePlayController.Instance.playerController;
		for (int i = 0; i < 3600 && player.Alive && GamePlayController.Handler.XpGathered == 0; i++)
		{
			float x = player.XForm.position.x;
			EnemyModel target = Instantiator.Instance.activeEnemies.Where(e => !e.IsDead && Mathf.Abs(e.XForm.position.y - player.XForm.position.y) < 1.5f)
				.OrderBy(e => Mathf.Abs(e.XForm.position.x - x)).FirstOrDefault();
			float side = target ? Mathf.Sign(target.XForm.position.x - x) : player.Direction;
			HostInput.SetKey(KeyCode.LeftArrow, side != player.Direction && side < 0);
			HostInput.SetKey(KeyCode.RightArrow, side != player.Direction && side > 0);
			HostInput.SetKey(KeyCode.Z, target && i % 8 < 4);
			hunter.Runner.Frames(1);
		}
		foreach (KeyCode key in new[] { KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.Z }) HostInput.SetKey(key, false);
		string played = hunter.Wait();
		for (int i = 0; i < 60 && !played.Contains("[Steam] achievement"); i++) played += hunter.Do("wait 1");
		Assert.Contains("[Steam] achievement WeekendHunter set", played);
		Assert.Contains("[Steam] leaderboard BridgeMuffins score 7 (best 7)", hunter.Do("click ButtonLevelSelect, frames 30"));
	}

	[Fact]
	public void PlayLoadsBothIntoSteamVersusOnTheBeanstalk_TheRemotePlayerMovesAndClimbs_QuittingTellsTheOther()
	{
		using var alice = new Peer("Alice6", Shared, "HealthSlot_0_Mode_0=2;LevelUnlockedLevel_BeanstalkSlot_0_Mode_0=1");
		using var bob = new Local("Bob6", "HealthSlot_0_Mode_0=2");
		Pair(alice, "Alice6", bob, "Bob6");
		alice.Send("Level_Beanstalk, wait 0.5, buttonPlayLevelSelectSTEAM");
		// both load the level, wait for each other, count down together (3 s) and start
		string[] all = Together(alice, "Centered: 1", bob, "Centered: 1", "frames 10, screen", 60), seen = all;
		for (int i = 0; i < 10 && (seen[0] + seen[1]).Contains("Centered"); i++) seen = Together(alice, "", bob, "", "frames 10, screen", 1);
		Assert.All(all, s => Assert.Contains("Centered: 1", s));
		Assert.Contains("Message: Waiting for players", all[1]);
		Assert.All(seen, s => Assert.Contains("InGameMuffinCount: 0.0   0.0", s));
		Assert.DoesNotContain("Centered", seen[0] + seen[1]);
		Assert.Equal(typeof(MultiplayerSTEAMBeanstalk), GamePlayController.Handler.GetType());
		Transform remote = UnityEngine.Object.FindObjectsOfType(typeof(PlayerController)).Cast<PlayerController>()
			.First(p => p.name == "Player(Clone)" && p != GamePlayController.Instance.playerController).transform;
		float x = remote.position.x;
		string key = x < 0 ? "RightArrow" : "LeftArrow";
		alice.Send("key " + key + " down, frames 20, key " + key + " up");
		bob.Do("frames 30");
		alice.Wait();
		Assert.InRange(Mathf.Abs(remote.position.x - x), 1f, 4f);
		// the climber's height shows on the other screen within a second
		string back = key == "LeftArrow" ? "RightArrow" : "LeftArrow";
		alice.Send("key " + key + " down, frames 8, key " + key + " up, key UpArrow down, key " + back + " down, frames 30, key UpArrow up, key " + back + " up, frames 30, screen, frames 60");
		string onBob = bob.Do("frames 100, screen"), height = alice.Wait().Split('\n').First(t => t.Contains("InGameMuffinCount"));
		Assert.DoesNotContain("Count: 0.0", height);
		Assert.Contains(height, onBob);

		alice.Do("key Escape down, frames 2, key Escape up, ButtonQuitToMenu, ButtonQuitYes");
		string left = bob.Do("frames 20, screen") + bob.Do("wait 3.5");
		Assert.Contains("The other player has disconnected", left);
		Assert.Contains("[scene] MainMenu", left);
	}

	[Fact]
	public void CoopPlaysInSteamCoop_AfterTheRunTheFormerHostsPrivateLobbyInvitesTheFormerClientWhoJoins()
	{
		using var alice = new Peer("Alice8", Shared + 4);
		using var bob = new Peer("Bob8", Shared + 4);
		Pair(alice, "Alice8", bob, "Bob8", "buttonSteamCoop");
		alice.Send("buttonPlayLevelSelectSTEAM");
		Assert.All(Together(alice, "InGameMuffinCount: 0\n", bob, "InGameMuffinCount: 0\n", "frames 30, screen", 20), s => Assert.Contains("InGameMuffinCount: 0\n", s));
		// both walk to the middle, where the monsters come down, until the run is over for both
		alice.Send("key RightArrow down");
		bob.Send("key LeftArrow down");
		Assert.Contains("button ButtonLevelSelect", Together(alice, "button ButtonLevelSelect", bob, "button ButtonLevelSelect", "frames 60, screen", 40)[1]);
		// the host goes back to the level select, and both go (both sides run at once, as in the game)
		alice.Send("key RightArrow up, ButtonLevelSelect");
		bob.Send("key LeftArrow up, frames 15");
		string back = alice.Wait() + bob.Wait();
		Assert.Contains("[scene] MainMenu", back);
		LobbyId(back, "Private");
		Connected(alice, "Alice8", bob, "Bob8");
	}
}
