/*
 * Drives the on-screen feedback for play: particle bursts, the bounce counter and the animated
 * score. Both counters are drawn with Unity rich-text color tags. The padding zeros reuse the
 * text's own color with "66" appended as alpha, so they look faded. The bounce counter reads
 * GameController.Bounces. The score adds to GameController.CurrentScore and then counts the shown
 * value up toward it in a coroutine. _tempNumber is the value currently on screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FeedbackManager : Singleton<FeedbackManager> {

	public ParticleSystem CollisionParticle;
	public ParticleSystem EndParticles;
	public TextMesh BounceCounter;
	public TextMesh BestScore;
	public TextMesh CurrentScore;
	public TextMesh LevelInfos;
	public GameObject TapToRetry;
	/// <summary>
	/// Score value currently displayed. It trails GameController.CurrentScore while UpdateNumber
	/// counts up.
	/// </summary>
	private int _tempNumber;

	/// <summary>
	/// Reuses the given particle system instead of spawning one: it moves the system to the point
	/// at z = 0 and emits a burst there.
	/// </summary>
	public void InstanciateParticle(Vector2 _pos, Quaternion _rot, ParticleSystem _part, int _emitNumber = 20){
		_part.transform.position = new Vector3(_pos.x, _pos.y,0);
		_part.particleSystem.Emit (_emitNumber);
	}

	/// <summary>
	/// Removes every live particle from both shared systems.
	/// </summary>
	public void ClearChildren(){
		CollisionParticle.Clear ();
		EndParticles.Clear ();
	}


	/// <summary>
	/// Pads the bounce count to two digits with faded zeros. For example, 0 becomes a faded "00", 7
	/// becomes a faded "0" then "7", and 12 is shown as is.
	/// </summary>
	public void UpdateCounter()
	{
		string color = Utils.ColorToHex(BounceCounter.color);
		string text = Singleton<GameController>.Instance.Bounces.ToString();
		string alpha = "66";
		
		if (text == "0")
		{
			text =  "<color=#" + color+alpha+">00</color>";
		}
		else if (text.Length == 1)
		{
			text = "<color=#" +color+alpha+">0</color>" + text;
		} 
		
		BounceCounter.text = text;
		
	}

    public void UpdateLevelInfos(string _lvlID, string _lvlName)
    {
        LevelInfos.text = "LVL ID : " + _lvlID + "." + _lvlName;
    }

	/// <summary>
	/// Same padding as UpdateCounter but from a passed value. It also writes the plain number onto
	/// the counter of the LevelController child named "Ball", if there is one.
	/// </summary>
	public void UpdateCounterFromEditor(int _bounces)
	{
		
		string color = Utils.ColorToHex(BounceCounter.color);
		string text = _bounces.ToString();
		string alpha = "66";
		
		
		
		if (text == "0")
		{
			text =  "<color=#" + color+alpha+">00</color>";
		}
		else if (text.Length == 1)
		{
			text = "<color=#" +color+alpha+">0</color>" + text;
		} 
		
		BounceCounter.text = text;
		
		Transform obj = Singleton<LevelController>.Instance.transform.Find ("Ball");
		
		if (obj != null){
			obj.GetComponent<BallBehaviour>().BouncerCounter.text = _bounces.ToString();
		}
		
	}

	/// <summary>
	/// An _add of 0 resets both the stored score and the shown value and shows a faded "0000". Any
	/// other value is added to the stored score, and the count-up coroutine is started so the
	/// display catches up.
	/// </summary>
	public void UpdateScore(int _add)
	{

		string color = Utils.ColorToHex(CurrentScore.color);
		string alpha = "66";

		if (_add == 0) {
			Singleton<GameController>.Instance.CurrentScore = 0;
			_tempNumber = 0;
			CurrentScore.text =  "<color=#" + color + alpha + ">0000</color>";
		}
		else {
			StopCoroutine(UpdateNumber());
			Singleton<GameController>.Instance.CurrentScore += _add;
			StartCoroutine(UpdateNumber());
			
		}
	}	

	/// <summary>
	/// Counts the shown score up by one each physics step until it reaches the stored score. Scores
	/// of four or more digits are shown with no padding.
	/// </summary>
	IEnumerator UpdateNumber(){

		string text = string.Empty;
		string color = Utils.ColorToHex(CurrentScore.color);
		string alpha = "66";

		// Compares against the live stored score on each pass, so score added while counting
		// extends the same run. Example: shown 3, stored 5 gives "0004" and then "0005" on the
		// next two physics steps.
		while(_tempNumber < Singleton<GameController>.Instance.CurrentScore) {

			_tempNumber ++;
			
			if (_tempNumber.ToString().Length == 1){
				text =  "<color=#" + color + alpha + ">000</color>" + _tempNumber.ToString();
			}
			
			else if (_tempNumber.ToString().Length == 2){
				text =  "<color=#" + color + alpha + ">00</color>" + _tempNumber.ToString();
			}
			else if (_tempNumber.ToString().Length == 3){
				text =  "<color=#" + color + alpha + ">0</color>" + _tempNumber.ToString();
			}
			else {
				text = _tempNumber.ToString();
			}
			
			CurrentScore.text = text;
			
			yield return new WaitForFixedUpdate();
		}
		
		yield return null;
	}	
}
