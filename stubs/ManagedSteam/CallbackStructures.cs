// Stand-in for ManagedSteam's CallbackStructures: what Steam's callbacks and call results carry, the fields the game reads.
using ManagedSteam.SteamTypes;

namespace ManagedSteam.CallbackStructures
{
	public struct LobbyCreated { public SteamID SteamIDLobby; }
	public struct LobbyEnter { public SteamID SteamIDLobby; }
	public struct LobbyMatchList { public uint LobbiesMatching; }
	public struct LobbyDataUpdate { public SteamID SteamIDLobby; }
	public struct LobbyChatUpdate { public SteamID SteamIDLobby; }
	public struct LobbyInvite { public SteamID SteamIDUser; public SteamID SteamIDLobby; }
	public struct P2PSessionRequest { public SteamID SteamIDRemote; }
	public struct P2PSessionConnectFail { public SteamID SteamIDRemote; }
	public struct LeaderboardFindResult { public SteamLeaderboard Leaderboard; }
}
