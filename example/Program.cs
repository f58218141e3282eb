using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: plays Unity's part. Builds the scene, starts the engine stand-in and reads one
/// command a line from standard input; the game's log prints as it comes. Player prefs are kept
/// in playerprefs.txt in the working directory.
/// </summary>
public static class Program
{
	public static void Main()
	{
		Host.NewWorld();
		Host.PrefsPath = Path.Combine(Directory.GetCurrentDirectory(), "playerprefs.txt");
		Host.LogLine += Console.WriteLine;
		Scene.Build();
		Host.Start();
		string line;
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit") {
			if (!Player.Run(line)) Console.WriteLine("? " + line.Trim() + " (wait SECONDS, swipe left|right|up|down, tap NAME, drag DX DY, key escape, answer yes|no, show, quit)");
		}
	}
}
