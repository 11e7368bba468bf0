// Stand-in for UnityEngine.Network (legacy networking): TCP on 127.0.0.1 only, reader threads, messages handed to the main thread each frame.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine
{
	public static partial class Engine
	{
		internal static bool Building { get { return deferDepth > 0; } }
		internal static void NetMessage(string name, object value) { SendToAll(name, value); }
		static partial void NetworkStep() { Network.Pump(); }
		static partial void NetworkScene(string name, bool additive) { NetworkView.SceneStart(name, additive); }
	}

	// One TCP connection to a peer: frames of a 4-byte length and a payload; a reader thread queues them.
	internal sealed class NetLink
	{
		internal TcpClient tcp;
		internal NetworkPlayer player;
		internal bool bye;

		internal void Start(object session)
		{
			new Thread(() =>
			{
				try
				{
					var r = new BinaryReader(tcp.GetStream());
					while (true) { int n = r.ReadInt32(); Network.Post(session, this, Network.EvData, r.ReadBytes(n)); }
				}
				catch (Exception) { }
				Network.Post(session, this, Network.EvClosed, null);
			}) { IsBackground = true }.Start();
		}

		internal void Send(byte[] frame)
		{
			try { var s = tcp.GetStream(); s.Write(BitConverter.GetBytes(frame.Length), 0, 4); s.Write(frame, 0, frame.Length); }
			catch (Exception) { }   // the reader thread reports the closed link
		}

		internal void Close() { try { tcp.Client.Shutdown(SocketShutdown.Both); } catch (Exception) { } tcp.Close(); }
	}

	public static partial class Network
	{
		// Network.player.ipAddress: a placeholder that is no packet's source (LanBroadcastService drops its own address) and no
		// connect target (Connect accepts loopback addresses only).
		internal const string LocalAddress = "0.0.0.0";
		internal const int EvAccepted = 0, EvConnected = 1, EvFailed = 2, EvData = 3, EvClosed = 4;
		const byte MsgWelcome = 1, MsgRpc = 2, MsgStream = 3, MsgBye = 4;

		static NetworkPeerType _peerType;
		static NetworkPlayer _player;
		static readonly List<NetLink> links = new List<NetLink>();
		static readonly ConcurrentQueue<Tuple<object, NetLink, int, byte[]>> events = new ConcurrentQueue<Tuple<object, NetLink, int, byte[]>>();
		static readonly List<KeyValuePair<byte[], double>> pending = new List<KeyValuePair<byte[], double>>();   // RPCs for views not there yet
		static readonly List<KeyValuePair<string, object>> local = new List<KeyValuePair<string, object>>();      // own callbacks, next frame
		static object session = new object();
		static TcpListener listener;
		static int maxConnections, nextPlayer = 1, nextAllocated;
		static float nextSync;

		public static NetworkPeerType peerType { get { return _peerType; } }
		public static bool isServer { get { return _peerType == NetworkPeerType.Server; } }
		public static bool isClient { get { return _peerType == NetworkPeerType.Client; } }
		public static NetworkPlayer player { get { return _player; } }
		public static NetworkPlayer[] connections { get { return links.ConvertAll(l => l.player).ToArray(); } }
		public static double time { get { return (DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds; } }

		internal static void Post(object s, NetLink link, int kind, byte[] data) { events.Enqueue(Tuple.Create(s, link, kind, data)); }

		/// <summary>
		/// Does nothing here, whereas Unity's Network.InitializeSecurity turns on its security
		/// layer for the server's connections.
		/// </summary>
		public static void InitializeSecurity() { }

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			if (_peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			// Listens on the loopback interface only and ignores useNat, whereas Unity's
			// InitializeServer accepts connections from other machines and can use NAT
			// punchthrough when useNat is true.
			TcpListener l = new TcpListener(IPAddress.Loopback, listenPort);
			try { l.Start(); }
			catch (SocketException) { return NetworkConnectionError.CreateSocketOrThreadFailure; }
			listener = l;
			maxConnections = connections;
			nextPlayer = 1;
			_player = new NetworkPlayer(LocalAddress, listenPort);
			_peerType = NetworkPeerType.Server;
			object s = session;
			new Thread(() =>
			{
				try { while (true) { var link = new NetLink { tcp = l.AcceptTcpClient() }; Post(s, link, EvAccepted, null); link.Start(s); } }
				catch (Exception) { }
			}) { IsBackground = true }.Start();
			local.Add(new KeyValuePair<string, object>("OnServerInitialized", null));
			return NetworkConnectionError.NoError;
		}

		public static NetworkConnectionError Connect(string IP, int remotePort)
		{
			if (_peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToServer;
			IPAddress address;
			if (!IPAddress.TryParse((IP ?? "").Trim(), out address) || !IPAddress.IsLoopback(address))
			{
				// No traffic leaves this machine: any address outside 127.0.0.0/8 fails at once.
				local.Add(new KeyValuePair<string, object>("OnFailedToConnect", NetworkConnectionError.ConnectionFailed));
				return NetworkConnectionError.ConnectionFailed;
			}
			_peerType = NetworkPeerType.Connecting;
			object s = session;
			new Thread(() =>
			{
				var tcp = new TcpClient();
				try { tcp.Connect(address, remotePort); }
				catch (Exception) { tcp.Close(); Post(s, null, EvFailed, null); return; }
				var link = new NetLink { tcp = tcp, player = new NetworkPlayer(address.ToString(), remotePort) };
				Post(s, link, EvConnected, null);
				link.Start(s);
			}) { IsBackground = true }.Start();
			return NetworkConnectionError.NoError;
		}

		public static void Disconnect(int timeout = 200)
		{
			NetworkPeerType was = _peerType;
			if (was == NetworkPeerType.Disconnected) return;
			Close(true);
			if (was != NetworkPeerType.Connecting) Engine.NetMessage("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
		}

		public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification)
		{
			NetLink link = links.Find(l => l.player == target);
			if (link == null || !isServer) return;
			if (sendDisconnectionNotification) link.Send(new[] { MsgBye });
			link.Close();
			Engine.NetMessage("OnPlayerDisconnected", link.player);
			links.Remove(link);
		}

		public static NetworkViewID AllocateViewID()
		{
			return new NetworkViewID { id = NetworkViewID.Allocated + (_player.index << 20) + ++nextAllocated };
		}

		// No buffered RPCs are kept (RPCMode ...Buffered sends like the plain mode), so there is nothing to remove.
		public static void RemoveRPCs(NetworkPlayer playerToRemove) { }

		public static void DestroyPlayerObjects(NetworkPlayer playerID)
		{
			foreach (NetworkView v in NetworkView.all.ToArray())
				if (v && v.go != null && !v.go.asset && v.viewID.id >= NetworkViewID.Allocated && v.owner == playerID) Object.Destroy(v.gameObject);
		}

		static void Close(bool notify)
		{
			foreach (NetLink l in links) { if (notify) l.Send(new[] { MsgBye }); l.Close(); }
			links.Clear();
			if (listener != null) listener.Stop();
			listener = null;
			session = new object();
			pending.Clear();
			_peerType = NetworkPeerType.Disconnected;
			_player = new NetworkPlayer();
		}

		internal static void Reset()
		{
			Close(false);
			local.Clear();
			nextAllocated = 0;
			nextSync = 0f;
			NetworkView.ResetAll();
		}

		// ---- sending ----

		// mode: 0 server, 1 others, 2 all, 3 the one player `target`.
		internal static void SendRPC(NetworkView view, string name, int mode, int target, object[] args)
		{
			args = args ?? new object[0];
			if (_peerType != NetworkPeerType.Server && _peerType != NetworkPeerType.Client)
			{
				Debug.LogError("Can't send RPC function since no connection was started.");
				return;
			}
			double t = time;
			var ms = new MemoryStream();
			var w = new BinaryWriter(ms);
			w.Write(MsgRpc); w.Write(_player.index); w.Write((byte)mode); w.Write(target); w.Write(view.viewID.id); w.Write(t); w.Write(name);
			w.Write(args.Length);
			foreach (object a in args)
				if (!Write(w, a)) { Debug.LogError("RPC '" + name + "': unsupported argument type " + (a == null ? "null" : a.GetType().Name)); return; }
			byte[] frame = ms.ToArray();
			bool here = mode == 2 || (mode == 0 && isServer) || (mode == 3 && target == _player.index);
			if (!here || mode == 2)
			{
				if (isClient) links[0].Send(frame);
				else if (mode == 3) { NetLink l = links.Find(x => x.player.index == target); if (l != null) l.Send(frame); }
				else if (mode != 0) foreach (NetLink l in links) l.Send(frame);
			}
			if (here) view.Invoke(name, args, _player, t);
		}

		/// <summary>
		/// Vector3, Quaternion and NetworkPlayer arguments are refused here (SendRPC logs an error
		/// and sends nothing), though Unity's RPCs accept all three.
		/// </summary>
		static bool Write(BinaryWriter w, object a)
		{
			if (a is string) { w.Write((byte)1); w.Write((string)a); }
			else if (a is int) { w.Write((byte)2); w.Write((int)a); }
			else if (a is float) { w.Write((byte)3); w.Write((float)a); }
			else if (a is bool) { w.Write((byte)4); w.Write((bool)a); }
			else if (a is byte[]) { w.Write((byte)5); w.Write(((byte[])a).Length); w.Write((byte[])a); }
			else if (a is NetworkViewID) { w.Write((byte)6); w.Write(((NetworkViewID)a).id); }
			else return false;
			return true;
		}

		static object Read(BinaryReader r)
		{
			switch (r.ReadByte())
			{
				case 1: return r.ReadString();
				case 2: return r.ReadInt32();
				case 3: return r.ReadSingle();
				case 4: return r.ReadBoolean();
				case 5: return r.ReadBytes(r.ReadInt32());
				case 6: return new NetworkViewID { id = r.ReadInt32() };
			}
			throw new InvalidDataException();
		}

		// ---- the per-frame pump (main thread, before Update) ----

		internal static void Pump()
		{
			var own = local.ToArray();
			local.Clear();
			foreach (var m in own) Engine.NetMessage(m.Key, m.Value);
			NetworkView.dirty = true;
			var waiting = pending.ToArray();
			pending.Clear();
			object s = session;
			foreach (var p in waiting)
				if (s != session) break;
				else if (!Hold(p.Key)) continue;
				else if (Engine.LoadPending || Time.realtimeSinceStartup - p.Value < 10.0) pending.Add(p);
				else Debug.LogWarning("RPC dropped: no NetworkView with id " + BitConverter.ToInt32(p.Key, 10));
			Tuple<object, NetLink, int, byte[]> e;
			while (events.TryDequeue(out e))
			{
				NetLink link = e.Item2;
				if (e.Item1 != session) { if (link != null && e.Item3 <= EvConnected) link.Close(); continue; }
				switch (e.Item3)
				{
					case EvAccepted:
						if (links.Count >= maxConnections) { link.Close(); break; }
						var ep = (IPEndPoint)link.tcp.Client.RemoteEndPoint;
						link.player = new NetworkPlayer(ep.Address.ToString(), ep.Port) { index = nextPlayer++ };
						links.Add(link);
						var ms = new MemoryStream();
						var w = new BinaryWriter(ms);
						w.Write(MsgWelcome); w.Write(link.player.index);
						link.Send(ms.ToArray());
						Engine.NetMessage("OnPlayerConnected", link.player);
						break;
					case EvConnected: links.Add(link); break;
					case EvFailed:
						_peerType = NetworkPeerType.Disconnected;
						Engine.NetMessage("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
						break;
					case EvData: Receive(link, e.Item4); break;
					case EvClosed:
						if (!links.Contains(link)) break;
						link.Close();
						// as in Unity, the leaving player is still in Network.connections during OnPlayerDisconnected
						if (isServer) { Engine.NetMessage("OnPlayerDisconnected", link.player); links.Remove(link); }
						else
						{
							links.Remove(link);
							bool connected = _peerType == NetworkPeerType.Client;
							Close(false);
							if (connected) Engine.NetMessage("OnDisconnectedFromServer", link.bye ? NetworkDisconnection.Disconnected : NetworkDisconnection.LostConnection);
							else Engine.NetMessage("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
						}
						break;
				}
			}
			if ((isServer || isClient) && links.Count > 0 && Time.realtimeSinceStartup >= nextSync)
			{
				// State goes out at a fixed 15 times a second, which is Unity's default
				// Network.sendRate.
				nextSync = Time.realtimeSinceStartup + 1f / 15f;
				SendStreams();
			}
		}

		static void Receive(NetLink from, byte[] frame)
		{
			switch (frame[0])
			{
				case MsgWelcome:
					if (_peerType != NetworkPeerType.Connecting) return;
					_player = new NetworkPlayer(LocalAddress, 0) { index = BitConverter.ToInt32(frame, 1) };
					_peerType = NetworkPeerType.Client;
					Engine.NetMessage("OnConnectedToServer", null);
					return;
				case MsgBye: from.bye = true; return;
				case MsgRpc:
					if (isServer)
					{
						int mode = frame[5], target = BitConverter.ToInt32(frame, 6);
						if (mode == 3 && target != 0) { NetLink to = links.Find(l => l.player.index == target); if (to != null) to.Send(frame); return; }
						if (mode == 1 || mode == 2) foreach (NetLink l in links) if (l != from) l.Send(frame);
					}
					if (Hold(frame)) pending.Add(new KeyValuePair<byte[], double>(frame, Time.realtimeSinceStartup));
					return;
				case MsgStream:
					if (isServer) foreach (NetLink l in links) if (l != from) l.Send(frame);
					NetworkView v = NetworkView.Find(BitConverter.ToInt32(frame, 5));
					if (v == null) return;
					var r = new BinaryReader(new MemoryStream(frame, 17, frame.Length - 17));
					var bs = new BitStream { writing = false };
					for (int n = r.ReadInt32(); n > 0; n--) bs.data.Add(Read(r));
					v.Serialize(bs, new NetworkPlayer { index = BitConverter.ToInt32(frame, 1) }, BitConverter.ToDouble(frame, 9));
					return;
			}
		}

		// Runs a received RPC frame on its view; true (keep it) while that view is not there, while an earlier RPC for it
		// waits, or while a level load is due (what was sent after a load RPC runs in the loaded level).
		static bool Hold(byte[] frame)
		{
			int id = BitConverter.ToInt32(frame, 10);
			NetworkView v = Engine.LoadPending || pending.Exists(p => BitConverter.ToInt32(p.Key, 10) == id) ? null : NetworkView.Find(id);
			if (v == null) return true;
			var r = new BinaryReader(new MemoryStream(frame, 14, frame.Length - 14));
			double t = r.ReadDouble();
			string name = r.ReadString();
			var args = new object[r.ReadInt32()];
			for (int i = 0; i < args.Length; i++) args[i] = Read(r);
			v.Invoke(name, args, new NetworkPlayer { index = BitConverter.ToInt32(frame, 1) }, t);
			return false;
		}

		// Owner side: each observed script of an active, enabled, synchronised view writes its state for the peers.
		static void SendStreams()
		{
			foreach (NetworkView v in NetworkView.all.ToArray())
			{
				if (!v || v.go == null || v.go.asset || !v.isActiveAndEnabled || !v.isMine || v.stateSynchronization == NetworkStateSynchronization.Off) continue;
				var bs = new BitStream();
				double t = time;
				// Each synchronised view sends its full state over TCP on every tick, whatever its
				// stateSynchronization mode; Unity sends Unreliable views unreliably and
				// ReliableDeltaCompressed views only when their state changed.
				if (!v.Serialize(bs, _player, t) || bs.data.Count == 0) continue;
				var ms = new MemoryStream();
				var w = new BinaryWriter(ms);
				w.Write(MsgStream); w.Write(_player.index); w.Write(v.viewID.id); w.Write(t); w.Write(bs.data.Count);
				foreach (object o in bs.data) Write(w, o);
				byte[] frame = ms.ToArray();
				foreach (NetLink l in links) l.Send(frame);
			}
		}
	}
}
