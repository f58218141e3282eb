/*
 * Runs the game's mode state machine each frame. In menu modes a swipe picks the next mode and
 * moves the camera to one of DifficultyParameters.Positions (0 options, 1 main, 2 level menu, 5
 * credits); TouchManager.HandleGesture is then called. In Game mode, OnGame lets the player drag
 * to fling the ball before launch. It also shows a hint when the ball is slow, retries when the
 * ball stops or on swipe up, and on a finished level destroys the ball and exit before moving on.
 * Escape steps back one screen or quits from the main menu. LateUpdate shows an averaged FPS
 * readout when a "FPSTEXT" object exists.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class GameController : Singleton<GameController>
{
	/// <summary>
	/// Modes with no case in Update, such as TransitionMenu or Loading, react only to Escape
	/// handling, and there only if listed in HandleEsc.
	/// </summary>
	public enum GameModes{Edit,Game,MainMenu,LevelMenu,TransitionMenu, None, OptionMenu, Credits, Loading, EndGame, EndGameCredits} 
	/// <summary>
	/// Found lazily as this object's child named "Ball", or created by AddBall.
	/// </summary>
	internal GameObject ball;
	public GameModes GameMode = GameModes.MainMenu;
	public bool launched;
	public GameObject RestartButton; 
	public Transform NextLevelMenu;
	public int Bounces;
	public int CurrentScore;
	public bool LevelFinished;
	/// <summary>
	/// Seconds between FPS readout refreshes.
	/// </summary>
	public float updateInterval = 0.5f;
	internal TextMesh FPSTEXT;
	
	/// <summary>
	/// World position of the pointer on the previous frame, so each drag frame applies only that
	/// frame's movement.
	/// </summary>
	Vector2 oldPos;
	private float accum = 0f; // FPS accumulated over the interval
	private int frames = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval

	void Start ()
	{
		if (GameObject.Find ("FPSTEXT") != null) {
			FPSTEXT = GameObject.Find ("FPSTEXT").GetComponent<TextMesh> ();
		}
	}

	void Update ()
	{
		#region modes
		switch (GameMode) {
			case GameModes.Game:
				OnGame ();
				break;
			case GameModes.MainMenu:
				if (Singleton<TouchManager>.Instance.CurrentGesture == TouchManager.Gestures.SwipeRight) {
					GameMode = GameModes.LevelMenu;
					Singleton<LevelSelectionManager>.Instance.GoToSelectionMenu ();
					Singleton<CameraController>.Instance.CurrentPos = Singleton<DifficultyParameters>.Instance.Positions [2].position;
					Singleton<TouchManager>.Instance.HandleGesture ();
				} else if (Singleton<TouchManager>.Instance.CurrentGesture == TouchManager.Gestures.SwipeLeft) {
					GameMode = GameModes.OptionMenu;
					Singleton<CameraController>.Instance.CurrentPos = Singleton<DifficultyParameters>.Instance.Positions [0].position;
					Singleton<TouchManager>.Instance.HandleGesture ();
				} else if (Singleton<TouchManager>.Instance.CurrentGesture == TouchManager.Gestures.SwipeUp) {
					GameMode = GameModes.Credits;
					Singleton<CameraController>.Instance.CurrentPos = Singleton<DifficultyParameters>.Instance.Positions [5].position;
					Singleton<TouchManager>.Instance.HandleGesture ();
				}
				break;
			case GameModes.LevelMenu:
				if (Singleton<TouchManager>.Instance.CurrentGesture == TouchManager.Gestures.SwipeLeft) {
					GameMode = GameModes.MainMenu;
					Singleton<CameraController>.Instance.CurrentPos = Singleton<DifficultyParameters>.Instance.Positions [1].position;
					Singleton<TouchManager>.Instance.HandleGesture ();
				}
				break;
			case GameModes.OptionMenu:
				if (Singleton<TouchManager>.Instance.CurrentGesture == TouchManager.Gestures.SwipeRight) {
					GameMode = GameModes.MainMenu;
					Singleton<CameraController>.Instance.CurrentPos = Singleton<DifficultyParameters>.Instance.Positions [1].position;
					Singleton<TouchManager>.Instance.HandleGesture ();
				}
				break;
			case GameModes.Credits:
				if (Singleton<TouchManager>.Instance.CurrentGesture == TouchManager.Gestures.SwipeDown) {
					GameMode = GameModes.MainMenu;
					Singleton<CameraController>.Instance.CurrentPos = Singleton<DifficultyParameters>.Instance.Positions [1].position;
					Singleton<TouchManager>.Instance.HandleGesture ();
				}
				break;
			case GameModes.EndGameCredits:
				if (Singleton<TouchManager>.Instance.CurrentGesture == TouchManager.Gestures.SwipeDown) {
					GameMode = GameModes.MainMenu;
					Singleton<CameraController>.Instance.CurrentPos = Singleton<DifficultyParameters>.Instance.Positions [1].position;
					Singleton<TouchManager>.Instance.HandleGesture ();
				}
				break;
			}
		#endregion

		HandleEsc ();
	}

	void HandleEsc ()
	{
		#region esc

		if (Input.GetKeyDown (KeyCode.Escape)) {
			
			// Every sub-menu returns to the main menu and camera position 1.
			if (GameMode == GameModes.LevelMenu || GameMode == GameModes.OptionMenu || GameMode == GameModes.Credits || GameMode == GameModes.EndGameCredits) {
				GameMode = GameModes.MainMenu;
				Singleton<CameraController>.Instance.CurrentPos = Singleton<DifficultyParameters>.Instance.Positions [1].position;
				
			} else if (GameMode == GameModes.Game) {
				// Leaving a level reports a rage quit and clears the score and flags through
				// CleanAll, which does not touch the ball.
				GameMode = GameModes.LevelMenu;
				
				Singleton<EventManager>.Instance.SendRageQuit ();
				
				Singleton<CameraController>.Instance.CurrentPos = Singleton<DifficultyParameters>.Instance.Positions [2].position;
				
				CleanAll ();
			}
			else if (GameMode == GameModes.MainMenu) {
				Application.Quit();
			}
		}
		#endregion
	}
	
	private void OnGame() {
		
		// Parsed as (active and not launched) or hint shown, so the bounce counter is hidden
		// before launch and whenever the hint is up. It is shown again only once launched.
		if (Singleton<FeedbackManager>.Instance.BounceCounter.gameObject.activeSelf && !launched || Singleton<HintManager>.Instance.IsOn) {
			Singleton<FeedbackManager>.Instance.BounceCounter.gameObject.SetActive(false);
		}
		else if (!Singleton<FeedbackManager>.Instance.BounceCounter.gameObject.activeSelf && launched) {
			Singleton<FeedbackManager>.Instance.BounceCounter.gameObject.SetActive(true);
		}

		if (ball != null){
			// Keeps the counter pinned to the ball's starting position every frame.
			Singleton<FeedbackManager>.Instance.BounceCounter.transform.position = ball.GetComponent<PrefabParameters> ().IniPos; 
		}
				
		if(Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began || Input.GetMouseButtonDown(0))
		{
			oldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		}	
		
		if (!launched) {
			// While not launched, each drag frame turns the pointer's world-space movement into an
			// impulse scaled by TouchSensibilityRatio. Example: a 0.2-unit move right with ratio 5
			// adds an impulse of (1, 0).
			if (Input.touchCount > 0 && Input.touches [0].phase == TouchPhase.Moved || Input.GetMouseButton (0))
			{
				
				// The mouse position follows the first touch, so a mouse drag with no touch works too.
				Vector2 pos = ((Vector2)Camera.main.ScreenToWorldPoint (Input.mousePosition) - oldPos) * Singleton<DifficultyParameters>.Instance.TouchSensibilityRatio;
				
				oldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				
				if (ball == null) {
					Transform cball = this.transform.FindChild("Ball");			
					if (cball != null) {
						ball = cball.gameObject;
					} else {
						// With no ball child, the rest of OnGame is skipped for this frame.
						return;
					}
				}

				// A disabled collider blocks flinging.
				if (ball != null && ball.collider2D.enabled) {
					ball.rigidbody2D.AddForce(pos, ForceMode2D.Impulse);		
					ball.GetComponent<Animator>().CrossFade("Ball@Moving",2f);
					ball.GetComponent<BallBehaviour>().StartTicking();
				}
			}
		
		}
		
		if (launched && !LevelFinished) {
			
			if (ball != null) {
				// A launched ball slower than HintManager.MinSpeed, and not on a slower, brings up
				// the hint at the level's TouchZone.
				if (ball.rigidbody2D.velocity.magnitude < Singleton<HintManager>.Instance.MinSpeed && !ball.GetComponent<BallBehaviour>().IsOnSlower) {
					Singleton<HintManager>.Instance.Display(Singleton<LevelController>.Instance.transform.FindChild("TouchZone").transform.position);
				}
			}
			
			if (ball != null) {
				// Only an exact zero velocity counts as stopped. A retry is then scheduled two
				// seconds later.
				if (ball.rigidbody2D.velocity.sqrMagnitude == 0
				    && ball.GetComponent<BallBehaviour>().CanCollide)
				{
					Debug.Log("STOP");
					WaitAndRetry(2f);
				}
			}
			
			if (ball != null && Singleton<TouchManager>.Instance.CurrentGesture == TouchManager.Gestures.SwipeUp) {
				Retry();
			}
			else if (ball == null)
			{ 
				if (Input.touchCount > 0 && (Input.touches [0].phase == TouchPhase.Began) || Input.GetMouseButtonDown(0)){
					Retry();
				}

			}
		}

        // Waits until the ball's trail container is gone before tearing down. SwitchToNextLevel
        // sets TransitionMenu at once, so Update stops calling OnGame and this runs once per
        // finish.
        if (LevelFinished && ball != null && ball.gameObject != null && ball.GetComponent<BallBehaviour>().TrailContainer == null) {

            Destroy(ball.gameObject);
    
            Transform exit = this.transform.FindChild("Exit");
            if (exit != null) {
                DestroyAndInstanciateParticles(exit.gameObject, Singleton<FeedbackManager>.Instance.EndParticles);
            }
            StartCoroutine(SwitchToNextLevel(.5f));
    
        } 
	}
	
	public void WaitAndRetry(float wait) {
		StopCoroutine(waitAndRetry(wait));
		StartCoroutine(waitAndRetry(wait));
	}
	
	IEnumerator waitAndRetry(float wait) {
		yield return new WaitForSeconds(wait);
		
		Retry();
	}
	
	/// <summary>
	/// Leaving Game mode first stops OnGame during the delay. LevelFinished is cleared only after
	/// the next level is requested.
	/// </summary>
	IEnumerator SwitchToNextLevel(float _time)
	{
		GameMode = GameModes.TransitionMenu;
		
		yield return new WaitForSeconds(_time);
		
		Singleton<NextLevelManager>.Instance.OnLevelFinished();
		Singleton<NextLevelManager>.Instance.GoToNextLevel();
		
		Singleton<EventManager>.Instance.SendInfos();
		
		LevelFinished = false;
		
	}
	
	private void DestroyAndInstanciateParticles(GameObject _toDestroy,ParticleSystem _part)
	{
		
		// Bursts 30 particles of the given system at the object before destroying it.
		Singleton<FeedbackManager>.Instance.InstanciateParticle(_toDestroy.transform.position, _toDestroy.transform.rotation, _part, 30);
			
		Destroy (_toDestroy.gameObject);
		Singleton<SoundManager>.Instance.AddSFX ((int)SoundManager.SoundsEffectCollection.FinalfxB, true, true);
	
		// The refresh waits for end of frame, after the deferred Destroy has taken effect, so the
		// rebuilt list no longer holds the object.
		Singleton<LevelController>.Instance.RefreshList();
	}

	/// <summary>
	/// Averages timeScale / deltaTime over the frames of each interval. Example: 30 frames at 1/60
	/// s with timeScale 1 give 1800 / 30 = 60. timeleft starts at 0, so the first frame reports at
	/// once.
	/// </summary>
	void LateUpdate() {
		if (FPSTEXT != null) {
			timeleft -= Time.deltaTime;
			accum += Time.timeScale / Time.deltaTime;
			++frames;

			// Interval ended - update GUI text and start new interval
			if (timeleft <= 0.0) {
				float _fps = accum / frames;

				timeleft = updateInterval;
				accum = 0.0f;
				frames = 0;

				FPSTEXT.text = ((int)_fps).ToString ();
			} else {
				FPSTEXT.text = FPSTEXT.text;
			}
		}
	}
	
	/// <summary>
	/// Hides the hint, hands off the current gesture, rebuilds the level, counts a try and plays
	/// the retry sound.
	/// </summary>
	public void Retry(){
		Singleton<HintManager>.Instance.StopDisplay();

		Singleton<TouchManager>.Instance.HandleGesture();
		
		ReinstanciateObjectsAndReset();
		
		Singleton<EventManager>.Instance.IncrementNumberOfTry();

		Singleton<SoundManager>.Instance.PlayRetry();
	}
	
	public void ReinstanciateObjectsAndReset()
	{	
		// Reset runs first because it stops all coroutines on this object. Starting the JSON
		// restart before it would cancel that restart.
		Reset ();
		if (Singleton<LevelSelectionManager>.Instance.LevelData != null) {
			// The level is rebuilt only when level data has been loaded.
			StartCoroutine (Singleton<LevelSelectionManager>.Instance.RestartJSONLevel (Singleton<LevelSelectionManager>.Instance.LevelData));
		}
		Singleton<PathManager>.Instance.ResetTweens();
	}
	
	private void CleanAll ()
	{
		StopAllCoroutines ();
		
		CurrentScore = 0;
		
		LevelFinished = false;
		
		launched = false;
	}

	public void Reset ()
	{
		// Also cancels a pending waitAndRetry or SwitchToNextLevel.
		StopAllCoroutines ();
		
		if (ball != null) {
			
			// Kills the ball and bursts 10 collision particles where it was.
			ball.GetComponent<BallBehaviour>().KillBall();
			
			Singleton<FeedbackManager>.Instance.InstanciateParticle (ball.transform.position, ball.transform.rotation, Singleton<FeedbackManager>.Instance.CollisionParticle, 10);
			
		}
		
		CurrentScore = 0;

		LevelFinished = false;
		
		launched = false;
	}

	/// <summary>
	/// Spawns the prefab named "Ball" from PrefabsCollection, and only if no ball is held.
	/// </summary>
	public void AddBall ()
	{
		if (ball == null)
			ball = Instantiate (PrefabsCollection.Instance.listOfPrefabs.FirstOrDefault (g => g.name == "Ball")) as GameObject;
	}

}
