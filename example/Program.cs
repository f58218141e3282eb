using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: plays Unity's part. Builds the scene, starts the engine stand-in and reads one
/// command a line from standard input; the game's log prints as it comes. Player prefs are kept
/// in playerprefs.txt in the working directory. Optional arguments WIDTH HEIGHT choose the screen
/// (720x1280 without them).
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		Host.NewWorld();
		int width, height;
		if (args.Length > 1 && int.TryParse(args[0], out width) && int.TryParse(args[1], out height)) Host.SetScreen(width, height);
		Host.PrefsPath = Path.Combine(Directory.GetCurrentDirectory(), "playerprefs.txt");
		Host.LogLine += Console.WriteLine;
		Scene.Build();
		Host.Start();
		string line;
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit") {
			if (!Player.Run(line)) Console.WriteLine("? " + line.Trim() + " (wait SECONDS, swipe left|right|up|down, tap NAME|X Y, drag DX DY, key escape, answer yes|no, tilt X Y, show, quit)");
		}
	}
}
