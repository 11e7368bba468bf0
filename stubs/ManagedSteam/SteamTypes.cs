// Stand-in for ManagedSteam's SteamTypes (the Steamworks wrapper's value types), the members the game uses.
using System;

namespace ManagedSteam.SteamTypes
{
	public struct SteamID : IEquatable<SteamID>
	{
		readonly ulong id;

		public SteamID(ulong id) { this.id = id; }

		public ulong AsUInt64 { get { return id; } }

		public bool Equals(SteamID other) { return id == other.id; }
		public override bool Equals(object obj) { return obj is SteamID && Equals((SteamID)obj); }
		public override int GetHashCode() { return id.GetHashCode(); }
		public override string ToString() { return id.ToString(); }
		public static bool operator ==(SteamID a, SteamID b) { return a.id == b.id; }
		public static bool operator !=(SteamID a, SteamID b) { return a.id != b.id; }
	}

	public struct SteamLeaderboard
	{
		public ulong handle;
	}

	public struct P2PPacketAvailable
	{
		public bool Result;
		public uint MsgSize;
	}

	public enum LobbyType { Private = 0, FriendsOnly = 1, Public = 2 }

	/// <summary>
	/// Only Equal is defined here; Steamworks also has less-than and greater-than comparisons.
	/// </summary>
	public enum LobbyComparison { Equal = 0 }

	public enum P2PSend { Reliable = 2 }

	public enum LeaderboardUploadScoreMethod { KeepBest = 1 }
}
