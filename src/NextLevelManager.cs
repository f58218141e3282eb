/*
 * Fills the end-of-level screen, then moves on to the next level or into the ending.
 * MoveToNewLevel advances LevelSelectionManager.IndexOfCurrentLevel when another level follows. It
 * then pans the camera, resets the game and hands that level's text asset to LevelSelectionManager
 * before calling StarLoading. When no level follows, it switches to EndGame mode and starts the
 * EndGame coroutine, which clears the scene, plays the end music and later switches to credits.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using Holoville.HOTween;
public class NextLevelManager : Singleton<NextLevelManager> {
	
	public TextMesh Level;
	public TextMesh Score;
	public TextMesh BestScore;
	public Transform ToGo;
		
	public void OnLevelFinished()
	{
		Level.text = Singleton<LevelController>.Instance.LevelName;
		
		int _score = Singleton<GameController>.Instance.CurrentScore;
		
		string NewScore = string.Empty;
		string scorecolor = Utils.ColorToHex(Score.color);
		string Alpha = "66";
		// Pads the score to four digits with dimmed leading zeros; "66" is appended to the hex
		// colour as its alpha. A score of 7 becomes "000" dimmed followed by "7"; four or more
		// digits are shown as they are.
		if(_score.ToString().Length == 1)
		{
			NewScore = "<color=#"+scorecolor+Alpha+">000</color>"+_score.ToString();
		}else if(_score.ToString().Length == 2)
		{
			NewScore = "<color=#"+scorecolor+Alpha+">00</color>"+_score.ToString();
		}else if(_score.ToString().Length == 3)
		{
			NewScore = "<color=#"+scorecolor+Alpha+">0</color>"+_score.ToString();
		}else
		{
			NewScore = _score.ToString();
		}
		
		Score.text = NewScore;
	}
	
	public void GoToNextLevel()
	{
		StartCoroutine(MoveToNewLevel());
	}


	public void StartEndGame(){
		StartCoroutine(EndGame());
	}

	/// <summary>
	/// Waits 1.75 s before clearing the scene, then plays the end music for 8 s before the mode
	/// changes to EndGameCredits.
	/// </summary>
	IEnumerator EndGame(){
		
		yield return new WaitForSeconds(1.75f);
		
		Singleton<LevelSelectionManager>.Instance.ClearObjectsInScene();
		Singleton<GameController>.Instance.Reset();
		Singleton<FeedbackManager>.Instance.ClearChildren();
		Singleton<SoundManager>.Instance.EndMusic.volume =0.75f;
		Singleton<SoundManager>.Instance.EndMusic.Play();
		yield return new WaitForSeconds(8);
		
		Singleton<GameController>.Instance.GameMode = GameController.GameModes.EndGameCredits;
		
		Singleton<CameraController>.Instance.CurrentPos =  Singleton<DifficultyParameters>.Instance.Positions[5].position;
	}

	IEnumerator MoveToNewLevel()
	{
	
		// With 10 levels and index 9, 9 + 1 < 10 fails, so the last level leads to the ending
		// instead of an index past the list.
		if(Singleton<LevelSelectionManager>.Instance.IndexOfCurrentLevel +1 < Singleton<LevelSelectionManager>.Instance.Levels.Count)
		{
			Singleton<LevelSelectionManager>.Instance.IndexOfCurrentLevel ++;
		}else{
			Singleton<GameController>.Instance.GameMode = GameController.GameModes.EndGame;
			Singleton<CameraController>.Instance.CurrentPos =  Singleton<DifficultyParameters>.Instance.Positions[6].position;
			StartEndGame();
			yield break;
		}

		
		// The target is set again each frame until the camera's x, rounded up, equals 45; for
		// example, 44.2 rounds up to 45 and ends the loop.
		while(Mathf.Ceil(Camera.main.transform.position.x) != 45)
		{
			Singleton<CameraController>.Instance.CurrentPos = Singleton<CameraController>.Instance.ConvertVectorToCameraPos(new Vector2(45,0));
			
			yield return new WaitForEndOfFrame();
		}
		
		
		Singleton<GameController>.Instance.Reset();
		Singleton<FeedbackManager>.Instance.ClearChildren(); 
		
		// The camera is placed at the opposite side, x -45, before ToGo becomes its target.
		Camera.main.transform.position = Singleton<CameraController>.Instance.ConvertVectorToCameraPos(new Vector2(-45,0));
		Singleton<CameraController>.Instance.CurrentPos = ToGo.position;
		
		
		// The file name comes from the Levels entry at the new index; if ListOfFiles has no asset
		// with that name, nothing is loaded.
		TextAsset _text = Singleton<LevelSelectionManager>.Instance.ListOfFiles.FirstOrDefault(o=>o.name ==       Singleton<LevelSelectionManager>.Instance.Levels[    Singleton<LevelSelectionManager>.Instance.IndexOfCurrentLevel      ]._i.FileName) as TextAsset;

		if(_text != null)
		{
			Singleton<LevelSelectionManager>.Instance.SelectedTextAsset = _text;

			Singleton<LevelController>.Instance.LevelName = _text.name;

			Singleton<TransitionManager>.Instance.StarLoading();

			Singleton<LevelSelectionManager>.Instance.CheckLevelColor();
		}
	}
}
