using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween;
using Holoville.HOTween.HOPath;
using Holoville.HOTween.HORot;
using Holoville.HOTween.HOScale;
using System;
using Newtonsoft.Json;
#if UNITY_EDITOR
using UnityEditor;
#endif
[ExecuteInEditMode]
public partial class LevelSelectionManager : Singleton<LevelSelectionManager> {
	
	internal TextAsset SelectedTextAsset;
	public Transform LevelContainer;
	public float YSpace = 20;
	public GameObject LevelPrefab;
	public float ButtonYStartPos = 6.5f;
	public GameObject LevelButtonPrefab;
	public Transform ToGo;
	public float Space;
	public List<Level> Levels;
	public int[] Stacks;
	internal List<UnityEngine.Object> ListOfFiles;
	public int IndexOfCurrentLevel = 0;
	public LevelDatas LevelData;
	
	private Vector3 CurrentPos;
	public List<LevelButton> ListOfLevelButton = new List<LevelButton>();
	private int CurrentY = 0;
	public Transform LevelButtonContainer;
	public int CurrentStack;
	public GameObject Container;
	
	void Start()
	{
		CurrentPos = LevelContainer.transform.localPosition;
	}
	void Update()
	{
		if(Singleton<GameController>.Instance.GameMode == GameController.GameModes.LevelMenu){
			if(!Container.activeSelf)
                Container.SetActive(true);

			if(LevelContainer.transform.localPosition != CurrentPos)
			{
				LevelContainer.transform.localPosition = Vector3.Lerp(LevelContainer.transform.localPosition, CurrentPos, 12  * Time.deltaTime);
			}
			
			if(Singleton<TouchManager>.Instance.CurrentGesture == TouchManager.Gestures.SwipeDown && CurrentY >0){
	
				GoUp ();
			}
			if(Singleton<TouchManager>.Instance.CurrentGesture == TouchManager.Gestures.SwipeUp && ((CurrentY + 1) * YSpace) < (Stacks.Length * YSpace))
			{
				GoDown();
			}
		}else{
			if(Container.activeSelf)
                Container.SetActive(false);
	    }
	}
	
	public void CreateJSONLevel(LevelDatas lvlDatas){
		if(Singleton<LevelController>.Instance != null)
		{
			ClearObjectsInScene();
			
			Singleton<SoundManager>.Instance.ResetOccurence();
		
			//Sets the number of bounces 
			Singleton<GameController>.Instance.Bounces = Singleton<LevelController>.Instance.PersistentNumberOfBounces;
			Singleton<FeedbackManager>.Instance.UpdateCounter();
			
			//Update the level infos in game
			Singleton<FeedbackManager>.Instance.UpdateLevelInfos((Singleton<LevelSelectionManager>.Instance.IndexOfCurrentLevel + 1).ToString(), Singleton<LevelController>.Instance.LevelName);
			
			//For each object in the level, really create it
			if(lvlDatas.objectCollections != null && lvlDatas.objectCollections.Length > 0)
			{
				foreach(LevelDatas.Object _obj in lvlDatas.objectCollections)
				{
					if(_obj.name != string.Empty){
					
						UnityEngine.Object _prefab =  PrefabsCollection.Instance.listOfPrefabs.FirstOrDefault(o=>o.name == _obj.name);
						if(_prefab != null){
							//Instanciate the object
							GameObject _go = Instantiate(_prefab) as GameObject;
							_go.name = _obj.name;
							//Sets its pos, rot and scale
							_go.transform.position = JSON.PosToVector3(_obj.pos);
							_go.transform.rotation = JSON.RotToQuaternion(_obj.rot);
							_go.transform.localScale = JSON.PosToVector3(_obj.scale);
							
							//If the current instanciated object has a PrefabParameter Script
							if(_obj.parameters != null && _go.GetComponent<PrefabParameters>())
							{
								//Add the Animation Component to the instanciated object
								if(_obj._path != null)
								{
									_go.AddComponent<HOPath>().Init(_obj._path);
									
									//sets the animation in the PrefabParameter script
									_go.GetComponent<PrefabParameters>().IsAnimated = true;
								}
								
								//Add the Rotation Component to the instanciated object
								if(_obj._rotPath != null)
								{
									_go.AddComponent<HORot>().Init(_obj._rotPath);
									//sets the rotation in the PrefabParameter script
									_go.GetComponent<PrefabParameters>().IsRotated = true;
								}
								
								//Add the scaling Component to the instanciated object
								if(_obj._scalePath != null)
								{
									_go.AddComponent<HOScale>().Init(_obj._scalePath);
									//sets the scaling in the PrefabParameter script
									_go.GetComponent<PrefabParameters>().IsScaled = true;
								}
								
								//Add a rigibody (for TV Sets for example)
								if(_obj.parameters.IsPhysical)
								{
									_go.GetComponent<PrefabParameters>().AddRBAndSet();
								}
								
								//Add a glass material
								if(_obj.parameters.IsDestructible)
								{
									_go.GetComponent<PrefabParameters>().AddMatAndSet();
								}
								
								//updates the parameters of the item
								_go.GetComponent<PrefabParameters>().UpdateParameters(_obj.parameters);
								
								//If the current object is a parent
								if(_obj.name == "ChildContainer" && _obj.Children != null && _obj.Children.Length > 0)
								{
									foreach(LevelDatas.Object _childObj in _obj.Children)
									{
										UnityEngine.Object _childObject =  PrefabsCollection.Instance.listOfPrefabs.FirstOrDefault(o=>o.name == _childObj.name);
										
										if(_childObject != null){
											GameObject _child = Instantiate(_childObject) as GameObject;
											_child.name = _childObj.name;
											_child.transform.position =JSON.PosToVector3(_childObj.pos);
											_child.transform.rotation = JSON.RotToQuaternion(_childObj.rot);
											_child.transform.localScale = JSON.PosToVector3(_childObj.scale);
										
											if(_childObj.parameters != null && _child.GetComponent("PrefabParameters"))
											{
												_child.GetComponent<PrefabParameters>().UpdateParameters(_childObj.parameters);
												
												if(_childObj._path != null)
												{
													_child.AddComponent<HOPath>().Init(_childObj._path);
													_child.GetComponent<PrefabParameters>().IsAnimated = true;
												}
												
												if(_childObj._rotPath != null)
												{
													_child.AddComponent<HORot>().Init(_childObj._rotPath);
													_child.GetComponent<PrefabParameters>().IsRotated = true;
												}
												
												if(_childObj._scalePath != null)
												{
													_child.AddComponent<HOScale>().Init(_childObj._scalePath);
													_child.GetComponent<PrefabParameters>().IsScaled = true;
												}
												
												//If is phyisical, add a rigidbody
												if(_childObj.parameters.IsPhysical)
												{
													_child.GetComponent<PrefabParameters>().AddRBAndSet();
												} 
												
												//If is destructible, add a glass material
												if(_childObj.parameters.IsDestructible)
												{
													_child.GetComponent<PrefabParameters>().AddMatAndSet();
												}
											}
											
											//Put the child into its parent
											_child.transform.parent = _go.transform;
										}
									}
								}
							}
						}
					}
				}
			}
			
			//Refresh the list in LevelController
			Singleton<LevelController>.Instance.RefreshList();
			//Add bounds for the mesh collider
			Singleton<LevelController>.Instance.AddBounds();
		}
	}
	
	public	IEnumerator RestartJSONLevel(LevelDatas lvlDatas){
		
		if(Singleton<LevelController>.Instance != null)
		{
			ClearDestructibleObjects();
			
			//Waits 1 frame to make the engine notice that all objects has been destroyed.
			yield return new WaitForFixedUpdate();
		
			//Sets the number of bounces 
			Singleton<GameController>.Instance.Bounces = Singleton<LevelController>.Instance.PersistentNumberOfBounces;
			Singleton<FeedbackManager>.Instance.UpdateCounter();
			
			//Update the level infos in game
			Singleton<FeedbackManager>.Instance.UpdateLevelInfos((Singleton<LevelSelectionManager>.Instance.IndexOfCurrentLevel + 1).ToString()
				, Singleton<LevelController>.Instance.LevelName);
			
			//For each object in the level, really create it
			if(lvlDatas.objectCollections != null && lvlDatas.objectCollections.Length > 0)
			{
				foreach(LevelDatas.Object _obj in lvlDatas.objectCollections)
				{
					if(_obj.name == "Ball"){
					
						UnityEngine.Object _prefab =  PrefabsCollection.Instance.listOfPrefabs.FirstOrDefault(o=>o.name == _obj.name);
						//Instanciate the object
						GameObject _go = Instantiate(_prefab) as GameObject;
						_go.name = _obj.name;
						//Sets its pos, rot and scale
						_go.transform.position = JSON.PosToVector3(_obj.pos);
						_go.transform.rotation = JSON.RotToQuaternion(_obj.rot);
						_go.transform.localScale = JSON.PosToVector3(_obj.scale);
						//updates the parameters of the item
						_go.GetComponent<PrefabParameters>().UpdateParameters(_obj.parameters);
					}
				}
			}
			//Refresh the list in LevelController
			Singleton<LevelController>.Instance.RefreshList();
		}
	}
	
	#region Level Selection Menu
	
	public void GoUp()
	{
		CurrentY--;
		CurrentPos = new Vector3(LevelContainer.transform.localPosition.x,CurrentY * YSpace);
		
		Singleton<TouchManager>.Instance.HandleGesture();
		
		if(CurrentY < Singleton<ColorManager>.Instance.Colors.Length)
		{
			Singleton<ColorManager>.Instance.CurrentThemeIndex=CurrentY;
			Singleton<ColorManager>.Instance.ChangeColors();	
		}
	}
	
	public void GoDown()
	{
		CurrentY++;
		CurrentPos = new Vector3(LevelContainer.transform.localPosition.x,CurrentY * YSpace);
		
		Singleton<TouchManager>.Instance.HandleGesture();

		if(CurrentY < Singleton<ColorManager>.Instance.Colors.Length)
		{
			Singleton<ColorManager>.Instance.CurrentThemeIndex=CurrentY;
			Singleton<ColorManager>.Instance.ChangeColors();	
		}
	}
	
	
	public void ClearObjectsInScene(){
		if( Singleton<LevelController>.Instance.GameObjectsInLevel.Length > 0)
		{
			foreach(Transform _transf in Singleton<LevelController>.Instance.transform)
			{
				Destroy(_transf.gameObject);
			}
		}
		
		Singleton<LevelController>.Instance.RefreshList();
	}
	
	public void ReadLevelFile()
	{
		if(LevelContainer.childCount == 0)
		{
			UnityEngine.Object _json = Resources.Load("_temp.rank");
			
			TextAsset _text = _json as TextAsset;
			LoadLevelFromJSONTextAsset(_text.text);
			
			StartCoroutine(CreateLevelGrid(Levels));
		}
		GetCurrentStack();
	}

	public void GetCurrentStack()
	{
		int _increment = -1;
		for(int i =0; i < Stacks.Length; i++)
		{
			_increment = _increment + Stacks[i];
			if(_increment >= Singleton<SaveManager>.Instance.UnlockedLevels)
			{
				CurrentStack = i+1;
				break;
			}
		}
	}
	
	public void GoToSelectionMenu()
	{
		Singleton<SoundManager>.Instance.AddSFX(1,false, false, 0);
		ReadLevelFile();
	}
	
	public void Continue()
	{
		Singleton<SoundManager>.Instance.AddSFX(0, false, false, 0);
		
		if(Singleton<SaveManager>.Instance.UnlockedLevels < Singleton<LevelSelectionManager>.Instance.Levels.Count)
		{
			TextAsset _text = ListOfFiles.FirstOrDefault(o=>o.name == ListOfLevelButton[Singleton<SaveManager>.Instance.UnlockedLevels].LevelName) as TextAsset;

			if(_text != null)
			{
				SelectedTextAsset = _text;
				IndexOfCurrentLevel = ListOfLevelButton[Singleton<SaveManager>.Instance.UnlockedLevels].Index ;
				Singleton<LevelController>.Instance.LevelName = ListOfLevelButton[Singleton<SaveManager>.Instance.UnlockedLevels].LevelName;
				Singleton<TransitionManager>.Instance.StarLoading();
				
				CheckLevelColor();
				
			}
		}
		else{
			TextAsset _text = ListOfFiles.FirstOrDefault(o=>o.name == ListOfLevelButton[0].LevelName) as TextAsset;

			if(_text != null)
			{
				SelectedTextAsset = _text;
				IndexOfCurrentLevel = ListOfLevelButton[0].Index ;
				Singleton<LevelController>.Instance.LevelName = ListOfLevelButton[0].LevelName;
				Singleton<TransitionManager>.Instance.StarLoading();
				
				CheckLevelColor();
			}
		}
	}
	
	
	IEnumerator CreateLevelGrid(List<Level> _list)
	{
		Vector3 iniButtonContainerPos = LevelButtonContainer.localPosition;
		LevelButtonContainer.transform.localPosition = new Vector3(iniButtonContainerPos.x,-ButtonYStartPos,0);

		int ID = 0;
		for(int i =0; i < Stacks.Length; i++)
		{
			GameObject stackContainer = new GameObject();
			stackContainer.transform.parent = LevelContainer;
				
			float X = 0;
			float Y = 0;
			
			int evenCount;
			if(Stacks[i]%2 == 0)
			{
				evenCount = Stacks[i];
			}else{
				evenCount = Stacks[i]+1;
			}
			
			int rows;
			int collums;
			
			if((float)evenCount / 2 > 3.01f)
			{
				rows = (int)Mathf.Ceil((float)evenCount / 3);
				collums = 3; 
			}else{
				rows = evenCount / 2;
				collums = 2;
			}
			
			Vector2 TempFirstPos = new Vector2(-Space/collums, Space/rows);
			for(int j = 0; j < Stacks[i]; j++)
			{		
									
				GameObject _level = Instantiate(LevelPrefab) as GameObject;
				
				_level.transform.parent = stackContainer.transform;
				_level.transform.localPosition = new Vector3(TempFirstPos.x + X * Space, TempFirstPos.y + Y * Space, 0);
				
				
				_level.transform.GetComponent<LevelButton>().SetInfos(_list[ID]._i.FileName, ToGo, ID);
				ListOfLevelButton.Add(_level.transform.GetComponent<LevelButton>());
				
				X++;
				if(X >= collums)
				{
					X = 0;
					Y--;
				}
				ID ++;
			}
			
			Utils.CenterOnChildren(stackContainer.transform);
			stackContainer.transform.localPosition = new Vector3(0,-YSpace * i,0);
			
			GameObject levelButton = Instantiate(LevelButtonPrefab) as GameObject;
			levelButton.transform.parent = LevelButtonContainer;
			levelButton.transform.localPosition = new Vector3(0, -(float)i/Stacks.Length * ButtonYStartPos * 2);
			if(i < Singleton<ColorManager>.Instance.Colors.Length-1)
			{
				levelButton.renderer.material.color = Singleton<ColorManager>.Instance.Colors[i].Foreground;
				levelButton.transform.GetChild(0).renderer.material.color = Singleton<ColorManager>.Instance.Colors[i].BackGround;
			}else{
				levelButton.renderer.material.color = Singleton<ColorManager>.Instance.Colors[Singleton<ColorManager>.Instance.Colors.Length-1].Foreground;
				levelButton.transform.GetChild(0).renderer.material.color 
					= Singleton<ColorManager>.Instance.Colors[Singleton<ColorManager>.Instance.Colors.Length-1].BackGround;
			}
			levelButton.GetComponent<LevelButton>().Index = i;
			
			
			yield return new WaitForEndOfFrame();
		}
		
		Utils.CenterOnChildren(LevelButtonContainer.transform);
		LevelButtonContainer.transform.localPosition = iniButtonContainerPos;
		
		
		CheckLockedLevels();
	}
	
	void LoadLevelFromJSONTextAsset(string _text)
	{
		if(_text != string.Empty)
		{
			LevelRankingDatas _lvlRank = (LevelRankingDatas) JsonConvert.DeserializeObject(_text, typeof(LevelRankingDatas));
			
			List<Level> _listOfLevel = _lvlRank.listOfLevel.ToList();
			
			ListOfFiles = Resources.LoadAll("JSONLevels").ToList();
			List<Level> newList = new List<Level>();
			foreach(Level _lvlLoaded in _listOfLevel)
			{
				if(_lvlLoaded._i.Activated == false)
				{
					newList.Add(_lvlLoaded);
				}
			}
			foreach(Level _lvlloaded in newList)
			{
				_listOfLevel.Remove(_lvlloaded);
			}
			
			Stacks = _lvlRank.stacks;
			Levels = _listOfLevel;
		}
	}
	
	public void OnLevelButtonPressed(int _id)
	{
		CurrentY = _id;
		CurrentPos = new Vector3(LevelContainer.transform.localPosition.x,CurrentY * YSpace);
		
		if(CurrentY < Singleton<ColorManager>.Instance.Colors.Length)
		{
			Singleton<ColorManager>.Instance.CurrentThemeIndex = CurrentY;
			Singleton<ColorManager>.Instance.ChangeColors();	
		}
	}
	
	public void CheckLevelColor()
	{
		//Checks in which group is the current level
		int _increment = 0;
		for(int i =0; i < Stacks.Length; i++)
		{
			_increment = _increment + Stacks[i];
			if(_increment > IndexOfCurrentLevel)
			{
				if(i < Singleton<ColorManager>.Instance.Colors.Length)
				{
					Singleton<ColorManager>.Instance.CurrentThemeIndex = i;
					Singleton<ColorManager>.Instance.ChangeColors();	
					
					CurrentY = i;
					CurrentPos = new Vector3(LevelContainer.transform.localPosition.x,CurrentY * YSpace);
					
				}
				break;
			}
		}
	}
	
	public void CheckLockedLevels()
	{
		int _numberOfLvlUnlocked = Singleton<SaveManager>.Instance.UnlockedLevels;
	
		
		for(int i = 0; i < ListOfLevelButton.Count; i++)
		{
			if(i < _numberOfLvlUnlocked +1)
			{
				ListOfLevelButton[i].Unlock();
			}else{
				ListOfLevelButton[i].Lock();
			}
		}
	}

#endregion

	public IEnumerator ReadJSONFileAndPlay(){		
		if(SelectedTextAsset !=null){
			
			LevelData = JSON.Deserialize(SelectedTextAsset.text);
			if(LevelData != null)
			{
				Singleton<LevelController>.Instance.PersistentNumberOfBounces = LevelData.numberOfBounce;
				Singleton<LevelController>.Instance.LevelName = SelectedTextAsset.name;
				yield return new WaitForEndOfFrame();

				CreateJSONLevel(LevelData);
				
				SelectedTextAsset = null;
			}
		}
	}
}

public class LevelRankingDatas
{
	public Level[] listOfLevel;
	public int[] stacks;
}
