using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Counts what happens in the current level and reports it, with achievements, to the log.
/// </summary>
public class EventManager : Singleton<EventManager>
{
	public int NumberOfRetry;
	public bool BoosterBool;
	public bool RejectBool;
	public bool AttractBool;
	public bool SlowerBool;
	public bool DestructibleBool;

	public void IncrementNumberOfTry ()
	{
		NumberOfRetry++;
	}

	public void SendInfos ()
	{
		Report ("level finished");
	}

	public void SendRageQuit ()
	{
		Report ("rage quit");
	}

	public void UsePass ()
	{
		Debug.Log ("Report: pass used | skipped level " + Singleton<SaveManager>.Instance.UnlockedLevels);
	}

	public void UnlockEvent (string _id)
	{
		Debug.Log ("Report: achievement " + _id);
	}

	/// <summary>
	/// A level report names the level, its retries and the pieces met, then the counts start again.
	/// </summary>
	private void Report (string _what)
	{
		List<string> _pieces = new List<string> ();
		if (BoosterBool) _pieces.Add ("Booster");
		if (RejectBool) _pieces.Add ("SphereReject");
		if (AttractBool) _pieces.Add ("SphereAttract");
		if (SlowerBool) _pieces.Add ("Slower");
		if (DestructibleBool) _pieces.Add ("Destructible");

		Debug.Log ("Report: " + _what + " | level " + Singleton<LevelController>.Instance.LevelName + " | retries " + NumberOfRetry + " | pieces met: " + string.Join (", ", _pieces.ToArray ()));

		NumberOfRetry = 0;
		BoosterBool = RejectBool = AttractBool = SlowerBool = DestructibleBool = false;
	}
}
