/*
 * Stands for one entry in the level selection. SetInfos stores its index, level name and camera
 * target, shows the index counted from one, and starts the button locked. Lock and Unlock swap its
 * shared material. Go runs only when unlocked: it looks up the level text by name, hands it to the
 * selection, level and transition singletons, and sends the camera to the stored target.
 */
using System.Linq;
using UnityEngine;

public class LevelButton : MonoBehaviour {

	public TextMesh Name;
	public string LevelName;
	public TextMesh Score;
	public bool Locked = true;

	private Transform _toGo;

	public int Index;

	public void SetInfos(string _name, Transform _togo, int _index) {
		_toGo = _togo;
		Index = _index;
		// Index 0 is shown as "1".
		Name.text = (Index + 1).ToString();
		LevelName = _name;
		Lock();
	}

	public void Unlock() {
		Locked = false;
		renderer.sharedMaterial = Singleton<DifficultyParameters>.Instance.WallMat;
	}

	public void Lock() {
		Locked = true;
		renderer.sharedMaterial = Singleton<DifficultyParameters>.Instance.HalfMat;
	}

	public void Go() {
		if (!Locked) {
			// The level file is matched by asset name against LevelName, and the first match is
			// taken.
			var _text = Singleton<LevelSelectionManager>.Instance.ListOfFiles.FirstOrDefault(o => o.name == LevelName) as TextAsset;
			if (_text != null) {
				Singleton<GameController>.Instance.GameMode = GameController.GameModes.TransitionMenu;
				Singleton<LevelSelectionManager>.Instance.SelectedTextAsset = _text;
				Singleton<LevelSelectionManager>.Instance.IndexOfCurrentLevel = Index;
				Singleton<LevelController>.Instance.LevelName = LevelName;
				Singleton<TransitionManager>.Instance.StarLoading();
			} else {
				Debug.LogError("No File Associated");
			}
			// This runs whether or not a file was found. The cast drops z, and CameraController
			// replaces z with its own depth.
			Singleton<CameraController>.Instance.CurrentPos = (Vector2)_toGo.position;
		}
	}

	// Execute when the button of THIS level button is pushed
	public void LevelButtonGo() {
		Singleton<LevelSelectionManager>.Instance.OnLevelButtonPressed(Index);
	}
}
