/*
 * Build sets up the shared materials first, because BuildMenus, Piece, Prefabs and Portals read
 * them from the static fields. It then places one empty marker per menu spot and adds the managers
 * with the fields they read. Every button is a TextMesh with a collider and a ButtonBehaviour that
 * sends a message name to a target object. Objects passed to Host.Prefab serve as templates rather
 * than live pieces. Build must run before Host.Start, as Program does.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds the scene as the Unity scene holds it: the managers with their fields set, the camera,
/// the menus' texts and buttons, blank placeholder clips and materials, and the prefabs of every
/// piece the level files name. Menus sit at DifficultyParameters.Positions: 0 options, 1 main
/// menu, 2 level menu, 3 the game, 4 the next-level screen, 5 credits, 6 the end.
/// </summary>
public static class Scene
{
	/// <summary>
	/// Index i here is index i of DifficultyParameters.Positions. The camera starts at Spots[1],
	/// and the option and menu buttons are laid out as offsets from these points.
	/// </summary>
	static readonly Vector2[] Spots = { new Vector2(-20, 40), new Vector2(0, 40), new Vector2(20, 40), new Vector2(0, 0), new Vector2(45, 0), new Vector2(0, 60), new Vector2(0, 80) };
	/// <summary>
	/// Handed only to OptionManager as its two text colours.
	/// </summary>
	static readonly Color Active = Color.white, Deactive = new Color(0.4f, 0.4f, 0.4f);

	/// <summary>
	/// Null until Build assigns them, so Piece and Prefabs give a null material if called first.
	/// Build calls Prefabs last for that reason.
	/// </summary>
	static Material wallMat, halfMat, boundMat, destructibleMat;
	static PhysicsMaterial2D bouncy;

	public static void Build()
	{
		Application.targetFrameRate = 60;
		wallMat = new Material("Wall");
		halfMat = new Material("Half") { color = new Color(1, 1, 1, 0.5f) };
		boundMat = new Material("Bound");
		destructibleMat = new Material("Glass");
		bouncy = new PhysicsMaterial2D("Bouncy") { bounciness = 1 };

		var positions = new Transform[Spots.Length];
		// Markers are named Position0 to Position6, so each name carries its index.
		for (int i = 0; i < Spots.Length; i++) positions[i] = Make("Position" + i, Spots[i]).transform;

		var managers = new GameObject("Managers");
		managers.AddComponent<TouchManager>();
		var game = new GameObject("Game");
		// With the Game object as its target, a tap on RETRY sends "Retry" to the GameController
		// beside it. The button stays hidden until TransitionManager's loading turns it on.
		game.AddComponent<GameController>().RestartButton = Button("Restart", "RETRY", new Vector2(3.3f, 7.3f), game, "Retry").gameObject;
		game.GetComponent<GameController>().RestartButton.SetActive(false);
		game.GetComponent<GameController>().NextLevelMenu = positions[4];
		// Player.Drag and Show look for the ball as a child named "Ball" of this object.
		game.AddComponent<LevelController>();

		var cameraObject = Make("Main Camera", Spots[1]);
		cameraObject.tag = "MainCamera";
		var camera = cameraObject.AddComponent<Camera>();
		// An orthographic size of 8 shows 16 world units of height. At the default 720x1280 the
		// aspect is 0.5625, so the view is 9 units wide, x from -4.5 to 4.5 around the camera. The
		// texts at x = -3.5 and 3.3 fit inside that.
		camera.orthographicSize = 8;
		var cameraController = cameraObject.AddComponent<CameraController>();
		cameraController.FirstPos = positions[1];
		cameraController.FirstGameMode = GameController.GameModes.None;
		// The curve falls straight from 1 at time 0 to 0 at time 1.
		cameraController.RumbleIntensityCurve = AnimationCurve.Linear(0, 1, 1, 0);

		var difficulty = managers.AddComponent<DifficultyParameters>();
		difficulty.Positions = positions;
		difficulty.BouncyMaterial = bouncy;
		difficulty.DestructibleMat = destructibleMat;
		difficulty.WallMat = wallMat;
		difficulty.HalfMat = halfMat;
		difficulty.BoundMat = boundMat;

		var colors = managers.AddComponent<ColorManager>();
		// These are the very Material objects the pieces' renderers share, so a colour set on them
		// shows on every such piece.
		colors.Mats = new[] { wallMat, halfMat };
		colors.BGMats = new[] { boundMat };
		colors.Parts = new Material("Particles");
		colors.Cam = camera;
		// Theme's first three arguments are the background's red, green and blue, and the last
		// three the foreground's.
		colors.Colors = new[] { Theme(0.1f, 0.1f, 0.2f, 1, 0.8f, 0.3f), Theme(0.2f, 0.05f, 0.1f, 0.3f, 0.9f, 1), Theme(0.05f, 0.15f, 0.05f, 1, 1, 1) };

		BuildSound(managers, game);
		BuildMenus(managers, positions);

		var feedback = managers.AddComponent<FeedbackManager>();
		feedback.BounceCounter = Text("BounceCounter", "", Vector2.zero);
		feedback.LevelInfos = Text("LevelInfos", "", new Vector2(-1, 7.3f));
		feedback.CollisionParticle = Make("CollisionParticle", Vector2.zero).AddComponent<ParticleSystem>();
		feedback.EndParticles = Make("EndParticles", Vector2.zero).AddComponent<ParticleSystem>();

		var next = managers.AddComponent<NextLevelManager>();
		// The level line sits 2 units above the score at the next-level spot.
		next.Level = Text("FinishedLevel", "", Spots[4] + new Vector2(0, 2));
		next.Score = Text("FinishedScore", "", Spots[4]);
		// Leaving the next-level screen goes to positions[3], the game spot.
		next.ToGo = positions[3];

		managers.AddComponent<PathManager>();
		var hints = managers.AddComponent<HintManager>();
		hints.HintObject = Text("RetryHint", "SWIPE UP TO RETRY", Vector2.zero).gameObject;
		// Hidden from the start. HintManager.Display moves it and turns it on.
		hints.HintObject.SetActive(false);
		managers.AddComponent<EventManager>();
		managers.AddComponent<TransitionManager>();
		var shadows = managers.AddComponent<DynamicShadows>();
		shadows.ShadowSize = 3;
		shadows.Material = new Material("Shadow");
		var particles = Make("MenuParticles", Spots[1]);
		particles.AddComponent<ParticleSystem>();
		particles.AddComponent<ParticleController>().Mode = GameController.GameModes.MainMenu;
		Text("FPSTEXT", "", new Vector2(-3.5f, 7.3f));
		// Called last so that wallMat and the other materials already exist when the pieces take
		// them.
		managers.AddComponent<PrefabsCollection>().listOfPrefabs = Prefabs();
	}

	static Colors Theme(float br, float bg, float bb, float fr, float fg, float fb)
	{
		// The three-argument Color constructor gives an alpha of 1.
		return new Colors { BackGround = new Color(br, bg, bb), Foreground = new Color(fr, fg, fb) };
	}

	static GameObject Make(string name, Vector2 position, Transform parent = null)
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		// transform.position is in world space. A child therefore lands at this exact point
		// whatever its parent is, which is why Portals passes world points.
		go.transform.position = position;
		return go;
	}

	static TextMesh Text(string name, string text, Vector2 position, Transform parent = null)
	{
		var mesh = Make(name, position, parent).AddComponent<TextMesh>();
		mesh.text = text;
		return mesh;
	}

	static TextMesh Button(string name, string text, Vector2 position, GameObject target, string method)
	{
		TextMesh mesh = Text(name, text, position);
		// ButtonBehaviour reacts through OnMouseUpAsButton, which needs this collider. Its 2.5 by
		// 0.8 units is the tap area around the text.
		mesh.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(2.5f, 0.8f);
		var button = mesh.gameObject.AddComponent<ButtonBehaviour>();
		button.Target = target;
		button.Method = method;
		return mesh;
	}

	/// <summary>
	/// Each clip is one second long and known only by its name.
	/// </summary>
	static AudioClip[] Clips(params string[] names) { return names.Select(n => new AudioClip(n, 1)).ToArray(); }

	static void BuildSound(GameObject managers, GameObject game)
	{
		var sound = managers.AddComponent<SoundManager>();
		var source = new GameObject("AudioSource");
		source.AddComponent<AudioSource>();
		sound.AudioSourcePrefab = Host.Prefab(source);
		sound.AudioArray = Clips("MenuStart", "Select", "Click", "Whoosh", "Bounce", "Death", "Pop", "FinalfxA", "FinalfxB");
		sound.VoiceArray = Clips("VoiceLetsGo", "VoiceChooseLevel", "VoiceTryAgain", "VoiceOnceMore", "VoiceWellDone", "VoiceGreat", "VoiceNice");
		sound.MusicArray = Clips("Drums", "Bass", "Pads", "Lead");
		sound.musicBoardText = Resources.Load("MusicBoard") as TextAsset;
		var music = new GameObject("MusicContainer");
		music.AddComponent<AudioSource>().clip = new AudioClip("MenuMusic", 60);
		music.audio.loop = true;
		// The music loops and starts silent.
		music.audio.volume = 0;
		sound.MusicContainer = music.transform;
		sound.SFXContainer = new GameObject("SFXContainer").transform;
		sound.VoiceContainer = new GameObject("VoiceContainer").transform;
		var end = new GameObject("EndMusicContainer");
		sound.EndMusic = end.AddComponent<AudioSource>();
		sound.EndMusic.clip = new AudioClip("EndMusic", 60);
		sound.EndMusic.volume = 0;

		var options = managers.AddComponent<OptionManager>();
		options.SoundContainer = sound.SFXContainer.gameObject;
		options.MusicContainer = music;
		options.EndMusicContainer = end;
		options.VoiceContainer = sound.VoiceContainer.gameObject;
		options.Active = Active;
		options.Deactive = Deactive;
		Vector2 at = Spots[0];
		// The seven option buttons go down one unit apart, from Spots[0]+(0,4) to Spots[0]+(0,-2),
		// which is (-20,44) to (-20,38). They target managers, where the OptionManager receiving
		// the messages sits.
		options.SoundText = Button("Sound", "SOUND", at + new Vector2(0, 4), managers, "OnSound");
		options.MusicText = Button("Music", "MUSIC", at + new Vector2(0, 3), managers, "OnMusic");
		options.VoicesText = Button("Voices", "VOICES", at + new Vector2(0, 2), managers, "OnVoices");
		options.VSyncText = Button("VSync", "VSYNC", at + new Vector2(0, 1), managers, "OnVSync");
		options.GyroText = Button("Gyro", "GYRO", at, managers, "OnGyro");
		options.HintText = Button("Hints", "HINTS", at + new Vector2(0, -1), managers, "OnHint");
		options.AAText = Button("AA", "ANTIALIASING", at + new Vector2(0, -2), managers, "OnAA");
	}

	static void BuildMenus(GameObject managers, Transform[] positions)
	{
		var save = managers.AddComponent<SaveManager>();
		save.StartText = Button("Start", "START", Spots[1] + new Vector2(0, 1), managers, "Continue");
		// Its text starts empty and lies 2.5 units below START.
		save.BypassText = Button("Pass", "", Spots[1] + new Vector2(0, -1.5f), managers, "OnBypass");
		save.StatText = Text("Stats", "", Spots[0] + new Vector2(0, -4));
		Text("Credits", "A GAME ABOUT BOUNCES", Spots[5]);
		Text("TheEnd", "THE END", Spots[6]);

		var selection = managers.AddComponent<LevelSelectionManager>();
		selection.Container = Make("LevelMenu", Spots[2]);
		selection.LevelContainer = Make("LevelContainer", Spots[2], selection.Container.transform).transform;
		// The stack buttons sit 3.8 units to the right of the level container, and both are
		// children of LevelMenu.
		selection.LevelButtonContainer = Make("StackButtons", Spots[2] + new Vector2(3.8f, 0), selection.Container.transform).transform;
		selection.ToGo = positions[3];
		selection.Space = 3;

		var tile = Make("Level", Vector2.zero);
		tile.AddComponent<MeshRenderer>().sharedMaterial = halfMat;
		tile.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
		var level = tile.AddComponent<LevelButton>();
		// Player.Tap and Show find level tiles by this Name text.
		level.Name = Text("Name", "", Vector2.zero, tile.transform);
		level.Score = Text("Score", "", new Vector2(0, -0.6f), tile.transform);
		// With no Target set, "Go" is sent to the tile's own object.
		tile.AddComponent<ButtonBehaviour>().Method = "Go";
		selection.LevelPrefab = Host.Prefab(tile);

		var stack = Make("StackButton", Vector2.zero);
		stack.AddComponent<MeshRenderer>().sharedMaterial = wallMat;
		stack.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
		// Name is left unset, so Player.Tap and Show skip stack buttons, since both require Name
		// to be non-null.
		stack.AddComponent<LevelButton>();
		stack.AddComponent<ButtonBehaviour>().Method = "LevelButtonGo";
		Make("Background", Vector2.zero, stack.transform).AddComponent<MeshRenderer>().sharedMaterial = wallMat;
		selection.LevelButtonPrefab = Host.Prefab(stack);
	}

	/// <summary>A level piece: its tag and layer, a renderer, and the parameters every piece holds.</summary>
	static GameObject Piece<T>(string name, string tag, int layer = 0, bool trigger = false) where T : Collider2D
	{
		var go = new GameObject(name) { tag = tag, layer = layer };
		go.AddComponent<MeshRenderer>().sharedMaterial = wallMat;
		// Trigger pieces report the ball passing through rather than colliding with it.
		go.AddComponent<T>().isTrigger = trigger;
		// Every piece gets PrefabParameters, which stores the start position that
		// LevelSelectionManager.ResetPiece restores.
		go.AddComponent<PrefabParameters>();
		return go;
	}

	static List<GameObject> Prefabs()
	{
		var ball = Piece<CircleCollider2D>("Ball", "Ball", 8);
		// The ball uses the same bounciness-1 material as pieces that AddRBAndSet makes physical.
		ball.collider2D.sharedMaterial = bouncy;
		ball.AddComponent<Rigidbody2D>();
		ball.AddComponent<Animator>();
		var ballBehaviour = ball.AddComponent<BallBehaviour>();
		ballBehaviour.BouncerCounter = Text("BouncerCounter", "", Vector2.zero, ball.transform);
		// Under a level, ResetPiece destroys any direct child named TrailContainer or Ball before
		// a retry.
		ballBehaviour.TrailContainer = Make("TrailContainer", Vector2.zero, ball.transform).transform;
		ballBehaviour.TrailContainer.gameObject.AddComponent<TrailRenderer>();

		var exit = Piece<CircleCollider2D>("Exit", "Exit", 0, true);
		Make("Center", Vector2.zero, exit.transform);

		var wall = Piece<BoxCollider2D>("Wall", "Wall", 9);
		var line = Make("Line", Vector2.zero, wall.transform);
		line.AddComponent<LineRenderer>().sharedMaterial = new Material("Dashes");
		line.AddComponent<LineBehaviour>().Target = wall.transform;

		var bound = Piece<BoxCollider2D>("Bound", "Wall", 9);
		((BoxCollider2D)bound.collider2D).size = new Vector2(2, 2);
		bound.renderer.sharedMaterial = boundMat;

		// Hint is built without Piece, so it has no MeshRenderer. Player.Show lists its
		// LineRenderer only while that renderer is enabled and its material's alpha is above
		// 0.001.
		var hint = new GameObject("Hint") { tag = "Hint" };
		hint.AddComponent<CircleCollider2D>().isTrigger = true;
		hint.AddComponent<LineRenderer>().sharedMaterial = new Material("HintLine");
		hint.AddComponent<PrefabParameters>();
		var hintLine = hint.AddComponent<Hint>();
		hintLine.DisplayDist = 14;

		// ResetPiece also walks this container's children, so pieces nested here are reset too.
		var children = new GameObject("ChildContainer");
		children.AddComponent<PrefabParameters>();

		var list = new List<GameObject> {
			ball, exit, wall, bound, hint, children, Portals(),
			Piece<CircleCollider2D>("TouchZone", "TouchZone", 0, true),
			Piece<PolygonCollider2D>("PolyWall", "Wall", 9),
			Piece<CircleCollider2D>("BounceUp", "BounceUp", 0, true),
			Piece<BoxCollider2D>("Booster", "Booster", 0, true),
			Piece<CircleCollider2D>("SphereAttract", "Booster", 0, true),
			Piece<CircleCollider2D>("SphereReject", "Booster", 0, true),
			Piece<BoxCollider2D>("Slower", "Slower", 0, true),
		};
		// The same list becomes PrefabsCollection.listOfPrefabs, where level files look pieces up
		// by name.
		foreach (var prefab in list) Host.Prefab(prefab);
		return list;
	}

	/// <summary>A pair of portals: each one's trigger child, its Wind (where the ball goes in and
	/// comes out) and its BounceParticles (where the ball leaves, along the portal's right).</summary>
	static GameObject Portals()
	{
		var root = new GameObject("Portal");
		root.AddComponent<PrefabParameters>();
		var pair = new PortalBehaviour[2];
		for (int i = 0; i < 2; i++) {
			var portal = Make(i == 0 ? "PortalA" : "PortalB", i == 0 ? new Vector2(0, -2.5f) : new Vector2(3, 2.5f), root.transform);
			// The root sits at the origin, so PortalA is at (0,-2.5) turned -90 degrees and
			// PortalB is at (3,2.5) turned 90 degrees.
			portal.transform.rotation = Quaternion.Euler(0, 0, i == 0 ? -90 : 90);
			portal.AddComponent<MeshRenderer>().sharedMaterial = wallMat;
			var trigger = Make("Trigger", portal.transform.position, portal.transform);
			trigger.tag = "Portal";
			trigger.AddComponent<CircleCollider2D>().isTrigger = true;
			Make("Wind", portal.transform.position, portal.transform);
			// transform.right follows the rotation. At -90 degrees it is (0,-1), which puts
			// PortalA's BounceParticles at (0,-3.7). At 90 degrees it is (0,1), which puts
			// PortalB's at (3,3.7).
			Make("BounceParticles", (Vector2)(portal.transform.position + portal.transform.right * 1.2f), portal.transform);
			pair[i] = portal.AddComponent<PortalBehaviour>();
			pair[i].Trigger = trigger.collider2D;
		}
		pair[0].PairPortal = pair[1].gameObject;
		// Each portal names the other, so the ball can go through in either direction.
		pair[1].PairPortal = pair[0].gameObject;
		return root;
	}
}
