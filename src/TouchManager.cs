using UnityEngine;

/// <summary>
/// Turns a finished touch into a swipe. The gesture stays until a script consumes it with
/// HandleGesture or the next touch begins.
/// </summary>
public class TouchManager : Singleton<TouchManager>
{
	public enum Gestures{None, SwipeLeft, SwipeRight, SwipeUp, SwipeDown}
	public Gestures CurrentGesture = Gestures.None;

	private Vector2 _startPos;
	private bool _tracking;

	void Update ()
	{
		if (Input.touchCount == 0) {
			return;
		}
		Touch _touch = Input.touches [0];

		if (_touch.phase == TouchPhase.Began) {
			CurrentGesture = Gestures.None;
			_startPos = _touch.position;
			// A touch begun in game before the ball is launched is the launch drag, not a swipe.
			_tracking = !(Singleton<GameController>.Instance.GameMode == GameController.GameModes.Game && !Singleton<GameController>.Instance.launched);
		} else if (_touch.phase == TouchPhase.Ended && _tracking) {
			_tracking = false;
			// Both ends are read through the camera as it is now, so a gliding camera adds nothing.
			Vector2 _move = (Vector2)Camera.main.ScreenToWorldPoint (_touch.position) - (Vector2)Camera.main.ScreenToWorldPoint (_startPos);

			if (_move.magnitude > Singleton<DifficultyParameters>.Instance.SwipeTolerance) {
				if (Mathf.Abs (_move.x) > Mathf.Abs (_move.y)) {
					CurrentGesture = _move.x > 0 ? Gestures.SwipeRight : Gestures.SwipeLeft;
				} else {
					CurrentGesture = _move.y > 0 ? Gestures.SwipeUp : Gestures.SwipeDown;
				}
			}
		}
	}

	public void HandleGesture ()
	{
		CurrentGesture = Gestures.None;
	}
}
