/*
 * Keeps the level's objects organised in both play and edit mode. Refresh waits for end of frame,
 * then finds every PrefabParameters. It reparents root objects under this transform, flattens them
 * to z = 0 with z scale 1, and stores the direct children in GameObjectsInLevel. It also shows or
 * hides the bound material depending on CameraController.BrokenRatio. AddBounds replaces the four
 * "Bound" walls around the camera view and then triggers that refresh. SnapOnGrid rounds flagged
 * objects through Utils helpers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

/// <summary>
/// Start and the other callbacks also run in the editor. Start clears LevelName only in play mode,
/// so an edited level keeps its name.
/// </summary>
[ExecuteInEditMode]
public class LevelController : Singleton<LevelController>
{

	/// <summary>
	/// Holds every PrefabParameters found by the last refresh, nested ones included.
	/// </summary>
	private PrefabParameters[] ObjectsInLevel;
	[SerializeField]
	public GameObject[] GameObjectsInLevel;
	public string LevelName;
	public float boundSize = 0.5f;
	public int PersistentNumberOfBounces;
	
	void Start () {

		if (Application.isPlaying)
			LevelName = string.Empty;
	}

	void SnapOnGrid (GameObject[] _collection)
	{
		foreach (GameObject g in _collection) {
			// Skips null entries, objects without PrefabParameters and those whose Snap flag is
			// off.
			if (g != null && g.GetComponent<PrefabParameters> () != null && g.GetComponent<PrefabParameters> ().Snap) {
				g.transform.localScale = Utils.RoundAbs (g.transform.localScale, 10);
				g.transform.position = Utils.Round (g.transform.position, 10);
			}
		}
	}

	public void RefreshList ()
	{
		StopCoroutine (Refresh ());
		StartCoroutine (Refresh ());
	}
	
	IEnumerator Refresh()
	{
		yield return new WaitForEndOfFrame();

		ObjectsInLevel = FindObjectsOfType<PrefabParameters> ();

		List<GameObject> transitionList = new List<GameObject> ();
		
		foreach (PrefabParameters _obj in ObjectsInLevel) {
		
			// Root objects are adopted here, so the next check collects them too. Objects nested
			// deeper are never collected.
			if (_obj.transform.parent == null) {
				_obj.transform.parent = this.transform;
			}

			if (_obj.transform.parent == this.transform) {
				transitionList.Add (_obj.gameObject);
			}

			if (_obj.transform.localScale.z != 1) {
				_obj.transform.localScale = new Vector3 (_obj.transform.localScale.x, _obj.transform.localScale.y, 1);
			}
			
			if (_obj.transform.position.z != 0) {
				_obj.transform.position = new Vector3 (_obj.transform.position.x, _obj.transform.position.y, 0);
			}
		}

		// Bound material alpha is 1 when BrokenRatio is set and 0 otherwise, so the walls show
		// only in that case.
		if (Singleton<CameraController>.Instance.BrokenRatio) {
			Singleton<DifficultyParameters>.Instance.BoundMat.color = new Color (Singleton<DifficultyParameters>.Instance.BoundMat.color.r, Singleton<DifficultyParameters>.Instance.BoundMat.color.g, Singleton<DifficultyParameters>.Instance.BoundMat.color.b, 1)  ;
		} else {
			Singleton<DifficultyParameters>.Instance.BoundMat.color = new Color (Singleton<DifficultyParameters>.Instance.BoundMat.color.r, Singleton<DifficultyParameters>.Instance.BoundMat.color.g, Singleton<DifficultyParameters>.Instance.BoundMat.color.b, 0) ;
		}
		
			GameObjectsInLevel = transitionList.ToArray ();
		
		}

	public void AddBounds() {

		// A later call removes these walls only if the Bound prefab carries the Wall tag.
		GameObject[] _allWalls = GameObject.FindGameObjectsWithTag("Wall");
		
		foreach (GameObject g in _allWalls) {
			if (g.name == "Bound") {
				Destroy(g);
			}
		}

		float _aspect;

		if (Singleton<CameraController>.Instance.BrokenRatio) {
			// A BrokenRatio camera uses a fixed 1 : 1.5 width-to-height aspect instead of the real
			// screen.
			_aspect = 1f / 1.5f;
		} else {
			_aspect = Camera.main.aspect;
		}

		// x is the orthographic size (half height) and y is the half width. Example: size 5 with
		// aspect 1/1.5 gives (5, 3.33).
		Vector2 _camsize = new Vector2 (Camera.main.orthographicSize, _aspect * Camera.main.orthographicSize);
		
		GameObject vertTop = Instantiate (PrefabsCollection.Instance.listOfPrefabs.FirstOrDefault (g => g.name == "Bound")) as GameObject;
		// Placed one unit beyond the view edge. With the level at y 0 and size 5 this is y 6, and
		// the width 3.33 + 2 × 0.5 spans the view plus both bound thicknesses.
		vertTop.transform.position = new Vector3 (0, Singleton<LevelController>.Instance.transform.position.y + _camsize.x + 1);
		vertTop.name = "Bound";
		vertTop.transform.localScale = new Vector3 (_camsize.y + (Singleton<LevelController>.Instance.boundSize * 2), Singleton<LevelController>.Instance.boundSize);
		// Top and bottom walls are hidden for BrokenRatio. The side walls keep their renderers.
		if (Singleton<CameraController>.Instance.BrokenRatio) {
			vertTop.renderer.enabled = false;
		}
		
		GameObject vertBot = Instantiate (PrefabsCollection.Instance.listOfPrefabs.FirstOrDefault (g => g.name == "Bound")) as GameObject;
		vertBot.transform.position = new Vector3 (0, Singleton<LevelController>.Instance.transform.position.y - _camsize.x - 1);
		vertBot.name = "Bound";
		vertBot.transform.localScale = new Vector3 (_camsize.y + (Singleton<LevelController>.Instance.boundSize * 2), Singleton<LevelController>.Instance.boundSize);
		if (Singleton<CameraController>.Instance.BrokenRatio) {
			vertBot.renderer.enabled = false;
		}

		GameObject leftSide = Instantiate (PrefabsCollection.Instance.listOfPrefabs.FirstOrDefault (g => g.name == "Bound")) as GameObject;
		// Side walls sit one unit past the half width and are scaled to the half height.
		leftSide.transform.position = new Vector3 (Singleton<LevelController>.Instance.transform.position.x - _camsize.y - 1, 0);
		leftSide.name = "Bound";
		leftSide.transform.localScale = new Vector3 (Singleton<LevelController>.Instance.boundSize, _camsize.x);

		GameObject rightSide = Instantiate (PrefabsCollection.Instance.listOfPrefabs.FirstOrDefault (g => g.name == "Bound")) as GameObject;
		rightSide.transform.position = new Vector3 (Singleton<LevelController>.Instance.transform.position.x + _camsize.y + 1, 0);
		rightSide.name = "Bound";
		rightSide.transform.localScale = new Vector3 (Singleton<LevelController>.Instance.boundSize, _camsize.x);
		
		// The refresh runs after the deferred destroys, so the rebuilt list drops old bounds.
		RefreshList();
	}

}
