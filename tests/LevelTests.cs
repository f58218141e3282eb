/*
 * Checks how a level is loaded from its tile and how the loaded pieces behave: what stands in
 * level 1 and what its counters show, the settings the pieces of levels 2 and 3 carry, and how
 * bounces are spent until the ball dies and a tap brings it back. Each test builds a fresh world
 * through the base class's Start and reaches the level through Play, which has already asserted
 * Game mode before any check here runs.
 */
using System.Linq;
using Holoville.HOTween.HOPath;
using Holoville.HOTween.HORot;
using Holoville.HOTween.HOScale;
using UnityEngine;
using Xunit;
using Modes = GameController.GameModes;

public class LevelTests : GameTest
{
	[Fact]
	public void TappingATileLoadsItsLevelWithBoundsCounterAndInfos()
	{
		// Start with no lines keeps the empty temporary prefs file, so only tile 1 is open.
		Start();
		Play(1);
		Assert.NotNull(Ball);
		Assert.Equal(new Vector2(0, -5), (Vector2)Ball.position);
		Assert.Equal(2, Pieces("Wall").Length);
		Assert.Equal(4, Pieces("Bound").Length);
		Assert.NotNull(Piece("TouchZone"));
		Assert.NotNull(Piece("Exit"));
		// The game's counter and the text over the ball must agree, both starting at 3 on level 1.
		Assert.Equal(3, Game.Bounces);
		Assert.Equal("LVL ID : 1.Level1", Singleton<FeedbackManager>.Instance.LevelInfos.text);
		Assert.Equal("3", Ball.GetComponent<BallBehaviour>().BouncerCounter.text);
		Assert.True(Game.RestartButton.activeSelf);
		// Positions[3] is the camera stop for play; the menus use indexes 0, 1, 2 and 5 in
		// MenuTests.
		Assert.True(CameraAt(Positions[3]));
		Assert.Equal(0.18f, Singleton<SoundManager>.Instance.MusicSources[0].volume, 2);
	}

	[Fact]
	public void EveryPieceIsBuiltFromItsLevelFile()
	{
		// Unlocked(2) opens tiles 2 and 3, which Play(2) and the later tap on tile 3 both need.
		Start(Unlocked(2));
		Play(2);
		Transform[] walls = Pieces("Wall");
		DifficultyParameters parameters = Singleton<DifficultyParameters>.Instance;
		// Walls are read in child order: wall 0 is destructible, wall 1 bouncy with a body of its
		// own, and wall 2 is turned by 45 degrees and scaled.
		Assert.Equal(parameters.DestructibleMat, walls[0].renderer.sharedMaterial);
		Assert.True(walls[0].GetComponent<PrefabParameters>().IsDestructible);
		Assert.Equal(parameters.BouncyMaterial, walls[1].collider2D.sharedMaterial);
		Assert.NotNull(walls[1].rigidbody2D);
		Assert.Equal(45, walls[2].eulerAngles.z, 1);
		Assert.Equal(new Vector3(2, 0.5f, 1), walls[2].localScale);
		Assert.Equal(2, Piece("BounceUp").GetComponent<PrefabParameters>().BouncesToAdd);
		Assert.Equal(5, Piece("Slower").GetComponent<PrefabParameters>().SlowRatio);

		// Escape leaves the level for the level menu, and the swipe up moves to the stack that
		// holds tile 3.
		Player.Key(KeyCode.Escape);
		Player.Swipe("up");
		Host.Run(1);
		Player.Tap("3");
		Host.Run(3);
		Transform container = Piece("ChildContainer");
		Assert.Equal(2, container.childCount);
		Assert.True(container.GetChild(1).GetComponent<PrefabParameters>().IsDestructible);
		Transform moving = Pieces("Wall").First(w => w.GetComponent<HOPath>() != null);
		Transform scaling = Pieces("Wall").First(w => w.GetComponent<HOScale>() != null);
		Assert.NotNull(container.GetComponent<HORot>());
		// Values taken before half a second of play, so each inequality below shows that the path,
		// scale or rotation tween is running.
		Vector3 position = moving.position, scale = scaling.localScale;
		float angle = container.eulerAngles.z;
		Host.Run(0.5f);
		Assert.NotEqual(position, moving.position);
		Assert.NotEqual(scale, scaling.localScale);
		Assert.NotEqual(angle, container.eulerAngles.z);
		Assert.NotNull(Piece("Portal").Find("PortalA").GetComponent<PortalBehaviour>().PairPortal);
	}

	[Fact]
	public void WallHitsSpendBouncesAndTheHitAtZeroKillsTheBall()
	{
		Start();
		Play(1);
		// A sideways drag of 6 launches the ball toward a wall.
		Player.Drag(6, 0);
		RunUntil(() => Game.launched, 1);
		Assert.False(Piece("TouchZone").gameObject.activeSelf);
		// The first wall hit takes the count from 3 to 2, and the sound, particles and camera
		// shake from that hit are checked here.
		RunUntil(() => Game.Bounces == 2);
		Assert.Equal(0.9f, Singleton<SoundManager>.Instance.SFXContainer.Cast<Transform>().Last().audio.pitch, 2);
		Assert.True(Singleton<FeedbackManager>.Instance.CollisionParticle.particleCount > 0);
		Assert.True(Logged("Sound: Bounce (SFXContainer)"));
		Assert.NotEqual(Vector2.zero, (Vector2)Camera.main.transform.position);
		Assert.Equal("2", Ball.GetComponent<BallBehaviour>().BouncerCounter.text);
		// Reaching zero leaves the ball alive; only the next hit may kill it, which the
		// four-second wait gives time for.
		RunUntil(() => Game.Bounces == 0);
		Assert.NotNull(Ball);
		RunUntil(() => Ball == null, 4);
		Assert.Equal(1, Save.NumberOfDeaths);
		// Rebounds reach 4: three hits that took the count from 3 to 0, plus the hit that killed
		// the ball.
		Assert.Equal(4, Save.NumberOfRebounds);
		Assert.True(Logged("Sound: Death (SFXContainer)"));

		// After the death a tap at screen centre respawns the ball with its full 3 bounces and
		// counts one retry.
		Player.TapAt(new Vector2(Screen.width / 2, Screen.height / 2));
		Host.Run(0.2f);
		Assert.NotNull(Ball);
		Assert.Equal(3, Game.Bounces);
		Assert.Equal(1, Singleton<EventManager>.Instance.NumberOfRetry);
	}
}
