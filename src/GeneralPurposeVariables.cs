/*
 * Process-wide static flags and values shared between scenes and network peers, plus a content
 * scale factor that is recomputed on every read. Any code can set or clear these fields, so what
 * each one means at a given moment depends on who last wrote it and when.
 */
using UnityEngine;
using ManagedSteam.SteamTypes;

public class GeneralPurposeVariables{
	public static bool OtherPlayerFinishedLoading = false;
	public static bool OtherPlayerFinishedActivating;

    public static bool skipToLevelSelectMenuInMainMenu;
    public static bool skipToPrestigeModeSelectInMainMenu;
    public static bool OtherPlayerResumedGame;
    public static bool OtherPlayerDied;
    public static bool OtherLevelSetupReady;

    static float contentScaleFactor;

	public static float ContentScaleFactor{
		get{
			if (ConditionalCompile.IsTablet){
                float aspectRatio = (float)Screen.width / (float)Screen.height;
                // On tablets the scale is the aspect ratio over 1.5, capped at 1: 1024x768 gives
                // 1.333/1.5 ≈ 0.89, while 1920x1080 gives 1.78/1.5, which is capped to 1.
                contentScaleFactor = aspectRatio/1.5f;
                contentScaleFactor = Mathf.Min(1, contentScaleFactor);
			}
			else
				contentScaleFactor = 1;

			return contentScaleFactor;
		}
	}

    public static bool MultiInvitation; //! Keeps track whether we are connecting via invitation.
    public static SteamID lobbyInviteId; //! This contains the inviter's steamId when invited to a lobby.

    public static string GCOpponentName;
    public static string STEAMopponentName;

    //ICloud (Metro)
    public static bool CanReceiveCloudUpdates;
    public static string[] beanstalkFriendNames;
    public static int[] beanstalkFriendScores;
    public static bool ReceivedUpdatesFromICloud;
}
