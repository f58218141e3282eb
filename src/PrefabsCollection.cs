using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The pieces a level file can name, found by their name.
/// </summary>
public class PrefabsCollection : Singleton<PrefabsCollection>
{
	public List<GameObject> listOfPrefabs;
}
