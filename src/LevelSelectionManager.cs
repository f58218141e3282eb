using UnityEngine;

public partial class LevelSelectionManager
{
	/// <summary>
	/// Before a retry: removes what the last try left (its ball, its trail) and sets the pieces it
	/// deactivated (the TouchZone, picked BounceUp, broken destructibles) active again, and the
	/// physical pieces back where they were, so the level is as it was loaded.
	/// </summary>
	public void ClearDestructibleObjects ()
	{
		foreach (Transform _transf in Singleton<LevelController>.Instance.transform) {
			ResetPiece (_transf);
			if (_transf.name == "ChildContainer") {
				foreach (Transform _child in _transf) {
					ResetPiece (_child);
				}
			}
		}
	}

	void ResetPiece (Transform _transf)
	{
		if (_transf.name == "Ball" || _transf.name == "TrailContainer") {
			Destroy (_transf.gameObject);
			return;
		}
		if (!_transf.gameObject.activeSelf) {
			_transf.gameObject.SetActive (true);
		}
		if (_transf.rigidbody2D != null) {
			_transf.position = _transf.GetComponent<PrefabParameters> ().IniPos;
			_transf.rigidbody2D.velocity = Vector2.zero;
		}
	}
}
