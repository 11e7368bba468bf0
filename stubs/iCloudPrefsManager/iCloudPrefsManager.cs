// Stand-in for the iCloud prefs sync plug-in: no cloud, so nothing to copy or synchronize.
public static class iCloudPrefsManager
{
	public static void SetPlayerPrefs() { }
	public static void Synchronize() { }
}
