using System;
using System.Collections;
using System.Threading;
using UnityEngine;

public class CameraController : Singleton<CameraController> {

	/// <summary>
	/// The current position.
	/// </summary>
	internal Vector3 CurrentPos;
	
	/// <summary>
	/// The first position the camera goes to.
	/// </summary>
	public Transform FirstPos;
	
	/// <summary>
	/// The speed of the lerp
	/// </summary>
	public float Speed = 10;
	
	/// <summary>
	/// The first game mode executed (usually MainMenu).
	/// </summary>
	public GameController.GameModes FirstGameMode;

	/// <summary>
	/// The curve used for the intensity of the rumble effect
	/// </summary>
	public AnimationCurve RumbleIntensityCurve;
	
	/// <summary>
	/// Are we using the proper Z depth ?
	/// </summary>
	public bool StartedFromEditor;

	private float goalFPS = 60f;

	/// <summary>
	/// Do we need to broke the 2d ratio ?
	/// </summary>
	internal bool BrokenRatio;

	public float zDepth = -4f;

	private void Awake() {
		// Aspect above 0.720 (wider than about 9:16 portrait) flags the layout as needing a broken
		// ratio.
		if(camera.aspect > 0.720f) {
			BrokenRatio = true;
			Debug.Log(camera.aspect);
		}

		Input.gyro.updateInterval = 0.033f;

		if(!StartedFromEditor) {
			Vector3 downPos = new Vector3(0, 30);
			// Starts 30 units above the first position so the camera can glide down to it once
			// loading finishes.
			transform.position = ConvertVectorToCameraPos(FirstPos.position) + downPos;
			CurrentPos = transform.position;
			StartCoroutine(WaitToPlaySound(1.05f));
			Singleton<GameController>.Instance.GameMode = FirstGameMode;
		}

		// Overwrites the 60 default; if targetFrameRate is unset (often -1) the sleep maths below
		// is meaningless.
		goalFPS = Application.targetFrameRate;
	}

	private void Update() {

		// Lerp never lands exactly, so the snap branch only runs once positions compare equal
		// within Unity's tolerance.
		if(transform.position != ConvertVectorToCameraPos(CurrentPos)) {
			transform.position = Vector3.Lerp(transform.position, ConvertVectorToCameraPos(CurrentPos), Speed * Time.deltaTime);
		} else {
			transform.position = ConvertVectorToCameraPos(CurrentPos);
		}

		if(Input.gyro.enabled) {
			// Gyro rotation is applied a quarter strength, then eased back toward identity so the
			// tilt never accumulates.
			transform.eulerAngles -= new Vector3(Input.gyro.rotationRate.x / 4, Input.gyro.rotationRate.y / 4, 0);
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.identity, Time.deltaTime * 3);
		} else {
			if(transform.rotation != Quaternion.identity) {
				transform.rotation = Quaternion.identity;
			}
		}

		if(VSync) {
			// Adjusts the sleep by 1 ms per frame toward the frame budget, clamped to 0..one frame
			// (16.7 ms at 60 fps).
			double ttw = 1.0 / goalFPS - Time.deltaTime;
			if(ttw > 0) {

				millisecondsToWait++;
			} else {

				millisecondsToWait--;
			}
			Thread.Sleep(Mathf.RoundToInt(Mathf.Clamp(millisecondsToWait, 0, 1/goalFPS * 1000)));
		}

	}

	private float millisecondsToWait;
	public bool VSync = false;

	public Vector3 ConvertVectorToCameraPos(Vector3 _vect) {
		return new Vector3(_vect.x, _vect.y, zDepth);
	}

	/// <summary>
	/// Method to call to shake the camera
	/// </summary>
	/// <param name="intensity">Vector2 representing the vertical and horizontal intensity</param>
	/// <param name="duration">Duration in second of the effect</param>
	public void RumbleInstant(Vector2 intensity, float duration = 1) {
		// Also cancels any running WaitToPlaySound intro, not only a previous rumble.
		StopAllCoroutines();
		transform.position = ConvertVectorToCameraPos(CurrentPos);
		StartCoroutine(Rumble(intensity, duration));
	}
	
	private IEnumerator WaitToPlaySound(float _time) {
		yield return new WaitForEndOfFrame();
		Singleton<LevelSelectionManager>.Instance.ReadLevelFile();

		// Waits until level buttons have been spawned before freeing unused assets.
		while (Singleton<LevelSelectionManager>.Instance.LevelContainer.childCount == 0) {
			yield return new WaitForEndOfFrame();
		}

		Resources.UnloadUnusedAssets();
		GC.Collect();

		yield return new WaitForSeconds(0.5f);
		camera.ResetAspect();
		// The 0.5 s already waited is subtracted so the whole delay equals _time.
		yield return new WaitForSeconds(_time - 0.5f);
		CurrentPos = ConvertVectorToCameraPos(FirstPos.position);
		Singleton<SoundManager>.Instance.AddSFX(0, true, false, 0);
		Singleton<SoundManager>.Instance.MusicContainer.audio.PlayDelayed(2);
		Singleton<SoundManager>.Instance.StartFade();
		Singleton<GameController>.Instance.GameMode = GameController.GameModes.MainMenu;
	}

	/// <summary>
	/// Rumble the specified _intensity and _duration.
	/// </summary>
	/// <param name="intensity">Intensity.</param>
	/// <param name="duration">Duration.</param>
	public IEnumerator Rumble(Vector2 intensity, float duration = 1) {
		float elapsed = 0.0f;

		Vector3 originalCamPos = transform.position;

		while(elapsed < duration) {

			elapsed += Time.deltaTime;

			float percentComplete = elapsed / duration;
			float damper = RumbleIntensityCurve.Evaluate(percentComplete);

			// map value to [-1, 1]
			float x = UnityEngine.Random.value * 2.0f - 1.0f;
			float y = UnityEngine.Random.value * 2.0f - 1.0f;

			x *= intensity.x * damper;
			y *= intensity.y * damper;

			// Shakes around the camera's position in x and y.
			transform.position = new Vector3(originalCamPos.x + x, originalCamPos.y + y, originalCamPos.z);

			yield return null;
		}

		transform.position = originalCamPos;
	}
}
