// Stand-in for the China Mobile billing plug-in: a billing request answers "FAILED <id>" through OnAndroidCB unless a test sets Paid.
using UnityEngine;

public class CmBillingAndroid
{
	// Set only by tests: billing then answers "PURCHASED <id>".
	public static bool Paid;

	static CmBillingAndroid instance;
	public static CmBillingAndroid Instance { get { return instance ?? (instance = new CmBillingAndroid()); } }

	public void InitializeApp(string appName, string company, string telephone) { }
	public bool IsMusicEnabled() { return true; }
	public void MoreGames() { }

	// The exit dialog, confirmed.
	public void ExitWithUI() { Application.Quit(); }

	// The answer reaches the scripts as the native side's message "OnAndroidCB" on a later frame.
	public void RunBillingView(bool repeated, bool useSms, string productId)
	{
		string answer = (Paid ? "PURCHASED " : "FAILED ") + productId;
		PluginFrames.Later(() => PluginFrames.Broadcast("OnAndroidCB", answer));
	}
}
