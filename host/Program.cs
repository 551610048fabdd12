// The start: does the engine player's part and no more. It loads the first scene (scene 0 of the
// list, or the one named on the command line), then runs the frame loop on the commands it reads, one
// a line, from standard input or from --script FILE (see Commands). At the end of the input it runs on,
// a frame every 1/30 s, until the game quits. --seed N makes the game's dice fall the same way each run.
using System;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string sScene = null;
		string sScript = null;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--script" && i + 1 < args.Length)
				sScript = args[++i];
			else if (args[i] == "--seed" && i + 1 < args.Length)
				UnityEngine.Random.seed = int.Parse(args[++i]);
			else if (args[i].StartsWith("--"))
			{
				Console.Error.WriteLine("usage: Host [SCENE] [--script FILE] [--seed N]");
				return 2;
			}
			else
				sScene = args[i];
		}
		if (sScene != null && Array.IndexOf(Scenes.Names, sScene) < 0)
		{
			Console.Error.WriteLine("no scene " + sScene + "; the scenes: " + string.Join(", ", Scenes.Names));
			return 2;
		}

		Scenes.Boot(sScene);
		using (TextReader input = sScript != null ? File.OpenText(sScript) : Console.In)
		{
			string sLine;
			while (!Player.QuitRequested && (sLine = input.ReadLine()) != null)
			{
				if (!Commands.Run(sLine, Console.Out))
					return 0;
			}
		}
		while (!Player.QuitRequested)
		{
			Player.Frame();
			Thread.Sleep((int)(Player.FrameStep * 1000f));
		}
		return 0;
	}
}
