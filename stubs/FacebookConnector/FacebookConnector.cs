// Stand-in for the Facebook sign-in plug-in: never signed in; a login request is refused.
using UnityEngine;

public class FacebookConnector
{
	static FacebookConnector instance;
	public static FacebookConnector Instance { get { return instance ?? (instance = new FacebookConnector()); } }

	public bool UserLoggedIn { get { return false; } }
	public void init() { }
	public void LoginWithReadPermission() { Debug.Log("[Facebook] login not available"); }
}
