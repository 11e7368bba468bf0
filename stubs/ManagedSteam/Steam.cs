// Stand-in for ManagedSteam's Steam interface object: the Steam user of this process and its callback pump.
using System;
using System.Collections.Generic;
using ManagedSteam.SteamTypes;

namespace ManagedSteam
{
	// Handlers of call results (the answer to one call) and of callbacks (things that happened).
	public delegate void ResultEvent<T>(T value, bool ioFailure);
	public delegate void CallbackEvent<T>(T value);

	public sealed class Steam
	{
		// Set by the host: this process's Steam user. With no persona name Steam is not running.
		public static string PersonaName;
		public static ulong UserId;
		// The loopback port where the first process keeps the Steam backend (hub) for the others.
		public static int HubPort = 27055;

		readonly Queue<Action> callbacks = new Queue<Action>();
		internal readonly SteamID Id;
		internal readonly string Name;

		public Matchmaking Matchmaking { get; private set; }
		public Networking Networking { get; private set; }
		public Friends Friends { get; private set; }
		public User User { get; private set; }
		public Stats Stats { get; private set; }

		Steam(string name, ulong id)
		{
			Name = name;
			Id = new SteamID(id);
			Matchmaking = new Matchmaking(this);
			Networking = new Networking(this);
			Friends = new Friends(this);
			User = new User(this);
			Stats = new Stats(this);
		}

		// The interface object, or null when Steam is not running.
		public static Steam Initialize()
		{
			if (PersonaName == null)
			{
				return null;
			}
			ulong id = UserId;
			if (id == 0)
			{
				uint h = 2166136261;
				foreach (char c in PersonaName)
				{
					h = (h ^ c) * 16777619;
				}
				id = 76561197960265728UL + h;
			}
			Steam steam = new Steam(PersonaName, id);
			SteamHub.Register(steam);
			return steam;
		}

		// Runs the callbacks and call results that have arrived; the caller pumps it once a frame.
		public void Update()
		{
			int n;
			lock (callbacks) n = callbacks.Count;
			while (n-- > 0)
			{
				Action a;
				lock (callbacks) a = callbacks.Dequeue();
				a();
			}
		}

		// Leaves this user's lobbies and signs the user out.
		public void Shutdown()
		{
			SteamHub.Unregister(this);
		}

		internal void Post(Action callback)
		{
			lock (callbacks) callbacks.Enqueue(callback);
		}
	}
}
