/*
 * Value struct pairing a Steam lobby ID with its display name and highest unlocked level index;
 * the constructor sets all three fields at once.
 */
using UnityEngine;
using ManagedSteam.SteamTypes;

public struct SteamLobbyData 
{
    public SteamID lobbyID;
	public string lobbyName;
	public int maxUnlockedLevelIndex;
	
	public SteamLobbyData(SteamID lobby_id, string lobby_name, int max_Unlocked_Level) {

		lobbyID = lobby_id;
		lobbyName = lobby_name;
		maxUnlockedLevelIndex = max_Unlocked_Level;
	}
}
