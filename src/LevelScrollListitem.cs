/*
 * Scroll list item that deactivates the GameObject of every star renderer on Awake, so all stars
 * start hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[AddComponentMenu("Game Specific/Buttons/Level Scroll List Item")]
[DisallowMultipleComponent]
public class LevelScrollListitem : ScrollListItem
{
	public MeshRenderer[] starMeshes;
	
	private void Awake()
	{
		foreach (MeshRenderer mesh in starMeshes)
		{
			mesh.gameObject.SetActive(false);
		}
	}
}
