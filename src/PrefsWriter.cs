/*
 * Reads and writes typed PlayerPrefs values and builds the per-slot and per-mode key names from
 * the "CharacterSlot" value, which it reads again on every call. It also checks dotted IPv4 text
 * and fills the table of network player info by player ID. PlayMode and goingSoloMessage are
 * static fields kept in memory only.
 */
using System.Globalization;
using UnityEngine;

// Typed access to PlayerPrefs. CS keys belong to the chosen character slot ("CharacterSlot"),
// CSPM keys to the slot and its prestige mode ("PlayerMode" of that slot):
// key + "Slot_" + slot and key + "Slot_" + slot + "_Mode_" + mode.
public class PrefsWriter
{
	// Network players by connection order: the server and up to 32 clients (InitializeServer(32, ...)).
	public static HostInfo[] networkPlayersInfo = new HostInfo[33];

	public static string goingSoloMessage = string.Empty;

	static PlayMode playMode = PlayMode.NotSet;

	public static PlayMode PlayMode
	{
		get { return playMode; }
		set { playMode = value; }
	}

	public static T GetValue<T>(string key, T defaultValue)
	{
		object value;
		// The branch is chosen by T, not by the stored value. A bool is kept as an int, 1 or 0,
		// and read back as true for any nonzero int; any other T is read as a string.
		if (typeof(T) == typeof(bool))
		{
			value = PlayerPrefs.GetInt(key, (bool)(object)defaultValue ? 1 : 0) != 0;
		}
		else if (typeof(T) == typeof(int))
		{
			value = PlayerPrefs.GetInt(key, (int)(object)defaultValue);
		}
		else if (typeof(T) == typeof(float))
		{
			value = PlayerPrefs.GetFloat(key, (float)(object)defaultValue);
		}
		else
		{
			value = PlayerPrefs.GetString(key, (string)(object)defaultValue);
		}
		return (T)value;
	}

	public static void SetValue<T>(string key, T value)
	{
		object boxed = value;
		// Here the runtime type of the value picks the setter, matching the read side for bool,
		// int and float.
		if (boxed is bool)
		{
			PlayerPrefs.SetInt(key, (bool)boxed ? 1 : 0);
		}
		else if (boxed is int)
		{
			PlayerPrefs.SetInt(key, (int)boxed);
		}
		else if (boxed is float)
		{
			PlayerPrefs.SetFloat(key, (float)boxed);
		}
		else
		{
			PlayerPrefs.SetString(key, (string)boxed);
		}
	}

	static int CurrentSlot
	{
		get { return GetValue<int>("CharacterSlot", 0); }
	}

	static string SlotKey(string key, int slot)
	{
		return key + "Slot_" + slot;
	}

	static string SlotModeKey(string key, int slot, int mode)
	{
		return SlotKey(key, slot) + "_Mode_" + mode;
	}

	public static T GetValueCS<T>(string key, T defaultValue)
	{
		return GetValueCS(key, defaultValue, CurrentSlot);
	}

	public static T GetValueCS<T>(string key, T defaultValue, int slot)
	{
		return GetValue(SlotKey(key, slot), defaultValue);
	}

	public static void SetValueCS<T>(string key, T value)
	{
		SetValueCS(key, value, CurrentSlot);
	}

	public static void SetValueCS<T>(string key, T value, int slot)
	{
		SetValue(SlotKey(key, slot), value);
	}

	public static T GetValueCSPM<T>(string key, T defaultValue)
	{
		int slot = CurrentSlot;
		// The mode comes from the same slot: key "XP" in slot 1 with PlayerMode 2 becomes
		// "XPSlot_1_Mode_2".
		return GetValueCSPM(key, defaultValue, slot, GetValueCS<int>("PlayerMode", 0, slot));
	}

	public static T GetValueCSPM<T>(string key, T defaultValue, int slot, int mode)
	{
		return GetValue(SlotModeKey(key, slot, mode), defaultValue);
	}

	public static void SetValueCSPM<T>(string key, T value)
	{
		int slot = CurrentSlot;
		SetValueCSPM(key, value, slot, GetValueCS<int>("PlayerMode", 0, slot));
	}

	public static void SetValueCSPM<T>(string key, T value, int slot, int mode)
	{
		SetValue(SlotModeKey(key, slot, mode), value);
	}

	public static bool IsValidIP(string ip)
	{
		if (string.IsNullOrEmpty(ip))
		{
			return false;
		}
		string[] parts = ip.Trim().Split('.');
		if (parts.Length != 4)
		{
			return false;
		}
		foreach (string part in parts)
		{
			int number;
			if (part.Length == 0 || part.Length > 3
				|| !int.TryParse(part, NumberStyles.None, CultureInfo.InvariantCulture, out number) || number > 255)
			{
				return false;
			}
		}
		return true;
	}

	public static void SetPlayerIDAndName(int playerID, string playerName, bool prestigeMode, int multiplayerVersionNumber)
	{
		HostInfo info = new HostInfo(playerName, prestigeMode);
		info.multiplayerVersionNumber = multiplayerVersionNumber;
		// playerID must lie in 0 to 32, and a new entry replaces any earlier one with the same ID.
		networkPlayersInfo[playerID] = info;
	}
}
