using UnityEngine;

/// <summary>
/// Shows the retry hint while the ball is too slow to get anywhere.
/// </summary>
public class HintManager : Singleton<HintManager>
{
	public float MinSpeed = 1f;
	public GameObject HintObject;
	internal bool IsOn;

	public void Display (Vector3 _position)
	{
		HintObject.transform.position = _position;
		HintObject.SetActive (true);
		IsOn = true;
	}

	public void StopDisplay ()
	{
		HintObject.SetActive (false);
		IsOn = false;
	}
}
