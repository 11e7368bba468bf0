/*
 * Holds a multiplayer host's name, address, version, play mode, unlocked level and message receipt
 * time; the constructor sets only the name and prestige flag from the caller.
 */
using System;
using UnityEngine;

public struct HostInfo
{
	public HostInfo(string aServerName, bool aPrestigeMode)
	{
		this.serverName = aServerName;
		this.prestigeMode = aPrestigeMode;
		// The other fields start as empty strings, -1, DateTime.MinValue and PlayMode.NotSet,
		// while notSet is false.
		this.serverIP = string.Empty;
		this.multiplayerVersionNumber = -1;
		this.messageReceivedTime = DateTime.MinValue;
		this.notSet = false;
		this.playerMode = PlayMode.NotSet;
		this.maxLevelUnlockedName = string.Empty;
	}

	/// <summary>
	/// Yields only serverName, which is null if the caller passed null.
	/// </summary>
	public override string ToString()
	{
		return this.serverName;
	}

	public DateTime messageReceivedTime;

	public string serverIP;

	public string maxLevelUnlockedName;

	public string serverName;

	public bool notSet;

	public bool prestigeMode;

	public int multiplayerVersionNumber;

	public PlayMode playerMode;
}
