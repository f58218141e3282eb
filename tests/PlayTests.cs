/*
 * Plays whole levels through the ball's physics: what each piece type does to the ball or to
 * itself, retries and hints, finishing levels up to the credits, music and sound options, where
 * the bounds sit for a given screen shape, and drawn extras such as shadows, dashed lines and the
 * frame counter. Shots are made with Player.Drag and each wait is bounded by RunUntil's time
 * limit; Retry resets the level between shots so each one starts from the loaded layout.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Modes = GameController.GameModes;

public class PlayTests : GameTest
{
	/// <summary>
	/// A swipe up during play restarts the level, and half a second lets the reset finish before
	/// the next drag.
	/// </summary>
	static void Retry()
	{
		Player.Swipe("up");
		Host.Run(0.5f);
	}

	[Fact]
	public void PiecesPushSlowBreakAndAddBounces()
	{
		Start(Unlocked(1));
		Play(2);
		EventManager events = Singleton<EventManager>.Instance;
		// On level 2, wall 0 is the destructible glass and wall 1 the box with its own body.
		Transform glass = Pieces("Wall")[0], box = Pieces("Wall")[1];

		// A shot to the right breaks the glass, and the hit takes the level's 2 bounces down to 1.
		Player.Drag(6, 0);
		RunUntil(() => !glass.gameObject.activeSelf, 2);
		Assert.True(events.DestructibleBool);
		Assert.Equal(1, Game.Bounces);
		Retry();

		// A shot to the left reaches the slower and stops the ball, and the level then restarts by
		// itself, bringing the retry count to 2 without a call to Retry.
		Player.Drag(-6, 0);
		RunUntil(() => Ball.rigidbody2D.velocity.sqrMagnitude == 0, 4);
		Assert.True(events.SlowerBool);
		Assert.True(Logged("STOP"));
		RunUntil(() => events.NumberOfRetry == 2, 3);

		Host.Run(0.5f);
		Player.Drag(0, -6);
		RunUntil(() => box.rigidbody2D.velocity.y < 0, 2);
		Retry();

		// Going up passes the BounceUp piece: 2 bounces plus its 2 make 4, and the piece is
		// hidden; the booster then drives the vertical speed above 5 and the level ends.
		Player.Drag(0, 8);
		RunUntil(() => Game.Bounces == 4, 2);
		Assert.False(Piece("BounceUp").gameObject.activeSelf);
		RunUntil(() => Ball.rigidbody2D.velocity.y > 5, 3);
		Assert.True(events.BoosterBool);
		RunUntil(() => Game.LevelFinished, 3);
	}

	[Fact]
	public void SpheresPushAndPullAndPortalsCarryTheBallToTheirPair()
	{
		Start(Unlocked(2));
		Play(3);
		EventManager events = Singleton<EventManager>.Instance;
		Player.Drag(6, 0);
		// The reject sphere must turn a rightward shot back to the left.
		RunUntil(() => events.RejectBool && Ball.rigidbody2D.velocity.x < 0, 3);
		Retry();
		Player.Drag(-6, 0);
		RunUntil(() => events.AttractBool, 3);
		Retry();
		// A steep shot to the right must end up past x = 2 and still moving up and to the right.
		Player.Drag(1, 10);
		RunUntil(() => Ball.position.x > 2 && Ball.rigidbody2D.velocity.y > 4, 3);
		Assert.True(Ball.rigidbody2D.velocity.x > 0);
		Retry();

		Player.Drag(0, 10);
		Transform exit = Piece("Portal").Find("PortalB").Find("BounceParticles");
		// Going straight up enters portal A and must come out at portal B's particle point still
		// moving up; a ball that is already gone also ends the wait.
		RunUntil(() => Ball == null || (Ball.position - exit.position).magnitude < 0.2f && Ball.rigidbody2D.velocity.y > 4, 3);
		Assert.Equal(5, Game.Bounces);
	}

	[Fact]
	public void RetryBringsTheLevelBackAsLoadedAndShowsHints()
	{
		Start(Unlocked(1));
		Play(2);
		Transform glass = Pieces("Wall")[0], box = Pieces("Wall")[1];
		Transform line = Piece("Hint");
		Player.Drag(6, 0);
		RunUntil(() => !glass.gameObject.activeSelf, 2);
		RunUntil(() => !Piece("TouchZone").gameObject.activeSelf, 1);
		// Retry must undo everything the shot changed: glass, touch zone, ball at its start (0,
		// -6), 2 bounces, a single ball, no trail and one counted retry.
		Retry();
		Assert.True(glass.gameObject.activeSelf);
		Assert.True(Piece("TouchZone").gameObject.activeSelf);
		Assert.Equal(new Vector2(0, -6), (Vector2)Ball.position);
		Assert.Equal(2, Game.Bounces);
		Assert.Equal(1, Pieces("Ball").Length);
		Assert.Empty(Pieces("TrailContainer"));
		Assert.Equal(1, Singleton<EventManager>.Instance.NumberOfRetry);
		Assert.True(Logged("Sound: VoiceTryAgain") || Logged("Sound: VoiceOnceMore"));

		// Pushing the box below -8.2 shows the hint at the ball's start while the hint line stays
		// off.
		Player.Drag(0, -6);
		RunUntil(() => box.position.y < -8.2f, 2);
		GameObject hint = Singleton<HintManager>.Instance.HintObject;
		RunUntil(() => hint.activeSelf, 1);
		Assert.Equal(new Vector2(0, -6), (Vector2)hint.transform.position);
		Assert.False(line.GetComponent<LineRenderer>().enabled);
		// Restart hides the hint and puts the box back at (0, -8) at rest.
		Player.Tap("Restart");
		Host.Run(0.5f);
		Assert.False(hint.activeSelf);
		Assert.Equal(new Vector2(0, -8), (Vector2)box.position);
		Assert.Equal(Vector2.zero, box.rigidbody2D.velocity);

		// This is the third retry (one swipe and two taps on Restart), and only now is the hint
		// line drawn.
		Player.Tap("Restart");
		Host.Run(0.1f);
		Assert.True(line.GetComponent<LineRenderer>().enabled);

		// With hints off in the prefs, three restarts leave the line hidden.
		Start(Unlocked(1, "Option.Hints\t0"));
		Play(2);
		for (int i = 0; i < 3; i++) Player.Tap("Restart");
		Host.Run(0.1f);
		Assert.Equal(3, Singleton<EventManager>.Instance.NumberOfRetry);
		Assert.False(Piece("Hint").GetComponent<LineRenderer>().enabled);
	}

	[Fact]
	public void FinishingALevelSavesItShowsItAndLoadsTheNext()
	{
		Start();
		Play(1);
		// Finishing level 1 raises and saves the unlocked count, hides Restart and opens tile 2.
		Player.Drag(0, 10);
		RunUntil(() => Game.LevelFinished, 4);
		Assert.Equal(1, Save.UnlockedLevels);
		Assert.Equal("1", SavedPref("Stats.UnlockedLevels"));
		Assert.False(Game.RestartButton.activeSelf);
		Assert.False(Selection.ListOfLevelButton[1].Locked);
		// The camera then moves past x = 40 to the screen that names the finished level, before
		// Level2 loads with its 2 bounces.
		RunUntil(() => Camera.main.transform.position.x > 40, 6);
		Assert.Equal("Level1", Singleton<NextLevelManager>.Instance.Level.text);
		Assert.True(Logged("Report: level finished | level Level1 | retries 0"));
		RunUntil(() => Game.GameMode == Modes.Game, 6);
		Assert.Equal("Level2", Singleton<LevelController>.Instance.LevelName);
		Assert.Equal(2, Game.Bounces);
		Assert.True(Game.RestartButton.activeSelf);
	}

	[Fact]
	public void TheLastLevelEndsOnTheCreditsAndReplayingAnEarlierLevelKeepsProgress()
	{
		Start(Unlocked(2));
		Play(3);
		Player.Drag(0, 10);
		// Finishing the last level goes through EndGame and the end music to the end credits at
		// Positions[5].
		RunUntil(() => Game.GameMode == Modes.EndGame, 8);
		RunUntil(() => Singleton<SoundManager>.Instance.EndMusic.isPlaying, 3);
		RunUntil(() => Game.GameMode == Modes.EndGameCredits, 10);
		Host.Run(2);
		Assert.True(CameraAt(Positions[5]));
		Assert.Equal(3, Save.UnlockedLevels);

		Player.Swipe("down");
		Host.Run(1);
		// Replaying level 1 afterwards must leave the unlocked count at 3 instead of lowering it.
		Play(1);
		Player.Drag(0, 10);
		RunUntil(() => Game.LevelFinished, 4);
		Assert.Equal(3, Save.UnlockedLevels);
	}

	[Fact]
	public void MenuMusicFadesInGameAndOptionsSilenceEffectsAndVoices()
	{
		Start();
		AudioSource menuMusic = Singleton<SoundManager>.Instance.MusicContainer.audio;
		Host.Run(3);
		// After six seconds of menus the music has settled at 0.3, and four seconds after a tile
		// is tapped it has faded below 0.02.
		Assert.Equal(0.3f, menuMusic.volume, 2);
		Player.Swipe("right");
		Assert.True(Logged("Sound: VoiceChooseLevel (VoiceContainer)"));
		Host.Run(1);
		Player.Tap("1");
		Host.Run(4);
		Assert.True(menuMusic.volume < 0.02f);

		// With sound and voices off in the prefs, a wall hit must write no line for either
		// container.
		Start(Unlocked(0, "Option.Sound\t0", "Option.Voices\t0"));
		Play(1);
		Player.Drag(6, 0);
		RunUntil(() => Game.Bounces == 2);
		Host.Run(0.1f);
		Assert.False(Logged("(SFXContainer)"));
		Assert.False(Logged("(VoiceContainer)"));
	}

	[Fact]
	public void WideScreensShowTheSideBoundsOfATwoByThreePlayArea()
	{
		// At 1536x2048 the ratio is 0.75, wider than 2:3, so the side bounds are drawn and the
		// right one sits at 8 × 2/3 + 1 ≈ 6.33.
		Start(null, 1536, 2048);
		Play(1);
		Transform[] bounds = Pieces("Bound");
		Assert.Equal(1, Singleton<DifficultyParameters>.Instance.BoundMat.color.a);
		Assert.Equal(new[] { false, false, true, true }, bounds.Select(b => b.renderer.enabled));
		Assert.Equal(8 * 2f / 3 + 1, bounds[3].position.x, 2);

		// At the default 720x1280 the ratio is 0.5625, the bounds are fully transparent and the
		// right one sits at 8 × 0.5625 + 1 = 5.5.
		Start();
		Play(1);
		Assert.Equal(0, Singleton<DifficultyParameters>.Instance.BoundMat.color.a);
		Assert.Equal(8 * 0.5625f + 1, Pieces("Bound")[3].position.x, 2);
	}

	[Fact]
	public void ShadowsDashedLinesParticlesAndFrameRateAreDrawn()
	{
		Start(Unlocked(1));
		ParticleSystem menuParticles = GameObject.Find("MenuParticles").particleSystem;
		Assert.True(menuParticles.enableEmission);
		Play(2);
		// Menu particles stop in play, and the frame counter must read between 55 and 61.
		Assert.False(menuParticles.enableEmission);
		Assert.InRange(int.Parse(GameObject.Find("FPSTEXT").GetComponent<TextMesh>().text), 55, 61);
		Assert.Equal(5, Pieces("Wall")[2].Find("Line").GetComponent<LineRenderer>().positions.Count);

		Transform poly = Piece("PolyWall");
		Assert.Equal(1, poly.childCount);
		// The shadow is a four-vertex mesh whose vertex 1 is vertex 0 pushed away from the ball
		// three times as far, e.g. corner (-4, 2) with the ball at (0, -6) gives (-12, 18).
		Mesh shadow = poly.GetChild(0).GetComponent<MeshFilter>().mesh;
		Assert.Equal(4, shadow.vertices.Length);
		Assert.NotEqual(shadow.vertices[0], shadow.vertices[1]);
		Matrix4x4 toWorld = poly.GetChild(0).localToWorldMatrix;
		Vector3 corner = toWorld.MultiplyPoint(shadow.vertices[0]);
		Assert.True(corner == new Vector3(-4, 2) || corner == new Vector3(-2, 2));
		Assert.True(toWorld.MultiplyPoint(shadow.vertices[1]) == (corner - Ball.position) * 3 + Ball.position);
		// After one frame the old mesh compares equal to null, so the shadow mesh is replaced from
		// frame to frame.
		Host.Frame();
		Assert.True(shadow == null);
		// After a tap at that screen point the shadow child is gone at once and is back within 0.1
		// seconds.
		Player.TapAt(new Vector2(Screen.width * 0.15f, Screen.height * 0.17f));
		Assert.Equal(0, poly.childCount);
		Host.Run(0.1f);
		Assert.Equal(1, poly.childCount);
	}
}
