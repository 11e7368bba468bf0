// Support for the plug-in stand-ins (no plug-in of its own): runs their answers on a later frame, finds listeners.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class PluginFrames : MonoBehaviour
{
	static PluginFrames runner;
	static readonly List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();

	// Runs the action in the first frame after the current one, as a plug-in's callback would arrive.
	internal static void Later(Action action)
	{
		if (runner == null)
		{
			queue.Clear();
			GameObject go = new GameObject("PluginFrames");
			DontDestroyOnLoad(go);
			runner = go.AddComponent<PluginFrames>();
		}
		queue.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
	}

	void Update()
	{
		List<KeyValuePair<int, Action>> due = queue.FindAll(p => p.Key < Time.frameCount);
		queue.RemoveAll(p => p.Key < Time.frameCount);
		foreach (KeyValuePair<int, Action> p in due)
		{
			p.Value();
		}
	}

	// Live scripts implementing T (the plug-ins' listener interfaces).
	internal static List<T> Listeners<T>() where T : class
	{
		List<T> found = new List<T>();
		foreach (UnityEngine.Object o in FindObjectsOfType(typeof(MonoBehaviour)))
		{
			if (o is T)
			{
				found.Add(o as T);
			}
		}
		return found;
	}

	// Like a native plug-in's message to the scripts: SendMessage to every object holding a live script.
	internal static void Broadcast(string method, object arg)
	{
		HashSet<GameObject> seen = new HashSet<GameObject>();
		foreach (UnityEngine.Object o in FindObjectsOfType(typeof(MonoBehaviour)))
		{
			GameObject go = ((MonoBehaviour)o).gameObject;
			if (seen.Add(go))
			{
				go.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
