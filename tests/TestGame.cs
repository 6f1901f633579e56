using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// A fresh engine running one of the host's scenes, with its own data folder, driven by the host's
/// commands.
/// </summary>
public sealed class TestGame
{
	public readonly Player Player = new Player();
	public readonly string DataPath;

	public TestGame(string scene = Scenes.STAGE, string dataPath = null, int? seed = null)
	{
		DataPath = dataPath ?? Directory.CreateTempSubdirectory("digtest").FullName;
		Environment.SetEnvironmentVariable(Application.DATA_PATH_VARIABLE, DataPath);
		Player.Start(scene, seed);
	}

	public GameManager Game { get { return GameManager.Instance; } }
	public Digger Digger { get { return GameManager.Instance.CurrentDigger; } }
	public StrataTile Tile(int row, int col) { return GameManager.Instance.CurrentStrata.GetTile(row, col); }

	/// <summary>Runs host commands, one a line, and checks that no script threw.</summary>
	public string Run(params string[] commands)
	{
		string last = null;
		foreach(string command in commands)
			last = Player.Run(command);
		Assert.Empty(Engine.Errors);
		return last;
	}
}
