// Stand-in for the cInput key-binding plug-in: named actions bound to keys or joystick axes, read through UnityEngine.Input.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class cInput
{
	// Inputs are KeyCode names ("LeftArrow", "Joystick1Button0") or joystick axis halves ("Joy1 Axis 1+"),
	// read as Input.GetAxisRaw("Joy1 Axis 1").
	static readonly Dictionary<string, string[]> keys = new Dictionary<string, string[]>();
	static readonly Dictionary<string, string[]> axes = new Dictionary<string, string[]>();

	public static bool allowDuplicates { get; set; }

	// Defines an action with its default inputs; a binding saved in the prefs by ChangeKey wins over them.
	public static void SetKey(string action, string primary, string secondary = null)
	{
		string saved = PlayerPrefs.GetString("cInput_" + action, null);
		keys[action] = saved != null ? saved.Split('|') : new string[] { primary, secondary ?? "" };
	}

	public static void ChangeKey(string action, string primary, string secondary)
	{
		keys[action] = new string[] { primary, secondary ?? "" };
		PlayerPrefs.SetString("cInput_" + action, primary + "|" + secondary);
	}

	public static void SetAxis(string axis, string negativeAction, string positiveAction, float sensitivity, float gravity)
	{
		axes[axis] = new string[] { negativeAction, positiveAction };
	}

	public static float GetAxis(string axis)
	{
		string[] a;
		return axes.TryGetValue(axis, out a) ? Strength(a[1]) - Strength(a[0]) : 0f;
	}

	public static bool GetKey(string action) { return Strength(action) > 0f; }
	public static bool GetButton(string action) { return GetKey(action); }
	// Released this frame (key bindings; the game binds its GetKeyUp actions to keys and buttons only).
	public static bool GetKeyUp(string action)
	{
		string[] b;
		if (!keys.TryGetValue(action, out b))
		{
			return false;
		}
		KeyCode k;
		return Enum.TryParse(b[0], out k) && UnityEngine.Input.GetKeyUp(k) || Enum.TryParse(b[1], out k) && UnityEngine.Input.GetKeyUp(k);
	}

	static float Strength(string action)
	{
		string[] b;
		if (!keys.TryGetValue(action, out b))
		{
			return 0f;
		}
		return Mathf.Max(Read(b[0]), Read(b[1]));
	}

	static float Read(string binding)
	{
		if (binding.StartsWith("Joy") && binding.Contains(" Axis "))
		{
			float v = UnityEngine.Input.GetAxisRaw(binding.Substring(0, binding.Length - 1));
			return Mathf.Clamp01(binding.EndsWith("-") ? -v : v);
		}
		KeyCode k;
		return Enum.TryParse(binding, out k) && UnityEngine.Input.GetKey(k) ? 1f : 0f;
	}
}
