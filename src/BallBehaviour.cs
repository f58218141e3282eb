/*
 * Drives the ball while a level runs. Trigger callbacks handle the exit, bounce pickups, portals,
 * hint zones, force zones, slowers and touch zones. OnCollisionEnter2D spends one bounce per hit
 * from the shared GameController.Bounces and calls KillBall when none are left. CanCollide is
 * false for the length of the Portal coroutine, so pickups, portals, force zones and collisions
 * are ignored during a teleport. lastPortal holds the partner portal's trigger so that landing on
 * it does not send the ball straight back.
 */
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;
// Script for ball behaviours (collisions, triggers, lifetime, etc.)
public class BallBehaviour : MonoBehaviour
{
	/// <summary>
	/// Shows the remaining bounces. It starts from the level's persistent count and is rewritten
	/// from GameController.Bounces after every pickup or hit.
	/// </summary>
	public TextMesh BouncerCounter;
	/// <summary>
	/// Holds the trail. KillBall moves it to the ball's parent so it outlives the destroyed ball,
	/// and the exit coroutine destroys it after the fade.
	/// </summary>
	public Transform TrailContainer;
	TrailRenderer _TrailRenderer;
	/// <summary>
	/// Seconds counted by TickLifeTimer, one fixed step at a time; also used as the trail length
	/// when the ball dies or reaches the exit.
	/// </summary>
	public float LifeTimer;
	/// <summary>
	/// Trigger of the portal paired with the last one entered. An entering portal equal to it is
	/// skipped, and stay or exit callbacks on any portal clear it.
	/// </summary>
	public Collider2D lastPortal;
	/// <summary>
	/// Lets at most one hint touch count per ball.
	/// </summary>
	bool _CanHint = true;

	internal bool IsOnSlower;
	internal bool CanCollide = true;


// Setup
	void Start()
	{
		_CanHint = true;
		_TrailRenderer = TrailContainer.GetComponent<TrailRenderer>();
		BouncerCounter.text = Singleton<LevelController>.Instance.PersistentNumberOfBounces.ToString();
	}

// Triggers
	void OnTriggerEnter2D(Collider2D _trig)
	{
		if (Singleton<GameController>.Instance.GameMode == GameController.GameModes.Game)
		{
			if (_trig.gameObject.tag == "Exit")
			{
				// The collider is disabled and destroyed, and the body is stopped and made
				// kinematic, so no more hits arrive and only the tween in GotToCenterOfExit moves
				// the ball.
				GetComponent<Collider2D>().enabled = false;
				Destroy(GetComponent<Collider2D>());
				_TrailRenderer.time = .5f;
				GetComponent<Rigidbody2D>().velocity = Vector2.zero;
				GetComponent<Rigidbody2D>().Sleep();
				GetComponent<Rigidbody2D>().isKinematic = true;
				Singleton<GameController>.Instance.LevelFinished = true;
				Singleton<GameController>.Instance.RestartButton.SetActive(false);

				GetComponent<Animator>().CrossFade("Ball@EndLevel", 2);
				Singleton<SoundManager>.Instance.AddSFX(7, true, true);
				Singleton<SoundManager>.Instance.AddSFX(new[] {4, 5, 6}, false);
				// Parenting to the exit's first child and then tweening localPosition to zero
				// centres the ball on that child.
				transform.parent = _trig.transform.GetChild(0);
				StartCoroutine(GotToCenterOfExit(Vector3.zero));
				Singleton<SaveManager>.Instance.UnlockLevel();
			}

			if (_trig.gameObject.tag == "BounceUp" && CanCollide)
			{
				Singleton<GameController>.Instance.Bounces += _trig.GetComponent<PrefabParameters>().BouncesToAdd;
				BouncerCounter.text = Singleton<GameController>.Instance.Bounces.ToString();
				Singleton<FeedbackManager>.Instance.UpdateCounter();
				Singleton<FeedbackManager>.Instance.InstanciateParticle(_trig.transform.position, _trig.transform.rotation, Singleton<FeedbackManager>.Instance.CollisionParticle, 3);

				// The pickup is deactivated so its bounces are added only once.
				_trig.gameObject.SetActive(false);
			}

			if (_trig.gameObject.tag == "Portal" && CanCollide)
			{
				if (_trig != lastPortal)
				{
					Debug.Log("enter");
					// The partner's trigger is stored rather than this one, so arriving at the
					// partner does not teleport the ball again.
					lastPortal = _trig.transform.parent.gameObject.GetComponent<PortalBehaviour>().PairPortal.GetComponent<PortalBehaviour>().Trigger;
					StartCoroutine(Portal(_trig.transform.parent.gameObject));
					Singleton<GameController>.Instance.launched = true;
				}
			}

			// Counts only while no bounce has been spent net of pickups. With 3 persistent
			// bounces, Bounces 3 gives 0 < 1 and counts; Bounces 2 gives 1 and does not.
			if (_trig.gameObject.tag == "Hint"
				&& _CanHint
				&& (Singleton<LevelController>.Instance.PersistentNumberOfBounces - Singleton<GameController>.Instance.Bounces < 1))
			{
				_trig.gameObject.GetComponent<Hint>().NumberOfTimeTouched ++;
				_CanHint = false;
			}
		}
	}

	/// <summary>
	/// Runs every physics step while overlapping. The force zones and slower act here in any game
	/// mode.
	/// </summary>
	void OnTriggerStay2D(Collider2D _trig)
	{
		if (_trig.gameObject.tag == "Booster" && CanCollide)
		{
			if (_trig.gameObject.name == "Booster")
			{
				GetComponent<Rigidbody2D>().AddRelativeForce(_trig.transform.up * _trig.GetComponent<PrefabParameters>().BoostRatio);
				Singleton<EventManager>.Instance.BoosterBool = true;
			}

			if (_trig.gameObject.name == "SphereReject")
			{
				// Direction points from the sphere's centre to the ball, so reject pushes outward
				// and attract uses the negated vector to pull inward.
				var direction = (Vector2)(transform.position - _trig.transform.position);
				GetComponent<Rigidbody2D>().AddRelativeForce(direction.normalized * _trig.GetComponent<PrefabParameters>().BoostRatio);
				Singleton<EventManager>.Instance.RejectBool = true;
			}

			if (_trig.gameObject.name == "SphereAttract")
			{
				var direction = (Vector2)(transform.position - _trig.transform.position);
				GetComponent<Rigidbody2D>().AddRelativeForce(-direction.normalized * _trig.GetComponent<PrefabParameters>().BoostRatio); 
				Singleton<EventManager>.Instance.AttractBool = true;
			}
		}

		if (Singleton<GameController>.Instance.GameMode == GameController.GameModes.Game)
		{
			if (Singleton<GameController>.Instance.launched && _trig.collider2D.tag == "TouchZone")
			{
				_trig.gameObject.SetActive(false);
			}
		}

		if (_trig.gameObject.tag == "Slower" && CanCollide)
		{
			// Each step moves velocity toward zero by SlowRatio * fixedDeltaTime. With SlowRatio 5
			// and a 0.02 s step, the ball keeps 90 % of its speed per step.
			GetComponent<Rigidbody2D>().velocity = Vector2.Lerp(GetComponent<Rigidbody2D>().velocity, Vector2.zero, _trig.GetComponent<PrefabParameters>().SlowRatio * Time.fixedDeltaTime);
			Singleton<EventManager>.Instance.SlowerBool = true;
			IsOnSlower = true;
		}

		if (_trig.gameObject.tag == "Portal")
		{
			Debug.Log("EXIT");
			lastPortal = null;
		}
	}

	void OnTriggerExit2D(Collider2D _trig)
	{
		if (Singleton<GameController>.Instance.GameMode == GameController.GameModes.Game)
		{
			if (_trig.gameObject.tag == "TouchZone")
			{
				_trig.gameObject.SetActive(false);
				Singleton<GameController>.Instance.launched = true;
			}
		}

		if (_trig.gameObject.tag == "Portal")
		{
			Debug.Log("EXIT");
			lastPortal = null;
		}

		if (_trig.gameObject.tag == "Slower")
		{
			IsOnSlower = false;
		}
	}

// Collisions
	void OnCollisionEnter2D(Collision2D _col)
	{
		if (Singleton<GameController>.Instance.GameMode == GameController.GameModes.Game)
		{
			if (CanCollide)
			{
				// SCREENSHAKE
				float _power = GetComponent<Rigidbody2D>().velocity.magnitude / 500;
				// Shake and particle count grow with speed. At 100 units/s the power is 0.2, which
				// gives a 0.3 amplitude for 0.5 s and 0.2 * 200 + 2 = 42 particles.
				Singleton<CameraController>.Instance.RumbleInstant(new Vector2(.1f + _power, .1f + _power), .3f + _power);

				// VFX AT COLLISION
				var _count = Mathf.RoundToInt(_power * 200 + 2);
				Singleton<FeedbackManager>.Instance.InstanciateParticle(transform.position, transform.rotation, Singleton<FeedbackManager>.Instance.CollisionParticle, _count);

				Singleton<GameController>.Instance.launched = true;

				// LOSING A BOUNCE
				if (_col.gameObject.GetComponent<PrefabParameters>() != null && _col.gameObject.GetComponent<PrefabParameters>().IsDestructible)
				{
					_col.gameObject.SetActive(false);
					Singleton<FeedbackManager>.Instance.InstanciateParticle(_col.transform.position, _col.transform.rotation, Singleton<FeedbackManager>.Instance.CollisionParticle,
						Mathf.RoundToInt(_col.transform.localScale.sqrMagnitude * 10));
					Singleton<EventManager>.Instance.DestructibleBool = true;
				}

				// A hit with no bounces left ends the run; otherwise one bounce is spent.
				if (Singleton<GameController>.Instance.Bounces <= 0)
				{
					Singleton<GameController>.Instance.WaitAndRetry(4);       //Wait a while, then run Restart Coroutine
					KillBall();
				}
				else
				{
					Singleton<GameController>.Instance.Bounces--;
					// Pitch rises as bounces run out. With 5 persistent and 4 left it is 1.5 - 0.8
					// * .9 = 0.78, and with 0 left it is 1.5. The float cast avoids integer
					// division.
					Singleton<SoundManager>.Instance.AddSFX(4, true, true, 1.5f - (float)Singleton<GameController>.Instance.Bounces / Singleton<LevelController>.Instance.PersistentNumberOfBounces * .9f);
				}

				BouncerCounter.text = Singleton<GameController>.Instance.Bounces.ToString();
				Singleton<FeedbackManager>.Instance.UpdateCounter();

				Singleton<SaveManager>.Instance.NumberOfRebounds++;
			}
		}
	}

	/// <summary>
	/// Plays the death sound, counts a death, freezes the body and destroys the ball. The trail
	/// stays behind at the ball's parent, with its length set to the time lived.
	/// </summary>
	public void KillBall()
	{
		Singleton<SoundManager>.Instance.AddSFX(5, true, true);
		Singleton<SaveManager>.Instance.NumberOfDeaths++;

		GetComponent<Rigidbody2D>().Sleep();
		GetComponent<Rigidbody2D>().isKinematic = true;

		TrailContainer.parent = transform.parent;
		StopCoroutine(TickLifeTimer());
		_TrailRenderer.time = LifeTimer;
		Destroy(gameObject);
	}

	/// <summary>
	/// Waits one fixed step and shrinks the ball. It then fades the trail length from LifeTimer to
	/// 0 over 2.5 s while moving the ball to _to in 1.1 s.
	/// </summary>
	IEnumerator GotToCenterOfExit(Vector3 _to)
	{
		yield return new WaitForFixedUpdate();
		transform.localScale = Vector3.one * .55f;

		_TrailRenderer.time = LifeTimer;
		HOTween.To(_TrailRenderer, 2.5f, "time", 0);
		HOTween.To(transform, 1.1f, "localPosition", _to);

		// Once the trail has faded it is removed, which lets GameController move to the next level.
		yield return new WaitForSeconds(2.5f);
		Destroy(TrailContainer.gameObject);
	}

	// LIFETIME
	public void StartTicking()
	{
		if (LifeTimer == 0)
		{
			StartCoroutine(TickLifeTimer());
		}
	}

	IEnumerator TickLifeTimer()
	{
		while (true)
		{
			LifeTimer += Time.fixedDeltaTime;
			yield return new WaitForFixedUpdate();
		}
	}


	/// <summary>
	/// Teleports the ball between paired portals. It shrinks into the entry's Wind child, jumps to
	/// the partner's Wind child and grows while moving to its BounceParticles child. It then
	/// restores the saved speed along a rotated exit direction before collisions come back.
	/// </summary>
	IEnumerator Portal(GameObject _inPortal)
	{
		var _tempVelocity = GetComponent<Rigidbody2D>().velocity;
		float magn = GetComponent<Rigidbody2D>().velocity.magnitude;

		CanCollide = false;
		GetComponent<Collider2D>().enabled = false;
		GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		GetComponent<Rigidbody2D>().Sleep();

		var _tempScale = new Vector3(.001f, .001f, 1f);
		var _scale = transform.localScale;

		var _outPortal = _inPortal.GetComponent<PortalBehaviour>().PairPortal;

		// The signed angle keeps the side of the portal axis the ball came in on.
		float _angle = SignedAngleBetween(-_inPortal.transform.right, _tempVelocity, Vector3.forward);

		// The exit direction is the partner's right axis turned by the entry angle. A ball moving
		// exactly along the entry's -right gets angle 0 and leaves along the partner's right at
		// its old speed.
		var rotatedVector = Quaternion.AngleAxis(_angle, Vector3.forward) * _outPortal.transform.right;

		Debug.DrawRay(_outPortal.transform.position, rotatedVector * 2, Color.white, 5);

		yield return new WaitForEndOfFrame();

		HOTween.To(transform, .1f, "localPosition", _inPortal.transform.FindChild("Wind").position);
		HOTween.To(transform, .1f, "localScale", _tempScale);
		yield return new WaitForSeconds(.11f);

		// TP THE BALL
		transform.position = _outPortal.transform.FindChild("Wind").position;

		// SCALE UP
		HOTween.To(transform, .1f, "localScale", _scale);

		HOTween.To(transform, .1f, "localPosition", _outPortal.transform.FindChild("BounceParticles").position);
		yield return new WaitForSeconds(.11f);
		GetComponent<Rigidbody2D>().WakeUp();
		GetComponent<Rigidbody2D>().velocity = rotatedVector * magn;
		yield return new WaitForSeconds(.01f);
		GetComponent<Collider2D>().enabled = true;
		CanCollide = true;
	}

	/// <summary>
	/// Wraps an angle into [0, 360) by whole turns: -30 becomes 330 and 725 becomes 5.
	/// </summary>
	private float To360Angle(float angle)
	{
		while (angle < 0)
			angle += 360;
		while (angle >= 360)
			angle -= 360;
		return angle;
	}

	private float SignedAngleBetween(Vector3 a, Vector3 b, Vector3 n)
	{
		// angle in [0,180]
		var angle = Vector3.Angle(a,b);
		// The sign depends on which side of n the cross product lies. With n = forward and a =
		// right, b = up gives +90 and b = down gives -90. Mathf.Sign(0) is 1, so parallel vectors
		// stay positive.
		var sign = Mathf.Sign(Vector3.Dot(n,Vector3.Cross(a,b)));
		
		// angle in [-179,180]
		return angle * sign;
	}
}
