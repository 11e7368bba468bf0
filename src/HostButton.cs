/*
 * Button that shows a host entry: a HostInfo is assigned through a write-only property, and its
 * server IP, name and multiplayer version are read back, while the label is the inspector-set
 * TextMesh.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

[AddComponentMenu("Game Specific/Buttons/Host Button")]
[DisallowMultipleComponent]
public class HostButton : Button
{
	private HostInfo hostInfo;

	public TextMesh buttonTextMesh;

	public HostInfo HostInfoProperty
	{
		set
		{
			hostInfo = value;
		}
	}

	public string ServerIP
	{
		get
		{
			return hostInfo.serverIP;
		}
	}

	public string HostName
	{
		get
		{
			return hostInfo.serverName;
		}
	}
	
	public int MultiplayerVersionNumber
	{
		get
		{
			return hostInfo.multiplayerVersionNumber;
		}
	}

	public override TextMesh buttonText
	{
		get
		{
			return buttonTextMesh;
		}
	}
}
