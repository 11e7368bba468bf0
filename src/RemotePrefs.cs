using System.Collections.Generic;

// The other player's level unlocks ("LevelUnlocked<scene>" -> 1 unlocked, 0 locked) as the peer sent them.
// Kept for the running session only.
public class RemotePrefs
{
	static Dictionary<string, int> levelStatuses = new Dictionary<string, int>();

	public static void UpdateLevelStatus(string key, int status)
	{
		levelStatuses[key] = status;
	}

	public static int GetLevelStatus(string key)
	{
		int status;
		if (levelStatuses.TryGetValue(key, out status))
		{
			return status;
		}
		return 0;
	}
}
