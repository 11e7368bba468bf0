// Stand-in for NGUI's Localization: Get(key) looks the key up in Resources "Localization" (CSV: KEY,English,...), else returns the key.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Localization
{
	static Dictionary<string, string> table;

	public static string Get(string key)
	{
		if (table == null)
		{
			table = new Dictionary<string, string>();
			TextAsset asset = Resources.Load("Localization", typeof(TextAsset)) as TextAsset;
			if (asset != null && asset.text != null)
			{
				foreach (string line in asset.text.Split('\n'))
				{
					string[] cells = line.TrimEnd('\r').Split(',');
					if (cells.Length > 1 && cells[0] != "KEY")
					{
						table[cells[0]] = cells[1];
					}
				}
			}
		}
		string value;
		return table.TryGetValue(key, out value) ? value : key;
	}
}
