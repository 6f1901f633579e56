// The start: plays the part of the Unity player. It loads the game's first scene, runs the frame
// loop at a fixed step and takes a player's input as typed commands, one a line.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string scene = Scenes.OPENING;
		int? seed = null;
		TextReader input = Console.In;
		for(int i = 0; i < args.Length; i++)
		{
			if(args[i] == "--data" && i + 1 < args.Length)
				Environment.SetEnvironmentVariable(Application.DATA_PATH_VARIABLE, args[++i]);
			else if(args[i] == "--scene" && i + 1 < args.Length)
				scene = args[++i];
			else if(args[i] == "--seed" && i + 1 < args.Length)
				seed = int.Parse(args[++i]);
			else
				input = File.OpenText(args[i]);
		}

		Player player = new Player();
		player.Start(scene, seed);
		Console.WriteLine(player.Status());
		string line;
		while(!Engine.HasQuit && (line = input.ReadLine()) != null)
		{
			if(line.Trim() == "" || line.TrimStart().StartsWith("#"))
				continue;
			Console.WriteLine("> " + line.Trim());
			Console.WriteLine(player.Run(line));
		}
		if(!Engine.HasQuit)
			Application.Quit();
		return 0;
	}
}
