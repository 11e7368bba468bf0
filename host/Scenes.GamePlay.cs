// The "GamePlay" scene and the level scenes it loads additively.
using UnityEngine;

public static partial class Scenes
{
	static void BuildGamePlay()
	{
	}

	static void BuildLevel(string sceneName)
	{
	}
}
