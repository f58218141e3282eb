/*
 * Drives the menus from start-up: the camera glide onto the main menu, swipes and Escape between
 * the menus and out of a level, the scrolling and theme colour of the level grid, options and
 * their saving, the wipe on an old save version, stats, passes, swipe recognition and locked
 * tiles. Most tests begin with the base class's Start; calling Start again inside a test rebuilds
 * the world on the same prefs file, which is how these tests read back what was saved.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Modes = GameController.GameModes;

public class MenuTests : GameTest
{
	[Fact]
	public void StartUpGlidesDownToTheMainMenuWithTheLevelGridBuilt()
	{
		// The world is built by hand here, without Start's intro run, so the camera can be caught
		// at height 70 before it glides down.
		Host.NewWorld();
		Host.PrefsPath = Prefs;
		Scene.Build();
		Host.Start();
		Assert.Equal(70, Camera.main.transform.position.y, 1);
		Host.Run(3);

		Assert.Equal(Modes.MainMenu, Game.GameMode);
		Assert.True(CameraAt(Positions[1]));
		// Three levels sit in two stacks, and on empty prefs only the first tile is open.
		Assert.Equal(2, Selection.LevelContainer.childCount);
		Assert.Equal(new[] { "1", "2", "3" }, Selection.ListOfLevelButton.Select(b => b.Name.text));
		Assert.Equal(new[] { false, true, true }, Selection.ListOfLevelButton.Select(b => b.Locked));
		Colors[] themes = Singleton<ColorManager>.Instance.Colors;
		// Tile colours follow the themes: the first stack's tile takes theme 0's foreground, and
		// the second stack's first child takes theme 1's background.
		Assert.Equal(themes[0].Foreground, Selection.LevelButtonContainer.GetChild(0).renderer.material.color);
		Assert.Equal(themes[1].BackGround, Selection.LevelButtonContainer.GetChild(1).GetChild(0).renderer.material.color);
		AudioSource menuMusic = Singleton<SoundManager>.Instance.MusicContainer.audio;
		// The music is checked three more seconds later, once its volume has risen above 0.25.
		Host.Run(3);
		Assert.True(menuMusic.isPlaying);
		Assert.True(menuMusic.volume > 0.25f);
	}

	[Fact]
	public void SwipesMoveBetweenTheMenusAndEscapeGoesBackLeavesALevelAndQuits()
	{
		Start();
		// The three arrays run side by side: each swipe, the mode it must reach and the index of
		// the Positions entry the camera must stop at, e.g. "up" from the main menu reaches
		// Credits at Positions[5].
		var moves = new[] { "right", "left", "left", "right", "up", "down" };
		var reached = new[] { Modes.LevelMenu, Modes.MainMenu, Modes.OptionMenu, Modes.MainMenu, Modes.Credits, Modes.MainMenu };
		var at = new[] { 2, 1, 0, 1, 5, 1 };
		for (int i = 0; i < moves.Length; i++) {
			Player.Swipe(moves[i]);
			Host.Run(2);
			Assert.Equal(reached[i], Game.GameMode);
			Assert.True(CameraAt(Positions[at[i]]));
		}

		// No frames run between the swipe and Escape, so Escape must take the game back to the
		// main menu at once.
		Player.Swipe("left");
		Player.Key(KeyCode.Escape);
		Assert.Equal(Modes.MainMenu, Game.GameMode);

		Play(1);
		Player.Key(KeyCode.Escape);
		Assert.Equal(Modes.LevelMenu, Game.GameMode);
		// Leaving a level by Escape logs a report that names the level and its retry count, here
		// 0.
		Assert.True(Logged("Report: rage quit | level Level1 | retries 0"));

		// From the level menu, one Escape returns to the main menu and the next one asks to quit.
		Player.Key(KeyCode.Escape);
		Player.Key(KeyCode.Escape);
		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void LevelMenuScrollsStacksAndFadesTheTheme()
	{
		Start();
		// Right goes to the level menu and up scrolls the grid to the second stack at height 20,
		// switching to theme 1 and fading the camera background toward it.
		Player.Swipe("right");
		Player.Swipe("up");
		Host.Run(1);
		Assert.Equal(20, Selection.LevelContainer.localPosition.y, 2);
		Assert.Equal(1, Singleton<ColorManager>.Instance.CurrentThemeIndex);
		Color target = Singleton<ColorManager>.Instance.Colors[1].BackGround;
		Assert.True(Mathf.Abs(Camera.main.backgroundColor.r - target.r) < 0.01f);

		// A second swipe up keeps the grid at 20, since there is no third stack.
		Player.Swipe("up");
		Host.Run(1);
		Assert.Equal(20, Selection.LevelContainer.localPosition.y, 2);
		Player.Swipe("down");
		Host.Run(1);
		Assert.Equal(0, Selection.LevelContainer.localPosition.y, 2);

		// Tapping a tile of the second stack, child 1 of the tile container, scrolls up to it
		// rather than opening it.
		Player.TapAt(Camera.main.WorldToScreenPoint(Selection.LevelButtonContainer.GetChild(1).position));
		Host.Run(1);
		Assert.Equal(20, Selection.LevelContainer.localPosition.y, 2);
		Assert.Equal(1, Singleton<ColorManager>.Instance.CurrentThemeIndex);
	}

	[Fact]
	public void OptionsToggleTheirTextColourAndAreRestoredAtTheNextStart()
	{
		Start();
		Player.Swipe("left");
		Host.Run(2);
		OptionManager options = Singleton<OptionManager>.Instance;
		// Each of the six toggles is tapped once, so options that start on turn off and those that
		// start off turn on, as Sound and VSync show.
		foreach (string toggle in new[] { "Sound", "Music", "Voices", "VSync", "Gyro", "Hints" }) Player.Tap(toggle);
		Assert.Equal(options.Deactive, options.SoundText.color);
		Assert.Equal(options.Active, options.VSyncText.color);
		Assert.Equal("0", SavedPref("Option.Sound"));

		// Start with no lines reuses the same prefs file, so every flipped option must come back
		// from the save.
		Start();
		options = Singleton<OptionManager>.Instance;
		Assert.False(options.Soundbool || options.Musicbool || options.VoicesBool || options.HintBool);
		Assert.False(options.SoundContainer.activeSelf || options.MusicContainer.activeSelf || options.VoiceContainer.activeSelf);
		Assert.True(options.Vsyncbool && Singleton<CameraController>.Instance.VSync);
		Assert.Equal(0, QualitySettings.vSyncCount);
		Assert.True(Input.gyro.enabled);
		Assert.Equal(options.Deactive, options.HintText.color);
		Assert.Equal(options.Active, options.GyroText.color);

		Player.Swipe("left");
		Host.Run(2);
		// The AA toggle sets 8x anti-aliasing and asks to quit; the next start must read it back
		// as on.
		Player.Tap("AA");
		Host.Run(1);
		Assert.Equal(8, QualitySettings.antiAliasing);
		Assert.True(Host.QuitRequested);
		Start();
		Assert.True(Singleton<OptionManager>.Instance.AAbool);
	}

	[Fact]
	public void AnOldSaveVersionWipesAllPrefs()
	{
		// A save stamped version 1 is wiped: unlocked levels drop to 0, sound comes back on and
		// the version is written as 2, which is why Unlocked always writes version 2.
		Start(new[] { "Option.VERSION_NUMBER\t1", "Stats.UnlockedLevels\t2", "Option.Sound\t0" });
		Assert.Equal(0, Save.UnlockedLevels);
		Assert.True(Singleton<OptionManager>.Instance.Soundbool);
		Assert.Equal("2", SavedPref("Option.VERSION_NUMBER"));
	}

	[Fact]
	public void StatsAreCountedShownAndSavedEveryFiveSeconds()
	{
		Start();
		Play(1);
		Player.Drag(6, 0);
		// Waiting five seconds after the first rebound lets the periodic save write the counters
		// to the file.
		RunUntil(() => Save.NumberOfRebounds == 1);
		Host.Run(5);
		Assert.Equal("1", SavedPref("Stats.NumberOfRebounds"));
		Assert.Equal("3", SavedPref("Stats.NumberOfTaps"));
		Assert.StartsWith("1\n0\n3\n0", Save.StatText.text);
	}

	[Fact]
	public void APassIsSpentOnlyOnYesAndPassesStayWithinZeroToNine()
	{
		Start();
		// With no lines on file the player holds 3 passes, and refusing the dialog spends none and
		// unlocks nothing.
		Player.Tap("Pass");
		Assert.True(Logged("Dialog: Skip a Level ? | Would you like to use a Pass to unlock the next Level? (n°2) You have 3 Passes left."));
		Player.Answer(false);
		Assert.Equal(3, Save.Bypasses);
		Assert.Equal(0, Save.UnlockedLevels);

		Player.Tap("Pass");
		// Saying yes spends one pass, 3 to 2, and opens tile 2, and the new count is shown and
		// saved at once.
		Player.Answer(true);
		Assert.Equal(2, Save.Bypasses);
		Assert.Equal(1, Save.UnlockedLevels);
		Assert.False(Selection.ListOfLevelButton[1].Locked);
		Assert.Equal("x2", Save.BypassText.text);
		Assert.Equal("2", SavedPref("Stats.Bypasses"));
		Assert.True(Logged("Report: pass used | skipped level 1"));

		// With zero passes only a message appears, so there is no dialog for Answer to reply to.
		Start(Unlocked(0, "Stats.Bypasses\t0"));
		Player.Tap("Pass");
		Assert.True(Logged("Message: No Passes Left"));
		Assert.False(Player.Answer(true));
		// Twelve passes added to 0 stop at 9, and a saved 15 is also held at 9 when it is loaded.
		for (int i = 0; i < 12; i++) Save.AddPass();
		Assert.Equal(9, Save.Bypasses);

		Start(Unlocked(0, "Stats.Bypasses\t15"));
		Assert.Equal(9, Save.Bypasses);
	}

	[Fact]
	public void SwipesNeedTheToleranceFollowTheLongerAxisAndNotTheLaunchDrag()
	{
		Start();
		TouchManager touch = Singleton<TouchManager>.Instance;
		Camera cam = Camera.main;
		Vector3 centre = Positions[1].position;
		// Strokes are measured in world units around the main menu's camera stop: (3.5, 1), about
		// 3.64 long, makes no gesture, while strokes 5 long do.
		Player.Stroke(cam.WorldToScreenPoint(centre), cam.WorldToScreenPoint(centre + new Vector3(3.5f, 1)));
		Assert.Equal(TouchManager.Gestures.None, touch.CurrentGesture);
		// Here the vertical part is longer, so the gesture is SwipeDown, and the main menu does
		// not react to it.
		Player.Stroke(cam.WorldToScreenPoint(centre), cam.WorldToScreenPoint(centre + new Vector3(-3, -4)));
		Assert.Equal(Modes.MainMenu, Game.GameMode);
		Assert.Equal(TouchManager.Gestures.SwipeDown, touch.CurrentGesture);
		// Here the horizontal part is longer and points left, so the options menu opens.
		Player.Stroke(cam.WorldToScreenPoint(centre), cam.WorldToScreenPoint(centre + new Vector3(-4, 3)));
		Assert.Equal(Modes.OptionMenu, Game.GameMode);

		Start();
		Play(1);
		touch = Singleton<TouchManager>.Instance;
		// In a level the same drag launches the ball rather than being read as a swipe.
		Player.Drag(0, 10);
		Assert.Equal(TouchManager.Gestures.None, touch.CurrentGesture);
		RunUntil(() => Game.launched, 1);
	}

	[Fact]
	public void LockedTilesDoNothingAndTheRankingDropsDeactivatedLevels()
	{
		Start();
		// Levels are listed by file name in order, and on empty prefs the first stack is current.
		Assert.Equal(new[] { "Level1", "Level2", "Level3" }, Selection.Levels.Select(l => l._i.FileName));
		Assert.Equal(1, Selection.CurrentStack);
		Player.Swipe("right");
		Host.Run(1);
		// Tile 2 is locked, so tapping it leaves the game in the level menu with no ball.
		Player.Tap("2");
		Host.Run(2);
		Assert.Equal(Modes.LevelMenu, Game.GameMode);
		Assert.Null(Ball);

		// Two finished levels make the second stack current and turn the start button into
		// CONTINUE, which opens Level3.
		Start(Unlocked(2));
		Assert.Equal(2, Selection.CurrentStack);
		Assert.Equal("CONTINUE", Save.StartText.text);
		Player.Tap("Start");
		Host.Run(3);
		Assert.Equal("Level3", Singleton<LevelController>.Instance.LevelName);
		Assert.True(Logged("Sound: VoiceLetsGo (VoiceContainer)"));
	}
}
