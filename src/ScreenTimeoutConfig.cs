/*
 * Static timeout hooks whose empty bodies make calls do nothing.
 */
using UnityEngine;

public class ScreenTimeoutConfig : MonoBehaviour
{
	public static void SetTimeout(int millisec )
    {
    }
    public static void RestoreTimeout()
    {
	}
}
