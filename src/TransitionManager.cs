using UnityEngine;
using System.Collections;

public class TransitionManager : Singleton<TransitionManager>
{
	/// <summary>
	/// Loads the selected level file and starts playing it.
	/// </summary>
	public void StarLoading ()
	{
		StartCoroutine (Loading ());
	}

	IEnumerator Loading ()
	{
		Singleton<GameController>.Instance.GameMode = GameController.GameModes.Loading;
		Singleton<CameraController>.Instance.CurrentPos = Singleton<LevelSelectionManager>.Instance.ToGo.position;
		Singleton<GameController>.Instance.RestartButton.SetActive (true);

		yield return StartCoroutine (Singleton<LevelSelectionManager>.Instance.ReadJSONFileAndPlay ());
		// The new pieces join LevelController's list at the end of the next frame.
		yield return new WaitForSeconds (.1f);

		Singleton<GameController>.Instance.GameMode = GameController.GameModes.Game;
		Singleton<PathManager>.Instance.Init ();
		Singleton<SoundManager>.Instance.PlayMusic ();
	}
}
