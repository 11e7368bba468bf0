// The "MainMenu" scene.
using UnityEngine;

public static partial class Scenes
{
	static void BuildMainMenu()
	{
	}
}
