// Stand-in for the EPP encrypted-prefs plug-in: a plain store over PlayerPrefs, no encryption.
using UnityEngine;

public static class EPP
{
	public static int GetInt(string key, int defaultValue) { return PlayerPrefs.GetInt(key, defaultValue); }
	public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
}
