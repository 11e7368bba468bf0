// Stand-in for NGUI's Localization. The project holds no NGUI language file, so Get(key) returns the key, as NGUI
// does for a key it lacks; the game's own TextMesh SetText then looks the key up in Resources/Languages.txt.
public static class Localization
{
	public static string Get(string key)
	{
		return key;
	}
}
