using UnityEngine;

/// <summary>
/// Loader of the downloadable level bundle; Download is the bundle's request, shared with the main menu
/// that checks it.
/// </summary>
public class LoadAssetBundles : MonoBehaviour
{
	public static WWW Download;
}
