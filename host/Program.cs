/*
 * Command-line driver for the game: it reads --data and --fast, queues stdin lines from a
 * background thread, boots the game, then runs up to one command and one frame per loop until quit
 * or end of input.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string data = null;
		bool fast = false;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data" && i + 1 < args.Length)
				data = args[++i];
			else if (args[i] == "--fast")
				fast = true;
		}
		if (data == null)
		{
			Console.Error.WriteLine("usage: Host --data DIR [--fast]");
			return 2;
		}

		BlockingCollection<string> commands = new BlockingCollection<string>();
		Thread reader = new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null)
				commands.Add(line);
			commands.CompleteAdding();
		});
		// Background, so a pending Console.ReadLine does not keep the process alive after Main
		// returns.
		reader.IsBackground = true;
		reader.Start();

		GameHost.Boot(System.IO.Path.GetFullPath(data));
		bool running = true;
		while (running && !UnityHost.QuitRequested)
		{
			string command;
			// With --fast, game time passes only through frames between commands and `wait`.
			if (fast ? commands.TryTake(out command, Timeout.Infinite) : commands.TryTake(out command))
				running = GameHost.Command(command, Console.WriteLine);
			else if (fast || commands.IsCompleted)
				running = false;
			GameHost.Frames(1);
			// The integer 1000 / 60 is 16 ms, so this gives about 60 frames per real second.
			if (!fast)
				Thread.Sleep(1000 / 60);
		}
		UnityHost.Quit();
		return 0;
	}
}
