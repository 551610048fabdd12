using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays the game from the start (host/) with its own player data folder.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly StringWriter Output = new StringWriter();
	protected readonly string m_sUserData = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Directory.CreateDirectory(m_sUserData);
		Environment.SetEnvironmentVariable("GAME_USER_DATA", m_sUserData);
	}

	public virtual void Dispose()
	{
		Directory.Delete(m_sUserData, true);
	}

	/// <summary>Starts the program at the scene and runs the commands.</summary>
	protected void Start(string sScene, params string[] commands)
	{
		Scenes.Boot(sScene);
		Run(commands);
	}

	protected void Run(params string[] commands)
	{
		foreach (string sCommand in commands)
			Assert.True(Commands.Run(sCommand, Output));
		Assert.Empty(Player.Errors);
	}

	/// <summary>Runs the game, a step of fStep seconds at a time, until the screen shows the text.</summary>
	protected void WaitFor(string sText, float fStep = 0.5f)
	{
		string sWait = "wait " + fStep.ToString(System.Globalization.CultureInfo.InvariantCulture);
		for (int i = 0; i < 400 && !Screen.Contains(sText); i++)
			Run(sWait);
		Assert.Contains(sText, Screen);
	}

	protected static string Screen
	{
		get { return Commands.Show(); }
	}

	protected static GameSingleton Game
	{
		get { return GameSingleton.Instance; }
	}

	protected static MapInfo Profile
	{
		get { return GameSingleton.Instance.GetMapInfo(); }
	}
}
