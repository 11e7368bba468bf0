/*
 * Adds a Steam lobby identifier to a host button.
 */
using UnityEngine;
using ManagedSteam.SteamTypes;

public class SteamHostButton : HostButton {

	
	public SteamID lobbyID;

}
