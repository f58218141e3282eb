using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the example does, on a prefs file of its own, and plays it through Player.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string Prefs = Path.GetTempFileName();

	protected static GameController Game { get { return Singleton<GameController>.Instance; } }
	protected static LevelSelectionManager Selection { get { return Singleton<LevelSelectionManager>.Instance; } }
	protected static SaveManager Save { get { return Singleton<SaveManager>.Instance; } }
	protected static Transform[] Positions { get { return Singleton<DifficultyParameters>.Instance.Positions; } }

	/// <summary>Saved prefs of a player who has finished the first levels.</summary>
	protected static string[] Unlocked(int levels, params string[] more)
	{
		return new[] { "Option.VERSION_NUMBER\t2", "Stats.UnlockedLevels\t" + levels }.Concat(more).ToArray();
	}

	/// <summary>Builds the scene and runs the intro; the prefs file is kept unless new lines are given.</summary>
	protected void Start(string[] savedPrefs = null, int width = 720, int height = 1280)
	{
		if (savedPrefs != null) File.WriteAllLines(Prefs, savedPrefs);
		Host.NewWorld();
		Host.SetScreen(width, height);
		Host.PrefsPath = Prefs;
		Scene.Build();
		Host.Start();
		Host.Run(3);
	}

	/// <summary>From the main menu: the level menu, the stack, the tile, and the loading.</summary>
	protected static void Play(int level)
	{
		Player.Swipe("right");
		if (level > 2) Player.Swipe("up");
		Host.Run(1);
		Assert.True(Player.Tap(level.ToString()));
		Host.Run(3);
		Assert.Equal(GameController.GameModes.Game, Game.GameMode);
	}

	protected static Transform Piece(string name) { return Singleton<LevelController>.Instance.transform.FindChild(name); }

	protected static Transform[] Pieces(string name)
	{
		return Singleton<LevelController>.Instance.transform.Cast<Transform>().Where(t => t.name == name).ToArray();
	}

	protected static Transform Ball { get { return Piece("Ball"); } }

	protected static bool Logged(string text) { return Host.Lines.Any(l => l.Contains(text)); }

	protected static bool CameraAt(Transform position) { return ((Vector2)Camera.main.transform.position - (Vector2)position.position).magnitude < 0.01f; }

	protected static void RunUntil(Func<bool> done, float seconds = 10)
	{
		for (int i = 0; i < seconds * 60 && !done(); i++) Host.Frame();
		Assert.True(done());
	}

	protected string SavedPref(string key)
	{
		return File.ReadAllLines(Prefs).Where(l => l.StartsWith(key + "\t")).Select(l => l.Substring(key.Length + 1)).FirstOrDefault();
	}

	public void Dispose() { File.Delete(Prefs); }
}
