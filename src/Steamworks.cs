using System;
using UnityEngine;

/// <summary>
/// Owns the Steam interface for the whole run (one object, kept across scenes): starts it (SteamInterface
/// stays null when Steam is not running or the build is not the Steam one), pumps its callbacks every frame,
/// and when it goes raises CleanupLibrary so its users can leave lobbies first, then shuts Steam down.
/// </summary>
public class Steamworks : MonoBehaviour
{
	public static ManagedSteam.Steam SteamInterface;

	public static event Action CleanupLibrary;

	static Steamworks instance;

	void Awake()
	{
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);

		if (GConst.SteamBuild)
		{
			SteamInterface = ManagedSteam.Steam.Initialize();
		}
	}

	void Update()
	{
		if (SteamInterface != null)
		{
			SteamInterface.Update();
		}
	}

	void OnApplicationQuit()
	{
		ShutDown();
	}

	void OnDestroy()
	{
		ShutDown();
	}

	void ShutDown()
	{
		if (instance != this)
		{
			return;
		}
		instance = null;

		if (CleanupLibrary != null)
		{
			CleanupLibrary();
		}
		if (SteamInterface != null)
		{
			SteamInterface.Shutdown();
			SteamInterface = null;
		}
	}
}
