// Stand-in for ManagedSteam's Networking interface: P2P packets between Steam users, sessions.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ManagedSteam.SteamTypes;
using CB = ManagedSteam.CallbackStructures;

namespace ManagedSteam
{
	public sealed class Networking
	{
		readonly Steam steam;
		readonly List<KeyValuePair<ulong, byte[]>> inbox = new List<KeyValuePair<ulong, byte[]>>();
		readonly HashSet<ulong> sessions = new HashSet<ulong>();
		readonly HashSet<ulong> failed = new HashSet<ulong>();

		internal Networking(Steam steam) { this.steam = steam; }

		public event CallbackEvent<CB.P2PSessionRequest> P2PSessionRequest;
		public event CallbackEvent<CB.P2PSessionConnectFail> P2PSessionConnectFail;

		// The game uses channel 0 only. The data is copied at once. A user that can't be reached is reported once by P2PSessionConnectFail.
		public bool SendP2PPacket(SteamID remote, IntPtr data, uint size, P2PSend sendType, int channel)
		{
			byte[] bytes = new byte[size];
			Marshal.Copy(data, bytes, 0, (int)size);
			if (SteamHub.Send(steam.Id.AsUInt64, remote.AsUInt64, bytes))
			{
				failed.Remove(remote.AsUInt64);
			}
			else if (failed.Add(remote.AsUInt64))
			{
				steam.Post(() => { if (P2PSessionConnectFail != null) P2PSessionConnectFail(new CB.P2PSessionConnectFail { SteamIDRemote = remote }); });
			}
			return true;
		}

		public P2PPacketAvailable IsP2PPacketAvailable(int channel)
		{
			lock (inbox) return inbox.Count > 0 ? new P2PPacketAvailable { Result = true, MsgSize = (uint)inbox[0].Value.Length } : new P2PPacketAvailable();
		}

		public bool ReadP2PPacket(byte[] destination, out uint size, out SteamID remote, int channel)
		{
			KeyValuePair<ulong, byte[]> p;
			lock (inbox)
			{
				if (inbox.Count == 0 || inbox[0].Value.Length > destination.Length)
				{
					size = 0;
					remote = new SteamID();
					return false;
				}
				p = inbox[0];
				inbox.RemoveAt(0);
			}
			Array.Copy(p.Value, destination, p.Value.Length);
			size = (uint)p.Value.Length;
			remote = new SteamID(p.Key);
			return true;
		}

		public bool AcceptP2PSessionWithUser(SteamID remote) { lock (inbox) sessions.Add(remote.AsUInt64); return true; }

		public bool CloseP2PSessionWithUser(SteamID remote) { lock (inbox) return sessions.Remove(remote.AsUInt64); }

		// A packet from a user without a session asks for one (P2PSessionRequest) on the next pump. Any thread.
		internal void Receive(ulong from, byte[] data)
		{
			lock (inbox)
			{
				inbox.Add(new KeyValuePair<ulong, byte[]>(from, data));
				if (!sessions.Add(from)) return;
			}
			steam.Post(() => { if (P2PSessionRequest != null) P2PSessionRequest(new CB.P2PSessionRequest { SteamIDRemote = new SteamID(from) }); });
		}
	}
}
