// The Steam lobby stores its game type as 0 (versus) or 1 (coop) and reads it back as these two values.
public enum PlayMode
{
	MultiplayerVSSteam = 0,
	MultiplayerCOOPSteam = 1,
	NotSet,
	Unknown,
	SinglePlayer,
	MultiplayerVSLocal,
	MultiplayerCOOPLocal,
	MultiplayerVSOnline,
	MultiplayerCOOPOnline
}
