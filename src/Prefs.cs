// Keys of settings that are read in more than one place.
public class Prefs
{
	public const string CONTROLLER_SET = "CONTROLLER_SET";
	public const string SANTA_S_IN_A_HURRY = "SANTA_S_IN_A_HURRY";
}
