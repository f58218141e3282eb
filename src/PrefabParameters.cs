using UnityEngine;

/// <summary>
/// Held by every level piece: the values its level file gives it and what the pieces' scripts read.
/// </summary>
public class PrefabParameters : MonoBehaviour
{
	internal Vector3 IniPos;
	public int BouncesToAdd;
	public float BoostRatio;
	public float SlowRatio;
	public bool IsDestructible;
	public bool IsAnimated;
	public bool IsRotated;
	public bool IsScaled;
	public bool Snap;

	void Start ()
	{
		IniPos = transform.position;
	}

	public void UpdateParameters (LevelDatas.Parameters _parameters)
	{
		BouncesToAdd = _parameters.BouncesToAdd;
		BoostRatio = _parameters.BoostRatio;
		SlowRatio = _parameters.SlowRatio;
		IsDestructible = _parameters.IsDestructible;
		Snap = _parameters.Snap;
	}

	/// <summary>
	/// Makes the piece a physical one the ball can push.
	/// </summary>
	public void AddRBAndSet ()
	{
		gameObject.AddComponent<Rigidbody2D> ();
		collider2D.sharedMaterial = Singleton<DifficultyParameters>.Instance.BouncyMaterial;
	}

	/// <summary>
	/// Makes the piece break when the ball hits it.
	/// </summary>
	public void AddMatAndSet ()
	{
		IsDestructible = true;
		renderer.sharedMaterial = Singleton<DifficultyParameters>.Instance.DestructibleMat;
	}
}
