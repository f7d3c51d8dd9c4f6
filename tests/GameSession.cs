using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Boots the game in-process through the host's boot code, on a save folder of the test's own.
public static class GameSession
{
	public static string NewFolder()
	{
		return Path.Combine(Path.GetTempPath(), "pet-test-" + Guid.NewGuid().ToString("N"));
	}

	public static void BootToBedroom(string folder)
	{
		GameHost.Boot(folder);
		Assert.True(GameHost.RunUntil(() => GameHost.InState<GameStateBedroom>() && GameHost.Screen().Count > 0), "the bedroom was not reached");
	}

	public static void Quit()
	{
		UnityHost.Quit();
		GameHost.Frames(2);
	}

	// What the game logs while the action runs.
	public static string Logged(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			action();
		}
		finally
		{
			Console.SetOut(console);
		}
		return log.ToString();
	}
}
