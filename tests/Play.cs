// Test helper: starts the program as the start command does, in a fresh data folder, and types
// commands into it.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
	public static List<string> log = new List<string>();

	// Starts the program on the given data folder (a new one when null) and returns the folder.
	public static string Start(string _dataDir = null)
	{
		_dataDir = _dataDir ?? Directory.CreateTempSubdirectory("game-test").FullName;
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", _dataDir);
		Engine.Reset();
		Engine.log = log.Add;
		log.Clear();
		// A new start of the program: these statics keep their first values only once per process.
		Game.isStartFromHome = true;
		Game.initPanel = MainMenuStageUI.PanelType.Home;
		Program.Start();
		return _dataDir;
	}

	public static void Do(params string[] _commands)
	{
		foreach (string c in _commands)
			Program.Run(c);
	}

	// Starts and waits until the menu's Home panel is in.
	public static string Menu(string _dataDir = null)
	{
		_dataDir = Start(_dataDir);
		Do("wait 3");
		return _dataDir;
	}

	public static string Text(string _path)
	{
		return Program.Find(_path).GetComponent<exSpriteFont>().text;
	}

	// The panel the menu or game shows now.
	public static string Panel(FSMBase _ui)
	{
		return _ui.stateMachine.current.panel.name;
	}

	public static void NoErrors()
	{
		Assert.DoesNotContain(log, l => l.StartsWith("Exception") || l.StartsWith("Error"));
	}
}
