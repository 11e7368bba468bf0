// Stand-in support for ManagedSteam (internal): the Steam "backend" the interfaces talk to: users, lobbies, invites, the P2P relay.
// Loopback only: the first process binds 127.0.0.1:Steam.HubPort and keeps the state (the hub); later processes connect,
// send their changes, and get the state after each change, their callbacks and packets. When the hub goes, the next process to notice takes over.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Text.Json;
using System.Threading;
using ManagedSteam.SteamTypes;

namespace ManagedSteam
{
	internal static class SteamHub
	{
		public class Lobby
		{
			public ulong id, owner;
			public LobbyType type;
			public int max;
			public List<ulong> members = new List<ulong>();
			public Dictionary<ulong, Dictionary<string, string>> data = new Dictionary<ulong, Dictionary<string, string>>();
		}

		public class User { public string name; public int pid; }

		public class State
		{
			public int hub;
			public ulong lobbyCount;
			public Dictionary<ulong, User> users = new Dictionary<ulong, User>();
			public List<Lobby> lobbies = new List<Lobby>();
		}

		// One line on the wire: an operation to the hub (op, answered by "re"), "state" (the hub's state), "ev" (callback k or packet for user a).
		public class Msg
		{
			public string op, k, v;
			public int rq, n;
			public ulong a, b, c;
			public bool f;
			public byte[] data;
			public State state;
		}

		class Conn
		{
			readonly TcpClient client;
			readonly StreamReader r;
			readonly StreamWriter w;

			internal Conn(TcpClient c)
			{
				client = c;
				c.NoDelay = true;
				r = new StreamReader(c.GetStream());
				w = new StreamWriter(c.GetStream()) { AutoFlush = true };
			}

			internal bool Write(Msg m)
			{
				string line = JsonSerializer.Serialize(m, Json);
				try { lock (w) w.WriteLine(line); return true; }
				catch (Exception) { return false; }
			}

			internal Msg Read()
			{
				string line;
				try { line = r.ReadLine(); }
				catch (Exception) { line = null; }
				return line == null ? null : JsonSerializer.Deserialize<Msg>(line, Json);
			}

			internal void Close() { client.Close(); }
		}

		// The mutable part, in one object (the host's static resets leave readonly fields alone).
		class Net
		{
			internal State state = new State();
			internal bool started, isHub;
			internal int port;
			internal TcpListener listener;
			internal Conn hub;
			internal int rq, replyTo;
			internal ulong reply;
			internal bool changed;
			internal readonly AutoResetEvent replied = new AutoResetEvent(false);
			internal readonly Dictionary<ulong, Steam> locals = new Dictionary<ulong, Steam>();
			internal readonly Dictionary<ulong, Conn> route = new Dictionary<ulong, Conn>();
			internal readonly List<Msg> outbox = new List<Msg>();
		}

		static readonly Net net = new Net();
		static readonly object gate = new object(), calls = new object();
		static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true };
		static readonly int pid = Environment.ProcessId;

		internal static void Register(Steam steam)
		{
			ulong id = steam.Id.AsUInt64;
			Steam old;
			lock (gate)
			{
				if (net.started && net.port != Steam.HubPort)
				{
					Relink();
				}
				if (!net.started)
				{
					net.started = true;
					net.port = Steam.HubPort;
					Connect();
				}
				net.locals.TryGetValue(id, out old);
			}
			if (old != null)
			{
				Unregister(old);
			}
			lock (gate) net.locals[id] = steam;
			Call(new Msg { op = "reg", a = id, k = steam.Name, n = pid });
		}

		internal static void Unregister(Steam steam)
		{
			Steam current;
			lock (gate)
			{
				if (!net.locals.TryGetValue(steam.Id.AsUInt64, out current) || current != steam)
				{
					return;
				}
				net.locals.Remove(steam.Id.AsUInt64);
			}
			Call(new Msg { op = "unreg", a = steam.Id.AsUInt64 });
		}

		internal static string Name(ulong user)
		{
			User u;
			lock (gate) return net.state.users.TryGetValue(user, out u) ? u.name : null;
		}

		internal static ulong CreateLobby(ulong owner, LobbyType type, int max) { return Call(new Msg { op = "create", a = owner, n = (int)type, c = (ulong)max }); }

		internal static bool Join(ulong lobby, ulong user) { return Call(new Msg { op = "join", a = lobby, b = user }) != 0; }

		internal static void Leave(ulong lobby, ulong user) { Call(new Msg { op = "leave", a = lobby, b = user }); }

		internal static bool SetData(ulong lobby, ulong user, bool memberData, string key, string value)
		{
			return Call(new Msg { op = "set", a = lobby, b = user, f = memberData, k = key, v = value }) != 0;
		}

		internal static bool Invite(ulong from, ulong to, ulong lobby) { return Call(new Msg { op = "invite", a = from, b = to, c = lobby }) != 0; }

		// Packets go without waiting for an answer; a user not signed in can't be reached.
		internal static bool Send(ulong from, ulong to, byte[] data)
		{
			lock (gate)
			{
				if (!net.state.users.ContainsKey(to))
				{
					return false;
				}
			}
			Call(new Msg { op = "send", a = from, b = to, data = data });
			return true;
		}

		internal static List<ulong> Members(ulong lobby)
		{
			lock (gate)
			{
				Lobby l = net.state.lobbies.Find(x => x.id == lobby);
				return l != null ? new List<ulong>(l.members) : new List<ulong>();
			}
		}

		// Member 0 holds the lobby's own data.
		internal static string GetData(ulong lobby, ulong member, string key)
		{
			lock (gate)
			{
				Lobby l = net.state.lobbies.Find(x => x.id == lobby);
				Dictionary<string, string> d;
				string value;
				return l != null && l.data.TryGetValue(member, out d) && d.TryGetValue(key, out value) ? value : null;
			}
		}

		internal static List<ulong> Search(int slots, Dictionary<string, int> equal)
		{
			lock (gate)
			{
				return net.state.lobbies.FindAll(l => l.type != LobbyType.Private && l.max - l.members.Count >= slots
					&& new List<string>(equal.Keys).TrueForAll(k => GetData(l.id, 0, k) == equal[k].ToString())).ConvertAll(l => l.id);
			}
		}

		// The hub runs the operation; a client asks the hub and waits for the answer (once more after a takeover).
		static ulong Call(Msg m)
		{
			for (int attempt = 0; attempt < 2; attempt++)
			{
				Conn hub;
				lock (gate)
				{
					if (net.isHub)
					{
						ulong r = Apply(m, null);
						Flush();
						return r;
					}
					hub = net.hub;
				}
				if (m.op == "send")
				{
					if (hub.Write(m)) return 1;
				}
				else
				{
					lock (calls)
					{
						m.rq = ++net.rq;
						net.replied.Reset();
						if (hub.Write(m) && net.replied.WaitOne(5000) && net.replyTo == m.rq) return net.reply;
					}
				}
				SpinWait.SpinUntil(() => { lock (gate) return net.isHub || net.hub != hub; }, 3000);
			}
			return 0;
		}

		// Under gate. Becomes the hub if the port is free, else a client of the hub there.
		static void Connect()
		{
			for (int i = 0; i < 50; i++)
			{
				try
				{
					TcpListener listener = new TcpListener(IPAddress.Loopback, Steam.HubPort);
					listener.Start();
					net.isHub = true;
					net.state.hub = pid;
					net.listener = listener;
					Run(() => { try { for (;;) { Conn c = new Conn(listener.AcceptTcpClient()); Run(() => Serve(c)); } } catch (Exception) { } });
					return;
				}
				catch (SocketException) { }
				try
				{
					TcpClient client = new TcpClient();
					client.Connect(IPAddress.Loopback, Steam.HubPort);
					Conn c = new Conn(client);
					net.hub = c;
					foreach (KeyValuePair<ulong, Steam> p in net.locals) c.Write(new Msg { op = "reg", a = p.Key, k = p.Value.Name, n = pid });
					Run(() => Listen(c));
					return;
				}
				catch (SocketException) { Thread.Sleep(20); }
			}
			net.isHub = true;
		}

		// Under gate. A user of another hub port (another run in this process): leave the old hub and its state.
		static void Relink()
		{
			if (net.listener != null) net.listener.Stop();
			foreach (Conn c in new HashSet<Conn>(net.route.Values)) c.Close();
			if (net.hub != null) net.hub.Close();
			net.listener = null;
			net.hub = null;
			net.isHub = net.started = false;
			net.state = new State();
			net.route.Clear();
			net.locals.Clear();
			net.outbox.Clear();
		}

		static void Run(ThreadStart body) { new Thread(body) { IsBackground = true }.Start(); }

		// Hub side: one client's operations, in order; when it goes, its users sign out.
		static void Serve(Conn c)
		{
			Msg m;
			while ((m = c.Read()) != null)
			{
				lock (gate)
				{
					ulong r = Apply(m, c);
					Flush();
					if (m.op != "send") c.Write(new Msg { op = "re", rq = m.rq, a = r });
				}
			}
			lock (gate)
			{
				foreach (KeyValuePair<ulong, Conn> p in new List<KeyValuePair<ulong, Conn>>(net.route))
				{
					if (p.Value == c) Drop(p.Key);
				}
				Flush();
			}
			c.Close();
		}

		// Client side: what the hub sends; when the hub goes, take over (signing its users out) or join the new hub.
		static void Listen(Conn c)
		{
			Msg m;
			while ((m = c.Read()) != null)
			{
				if (m.op == "state")
				{
					lock (gate) net.state = m.state;
				}
				else if (m.op == "ev")
				{
					Steam s;
					lock (gate) net.locals.TryGetValue(m.a, out s);
					if (s != null) Deliver(s, m);
				}
				else if (m.op == "re")
				{
					net.reply = m.a;
					net.replyTo = m.rq;
					net.replied.Set();
				}
			}
			c.Close();
			lock (gate)
			{
				if (net.hub != c)
				{
					return;
				}
				int old = net.state.hub;
				net.hub = null;
				Connect();
				if (net.isHub)
				{
					foreach (KeyValuePair<ulong, User> p in new List<KeyValuePair<ulong, User>>(net.state.users))
					{
						if (p.Value.pid == old) Drop(p.Key);
					}
					Flush();
				}
			}
			net.replied.Set();
		}

		// Hub, under gate.
		static ulong Apply(Msg m, Conn from)
		{
			State s = net.state;
			Lobby l = s.lobbies.Find(x => x.id == m.a);
			switch (m.op)
			{
				case "reg":
					User u;
					if (s.users.TryGetValue(m.a, out u) && u.pid != m.n) Drop(m.a);
					s.users[m.a] = new User { name = m.k, pid = m.n };
					if (from != null) net.route[m.a] = from;
					net.changed = true;
					return 1;
				case "unreg":
					Drop(m.a);
					return 1;
				case "create":
					l = new Lobby { id = 109775240000000000UL + m.a % 100000UL * 10000UL + ++s.lobbyCount, owner = m.a, type = (LobbyType)m.n, max = (int)m.c };
					l.members.Add(m.a);
					s.lobbies.Add(l);
					net.changed = true;
					return l.id;
				case "join":
					if (l == null || (l.members.Count >= l.max && !l.members.Contains(m.b))) return 0;
					if (!l.members.Contains(m.b))
					{
						l.members.Add(m.b);
						Notify(l, m.b, "chat");
					}
					return 1;
				case "leave":
					Leave(l, m.b);
					return 1;
				case "set":
					if (l == null || !l.members.Contains(m.b) || (!m.f && l.owner != m.b)) return 0;
					ulong slot = m.f ? m.b : 0;
					if (!l.data.ContainsKey(slot)) l.data[slot] = new Dictionary<string, string>();
					l.data[slot][m.k] = m.v;
					Notify(l, 0, "data");
					return 1;
				case "invite":
					if (!s.lobbies.Exists(x => x.id == m.c) || !s.users.ContainsKey(m.b)) return 0;
					net.outbox.Add(new Msg { op = "ev", k = "invite", a = m.b, b = m.a, c = m.c });
					return 1;
				case "send":
					net.outbox.Add(new Msg { op = "ev", k = "p2p", a = m.b, b = m.a, data = m.data });
					return 1;
			}
			return 0;
		}

		static void Drop(ulong user)
		{
			foreach (Lobby l in net.state.lobbies.FindAll(x => x.members.Contains(user)))
			{
				Leave(l, user);
			}
			net.state.users.Remove(user);
			net.route.Remove(user);
			net.changed = true;
		}

		// The last member out closes the lobby; an owner leaving hands it to the next member.
		static void Leave(Lobby l, ulong user)
		{
			if (l == null || !l.members.Remove(user))
			{
				return;
			}
			l.data.Remove(user);
			if (l.members.Count == 0)
			{
				net.state.lobbies.Remove(l);
				net.changed = true;
				return;
			}
			if (l.owner == user)
			{
				l.owner = l.members[0];
			}
			Notify(l, user, "chat");
		}

		// Each member (but one) hears of the change on its next pump.
		static void Notify(Lobby l, ulong except, string kind)
		{
			net.changed = true;
			foreach (ulong member in l.members)
			{
				if (member != except) net.outbox.Add(new Msg { op = "ev", k = kind, a = member, b = l.id });
			}
		}

		// Hub, under gate: the new state to every client first, then the callbacks and packets to their users.
		static void Flush()
		{
			if (net.changed)
			{
				net.changed = false;
				Msg state = new Msg { op = "state", state = net.state };
				foreach (Conn c in new HashSet<Conn>(net.route.Values)) c.Write(state);
			}
			foreach (Msg e in net.outbox)
			{
				Steam s;
				Conn c;
				if (net.locals.TryGetValue(e.a, out s)) Deliver(s, e);
				else if (net.route.TryGetValue(e.a, out c)) c.Write(e);
			}
			net.outbox.Clear();
		}

		static void Deliver(Steam s, Msg e)
		{
			switch (e.k)
			{
				case "chat": s.Post(() => s.Matchmaking.OnChatUpdate(e.b)); break;
				case "data": s.Post(() => s.Matchmaking.OnDataUpdate(e.b)); break;
				case "invite": s.Post(() => s.Matchmaking.OnInvite(e.b, e.c)); break;
				case "p2p": s.Networking.Receive(e.b, e.data); break;
			}
		}
	}
}
