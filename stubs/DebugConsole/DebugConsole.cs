// Stand-in for the on-screen DebugConsole plug-in: its lines go to Debug.Log.
using UnityEngine;

public static class DebugConsole
{
	public static void Log(string message) { Debug.Log(message); }
	public static void LogRenrania(string message) { Debug.Log(message); }
}
