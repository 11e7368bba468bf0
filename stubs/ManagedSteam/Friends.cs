// Stand-in for ManagedSteam's Friends and User interfaces: persona names and the user's own SteamID.
using ManagedSteam.SteamTypes;

namespace ManagedSteam
{
	public sealed class Friends
	{
		readonly Steam steam;
		internal Friends(Steam steam) { this.steam = steam; }

		public string GetPersonaName() { return steam.Name; }
		public string GetFriendPersonaName(SteamID user) { return SteamHub.Name(user.AsUInt64) ?? "[unknown]"; }
	}

	public sealed class User
	{
		readonly Steam steam;
		internal User(Steam steam) { this.steam = steam; }

		public SteamID GetSteamID() { return steam.Id; }
	}
}
