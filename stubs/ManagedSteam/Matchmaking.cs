// Stand-in for ManagedSteam's Matchmaking interface: lobbies, their data and members, the lobby list, invites.
using System.Collections.Generic;
using ManagedSteam.SteamTypes;
using CB = ManagedSteam.CallbackStructures;

namespace ManagedSteam
{
	public sealed class Matchmaking
	{
		readonly Steam steam;
		List<ulong> found = new List<ulong>();
		int slotsFilter;
		readonly Dictionary<string, int> equalFilters = new Dictionary<string, int>();

		internal Matchmaking(Steam steam) { this.steam = steam; }

		public event ResultEvent<CB.LobbyCreated> LobbyCreatedResult;
		public event ResultEvent<CB.LobbyEnter> LobbyEnterResult;
		public event ResultEvent<CB.LobbyMatchList> LobbyMatchListResult;
		public event CallbackEvent<CB.LobbyChatUpdate> LobbyChatUpdate;
		public event CallbackEvent<CB.LobbyDataUpdate> LobbyDataUpdate;
		public event CallbackEvent<CB.LobbyInvite> LobbyInvite;

		public void CreateLobby(LobbyType type, int maxMembers)
		{
			// Only the LobbyCreated call result is posted; Steam would also send LobbyEnter to the
			// creator.
			CB.LobbyCreated created = new CB.LobbyCreated { SteamIDLobby = new SteamID(SteamHub.CreateLobby(steam.Id.AsUInt64, type, maxMembers)) };
			UnityEngine.Engine.Out.WriteLine("[Steam] lobby " + created.SteamIDLobby + " created (" + type + ")");
			steam.Post(() => { if (LobbyCreatedResult != null) LobbyCreatedResult(created, false); });
		}

		// A lobby that is gone or full answers with ioFailure.
		public void JoinLobby(SteamID lobby)
		{
			steam.Post(() =>
			{
				bool ok = SteamHub.Join(lobby.AsUInt64, steam.Id.AsUInt64);
				if (LobbyEnterResult != null) LobbyEnterResult(new CB.LobbyEnter { SteamIDLobby = lobby }, !ok);
			});
		}

		public void LeaveLobby(SteamID lobby) { SteamHub.Leave(lobby.AsUInt64, steam.Id.AsUInt64); }

		public bool InviteUserToLobby(SteamID lobby, SteamID invitee) { return SteamHub.Invite(steam.Id.AsUInt64, invitee.AsUInt64, lobby.AsUInt64); }

		public uint GetNumLobbyMembers(SteamID lobby) { return (uint)SteamHub.Members(lobby.AsUInt64).Count; }

		public SteamID GetLobbyMemberByIndex(SteamID lobby, int index) { return new SteamID(SteamHub.Members(lobby.AsUInt64)[index]); }

		// Missing data reads as null.
		public string GetLobbyData(SteamID lobby, string key) { return SteamHub.GetData(lobby.AsUInt64, 0, key); }

		// Only the lobby's owner may set lobby data.
		public bool SetLobbyData(SteamID lobby, string key, string value) { return SteamHub.SetData(lobby.AsUInt64, steam.Id.AsUInt64, false, key, value); }

		/// <summary>
		/// A missing key gives null here, unlike Steam, which gives an empty string.
		/// </summary>
		public string GetLobbyMemberData(SteamID lobby, SteamID member, string key) { return SteamHub.GetData(lobby.AsUInt64, member.AsUInt64, key); }

		public void SetLobbyMemberData(SteamID lobby, string key, string value) { SteamHub.SetData(lobby.AsUInt64, steam.Id.AsUInt64, true, key, value); }

		public bool RequestLobbyData(SteamID lobby) { return SteamHub.Members(lobby.AsUInt64).Count > 0; }

		public void AddRequestLobbyListFilterSlotsAvailable(int slots) { slotsFilter = slots; }

		/// <summary>
		/// The comparison is ignored and every filter is kept as an equality test; Steam also
		/// honours less-than and greater-than comparisons.
		/// </summary>
		public void AddRequestLobbyListNumericalFilter(string key, int value, LobbyComparison comparison) { equalFilters[key] = value; }

		// Lists the public and friends-only lobbies matching the filters added since the last request.
		public void RequestLobbyList()
		{
			int slots = slotsFilter;
			Dictionary<string, int> filters = new Dictionary<string, int>(equalFilters);
			slotsFilter = 0;
			equalFilters.Clear();
			steam.Post(() =>
			{
				found = SteamHub.Search(slots, filters);
				if (LobbyMatchListResult != null) LobbyMatchListResult(new CB.LobbyMatchList { LobbiesMatching = (uint)found.Count }, false);
			});
		}

		public SteamID GetLobbyByIndex(int index) { return index < found.Count ? new SteamID(found[index]) : new SteamID(); }

		internal void OnChatUpdate(ulong lobby)
		{
			if (LobbyChatUpdate != null) LobbyChatUpdate(new CB.LobbyChatUpdate { SteamIDLobby = new SteamID(lobby) });
		}

		internal void OnDataUpdate(ulong lobby)
		{
			if (LobbyDataUpdate != null) LobbyDataUpdate(new CB.LobbyDataUpdate { SteamIDLobby = new SteamID(lobby) });
		}

		internal void OnInvite(ulong from, ulong lobby)
		{
			if (LobbyInvite != null) LobbyInvite(new CB.LobbyInvite { SteamIDUser = new SteamID(from), SteamIDLobby = new SteamID(lobby) });
		}
	}
}
