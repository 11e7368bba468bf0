using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

// Issue 5's LAN jobs between host processes on this machine (loopback only): returning players of the non-Steam
// build, each with its own prefs, at wall-clock pace; the licence refusal quits a menu 3 s after it appears, so menu
// steps fit in that time. The game's LAN ports are fixed: a lock file runs the LAN tests of all test runs one at a time.
public class LanTests : IDisposable
{
	const string Versus = "buttonMultiplayer, buttonLocalVersus", Manual = ", buttonJoin, buttonManualConnect, type ", Connect = ", buttonManualConnectEstablishConnection";
	const string Players = "where Player(Clone)";
	static readonly string Name = Environment.MachineName;   // both processes' device name
	readonly FileStream portLock = Lock();
	readonly List<Peer> peers = new List<Peer>();

	static FileStream Lock()
	{
		for (var clock = Stopwatch.StartNew(); ; Thread.Sleep(200))
			try { return new FileStream(Path.Combine(Path.GetTempPath(), "host-lan-tests.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None); }
			catch (IOException) when (clock.Elapsed.TotalSeconds < 120) { }
	}

	public void Dispose() { peers.ForEach(p => p.Dispose()); portLock.Dispose(); }

	Peer Start(string prefs = "") { peers.Add(new Peer(prefs)); return peers[peers.Count - 1]; }

	// Runs steps on several processes at once and returns what each printed.
	static string[] Both(params (Peer peer, string steps)[] runs)
	{
		foreach (var r in runs) r.peer.Send(r.steps);
		return runs.Select(r => r.peer.Wait()).ToArray();
	}

	sealed class Peer : IDisposable
	{
		readonly Process process;
		readonly StringBuilder output = new StringBuilder();
		int read, marks;

		public Peer(string prefs)
		{
			string file = Path.Combine(Path.GetTempPath(), "host-lan-" + Path.GetRandomFileName() + ".prefs");
			File.WriteAllLines(file, ("FIRST_TIME_RUNNING_GAME=0 LevelUnlockedLevel_MeadowSlot_0_Mode_0=1 " + prefs).Split(' ', StringSplitOptions.RemoveEmptyEntries)
				.Select(p => "i\t" + p.Replace("=", "\t")));
			string host = Path.Combine(Path.GetDirectoryName(typeof(LanTests).Assembly.Location), "Host.dll");
			process = Process.Start(new ProcessStartInfo("dotnet", "\"" + host + "\" --prefs " + file + " --gconst SteamBuild=false --realtime --movie 0.1")
				{ RedirectStandardInput = true, RedirectStandardOutput = true });
			process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.Append(e.Data).Append('\n'); };
			process.BeginOutputReadLine();
			Do("frames 10");
		}

		// Steps: host commands, or a button name (its click and press animation); then a mark to wait for.
		public void Send(string steps)
		{
			foreach (string step in steps.Split(',').Select(s => s.Trim()))
				process.StandardInput.WriteLine(step.Contains(' ') || step == "screen" || step == "quit" ? step : "click " + step + "\nframes 12");
			process.StandardInput.WriteLine("sync" + ++marks);
			process.StandardInput.Flush();
		}

		// Waits until the steps sent ran (or the process ended) and returns what they printed.
		public string Wait()
		{
			string mark = "[host] unknown command: sync" + marks, all = "";
			for (var clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 20; Thread.Sleep(20))
			{
				lock (output) all = output.ToString();
				int at = all.IndexOf(mark, read);
				if (at < 0 && !process.HasExited) continue;
				if (at < 0) { process.WaitForExit(); lock (output) all = output.ToString(); at = all.Length; }
				string printed = all.Substring(read, at - read);
				read = Math.Min(all.Length, at + mark.Length);
				return printed;
			}
			throw new TimeoutException("no " + mark + " in:\n" + all.Substring(read));
		}

		public string Do(string steps) { Send(steps); return Wait(); }

		public bool Exited { get { return process.WaitForExit(3000); } }

		public void Dispose()
		{
			try { process.StandardInput.Close(); } catch (IOException) { }
			if (!process.WaitForExit(3000)) process.Kill();
		}
	}

	static string Last(string printed) { return printed.Substring(printed.LastIndexOf("[screen]")); }
	static string First(string printed) { return printed.Substring(0, printed.LastIndexOf("[screen]")); }

	[Fact]
	public void CreateStartsTheServerOnPort25000AnnouncesItOnLoopbackAndShowsTheLevelSelectWithItsAddress()
	{
		Peer host = Start("LevelUnlockedLevel_ForestSlot_0_Mode_0=1");
		using (var listen = new UdpClient(new IPEndPoint(IPAddress.Any, 6768)))
		{
			string shown = host.Do(Versus + ", buttonCreateWifiServer, screen");
			Assert.Contains("text textServerIP: Server IP\\n0.0.0.0", shown);
			Assert.Contains("text textMeshMultiplayerStatus: Waiting for a player", shown);
			Assert.Contains("button buttonPlayLevelSelectWL", shown);
			Assert.Contains(IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners(), e => e.Port == 25000 && IPAddress.IsLoopback(e.Address));
			listen.Client.ReceiveTimeout = 2000;
			var from = new IPEndPoint(IPAddress.Any, 0);
			Assert.Equal(Name + "~LEVEL_NAME_FOREST~9~" + (int)PlayMode.MultiplayerVSLocal, Encoding.Unicode.GetString(listen.Receive(ref from)));
			Assert.True(IPAddress.IsLoopback(from.Address));
		}
	}

	[Fact]
	public void JoinListsTheHostWithinASecondAndConnects_UnlocksAndNamesAreExchanged_TheClientFollowsTheHostsScrolling()
	{
		Peer host = Start("LevelUnlockedLevel_ForestSlot_0_Mode_0=1"), client = Start("LevelUnlockedLevel_GraveyardSlot_0_Mode_0=1");
		string listed = Both((host, Versus + ", buttonCreateWifiServer, wait 1"), (client, Versus + ", buttonJoin, wait 1, screen"))[1];
		Assert.Contains("button 0\n  text HostLabel: " + Name + "\\nMax level unlocked: Forest", listed);
		string[] shown = Both((host, "wait 0.5, screen"), (client, "0, wait 0.3, screen"));
		Assert.Contains("text textMeshMultiplayerStatus: " + Name + "\\nConnected", shown[0]);
		Assert.Contains("text textMeshLevelInfoWL: Scene Meadow", shown[1]);
		Assert.DoesNotContain("buttonPlayLevelSelectWL", shown[1]);
		// Forest is unlocked on the host only, Graveyard on the client only: both can be played on both sides
		shown = Both((host, "press RightArrow, wait 0.2, screen, press RightArrow, wait 0.2, screen"), (client, "wait 0.1, screen, wait 0.25, screen"));
		Assert.Contains("text textMeshLevelInfoWL: Scene Forest", First(shown[1]));
		Assert.Contains("text textMeshLevelInfoWL: Scene Graveyard\n", Last(shown[0]));
		Assert.Contains("button buttonPlayLevelSelectWL", Last(shown[0]));
		Assert.Contains("text textMeshLevelInfoWL: Scene Graveyard\n", Last(shown[1]));
		Assert.DoesNotContain("buttonPlayLevelSelectWL", shown[1]);
	}

	[Fact]
	public void AHostThatStopsAnnouncingLeavesTheJoinList()
	{
		Peer host = Start(), client = Start();
		Assert.Contains("text HostLabel: " + Name, Both((host, Versus + ", buttonCreateWifiServer, wait 1"), (client, Versus + ", buttonJoin, wait 0.6, screen"))[1]);
		host.Do("quit");
		Assert.DoesNotContain("HostLabel", client.Do("wait 1.1, screen"));
	}

	[Fact]
	public void TypingTheLoopbackAddressConnects_AnInvalidAddressIsRefused()
	{
		Peer host = Start(), client = Start();
		string[] shown = Both((host, Versus + ", buttonCreateWifiServer, wait 1.2, screen"),
			(client, Versus + Manual + "127.0.0.256" + Connect + ", screen, type 127.0.0.1" + Connect + ", wait 0.3, screen"));
		Assert.Contains("text textMeshNetworkRelatedMessages: Invalid IP address", First(shown[1]));
		Assert.Contains("text textMeshLevelInfoWL: Scene Meadow", Last(shown[1]));
		Assert.DoesNotContain("buttonPlayLevelSelectWL", shown[1]);
		Assert.Contains("text textMeshMultiplayerStatus: " + Name + "\\nConnected", shown[0]);
	}

	[Fact]
	public void AThirdPlayerGetsTheServerFullMessage_WhenTheClientQuitsTheHostIsToldAndAnnouncesItselfAgain()
	{
		Peer host = Start(), client = Start(), third = Start();
		// the third one opens the lobby once the others' searching and announcing (UDP 6767/6768) ended
		Both((host, Versus + ", buttonCreateWifiServer, wait 0.8"), (client, Versus + Manual + "127.0.0.1" + Connect + ", wait 0.3"), (third, Versus));
		string[] shown = Both((host, "wait 0.85, screen"), (third, Manual.Substring(2) + "127.0.0.1" + Connect + ", wait 0.3, screen"));
		Assert.Contains("text textMeshNetworkRelatedMessages: The server is full", shown[1]);
		Assert.DoesNotContain("disconnected", shown[0]);
		client.Send("quit");
		Assert.True(client.Exited);
		shown = Both((host, "wait 0.4, screen"), (third, "wait 0.4, screen"));
		Assert.Contains("text textMeshNetworkRelatedMessages: " + Name + " - disconnected", shown[0]);
		Assert.Contains("text textMeshMultiplayerStatus: Waiting for a player", shown[0]);
		Assert.Contains("text HostLabel: " + Name + "\\nMax level unlocked: Meadow", shown[1]);
	}

	// x, y of each active object whose name starts so ("[where] name x y"; the players: the host's red one first).
	static float[][] Where(string printed, string name)
	{
		return printed.Split('\n').Where(l => l.StartsWith("[where] " + name))
			.Select(l => l.Split(' ').Skip(2).Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray()).ToArray();
	}

	// Host and client connect, the host presses Play: both load the level in the mode of that count.
	(Peer, Peer) Play(string menu, string count, string hostPrefs = "")
	{
		Peer host = Start(hostPrefs), client = Start();
		Both((host, menu + ", buttonCreateWifiServer, wait 0.8"), (client, menu + Manual + "127.0.0.1" + Connect + ", wait 0.3"));
		foreach (string shown in Both((host, "buttonPlayLevelSelectWL, wait 4.5, screen"), (client, "wait 4.7, screen")))
		{
			Assert.Contains("[scene] GamePlay\n[scene] Level_Meadow\n", shown);
			Assert.Contains("[screen] scene GamePlay\n  text InGameMuffinCount: " + count + "\n", shown);
		}
		return (host, client);
	}

	// The red player walks left, the blue one right: each screen shows both where they went.
	static void Move(Peer host, Peer client)
	{
		string[] seen = Both((host, "key LeftArrow down, wait 0.5, key LeftArrow up, wait 0.3, " + Players),
			(client, "key RightArrow down, wait 0.5, key RightArrow up, wait 0.3, " + Players));
		float[][] onHost = Where(seen[0], "Player(Clone)"), onClient = Where(seen[1], "Player(Clone)");
		Assert.True(onHost.Length == 2 && onHost[0][0] < -8f && onHost[1][0] > 8f, seen[0]);
		Assert.True(Math.Abs(onHost[0][0] - onClient[0][0]) < 0.3f && Math.Abs(onHost[1][0] - onClient[1][0]) < 0.3f, seen[0] + seen[1]);
	}

	// Both walk into the fire pit (until the after-death menu shows on both).
	static string[] ToPit(Peer host, Peer client, string hostKey, string clientKey)
	{
		string[] end = Both((host, "key " + hostKey + " down, wait 2, screen"), (client, "key " + clientKey + " down, wait 2, screen"));
		for (int i = 0; i < 12 && !end.All(e => e.Contains("button ButtonRestart")); i++) end = Both((host, "wait 0.5, screen"), (client, "wait 0.5, screen"));
		return end;
	}

	[Fact]
	public void PlayLoadsTheLevelForBoth_BothFallingInTheFireEndsTheRunForBoth_AQuitSendsTheOtherToTheMenu()
	{
		// a high score below 0 makes the host's run of 0 muffins a new one: its pop-up is up when the client quits
		(Peer host, Peer client) = Play(Versus, "0   0", "LevelHighScore_Level_MeadowSlot_0_Mode_0=-1");
		string[] end = ToPit(host, client, "RightArrow", "LeftArrow");
		Assert.All(end, shown => Assert.Contains("text ScoreRed: 0\n  text ScoreBlue: 0", shown));
		Assert.Contains("text Title: Meadow Scene:", Last(end[0]));
		client.Send("quit");
		Assert.True(client.Exited);
		string left = host.Do("wait 0.5, screen, wait 3");
		Assert.Contains("text Message: The other player has disconnected", left);
		Assert.Contains("[scene] MainMenu", left);
	}

	// Bot: walks (and jumps the pit and onto the side platforms) to its own muffin until the HUD shows the count.
	static bool Fetch(Peer p, int id, string pool, string count)
	{
		var held = new[] { "RightArrow", "LeftArrow", "UpArrow", "Z" }.ToDictionary(k => k, k => false);
		for (int i = 0, jump = 0; i < 400; i++)
		{
			string seen = p.Do(Players + ", where " + pool + "_0, where " + pool + "_1, where " + pool + "_2, screen");
			if (seen.Contains("InGameMuffinCount: " + count)) return true;
			float[][] players = Where(seen, "Player(Clone)"), muffins = Where(seen, pool);
			var want = held.Keys.ToDictionary(k => k, k => false);
			if (players.Length == 2 && muffins.Length > 0)
			{
				float x = players[id][0], dx = muffins[0][0] - x, edge = Math.Abs(x) < 9 ? Math.Sign(muffins[0][0]) * 8.6f : x;
				want["RightArrow"] = dx > 0.3f;
				want["LeftArrow"] = dx < -0.3f;
				bool pit = Math.Abs(x) > 1.7f && Math.Abs(x) < 2.5f && dx * x < 0;
				bool up = muffins[0][1] > players[id][1] + 1.5f && Math.Abs(edge - x) > 2.2f && Math.Abs(edge - x) < 2.8f && dx * (edge - x) > 0;
				jump = jump > 0 ? (jump + 1) % 15 : (pit || up) && !held["UpArrow"] ? 1 : 0;
				want["UpArrow"] = jump > 0 && jump <= 12;
				want["Z"] = jump == 0 && players[id][1] < 0.1f && i % 2 == 0;   // shoots on the ground (no recoil in a jump)
			}
			p.Do(string.Join(", ", want.Where(k => k.Value != held[k.Key]).Select(k => "key " + k.Key + (k.Value ? " down" : " up")).Append("frames 3")));
			held = want;
		}
		return false;
	}

	[Fact]
	public void BothPlayersMoveOnBothScreens_AMuffinCountsForItsPlayerOnBoth()
	{
		(Peer host, Peer client) = Play(Versus, "0   0", "HealthSlot_0_Mode_0=2");
		Move(host, client);
		Assert.True(Fetch(host, 0, "NormalMuffins", "1   0"));
		Assert.Contains("text InGameMuffinCount: 1   0", client.Do("wait 0.3, screen"));
	}

	// The online buttons (non-Steam build): the same LAN host and join, then the message-based modes.
	[Theory]
	[InlineData("buttonOnlineVersus", "0   0", false)]
	[InlineData("buttonOnlineCoop", "0", true)]
	public void OnlineButtonsHostAndJoinOverLanAndPlayTheMessageModes_AQuitSendsTheOtherToTheMenu(string mode, string count, bool hostQuits)
	{
		(Peer host, Peer client) = Play("buttonMultiplayerModes, wait 0.3, buttonMultiplayerOnline, " + mode, count);
		Move(host, client);
		Peer quits = hostQuits ? host : client, stays = hostQuits ? client : host;
		quits.Send("quit");
		Assert.True(quits.Exited);
		Assert.Contains("text Message: The other player has disconnected", stays.Do("wait 0.5, screen"));
		Assert.Contains("[scene] MainMenu", stays.Do("wait 3"));
	}
}
