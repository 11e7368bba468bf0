using UnityEngine;

public class DebugMuffin
{
	public static void Log(object message)
	{
		Debug.Log(message);
	}

	public static void LogWarning(object message)
	{
		Debug.LogWarning(message);
	}

	public static void LogError(object message)
	{
		Debug.LogError(message);
	}

	// Play statistics (XP and time per level) are summed into prefs only in development builds.
	public static bool StatsDebugEnabled()
	{
#if USE_DEV_DEBUG
		return true;
#else
		return false;
#endif
	}
}
