// The game scenes (CasualGame, ArcadeGame) and the prefabs they pool.
using System;
using UnityEngine;

public static partial class Scenes
{
	static void RegisterGame()
	{
	}
}
