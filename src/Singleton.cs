using UnityEngine;

/// <summary>
/// Base of every manager: Instance is the one found in the scene, kept until it is destroyed.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	public static T Instance {
		get {
			if (_instance == null) {
				_instance = (T)FindObjectOfType (typeof(T));
			}
			return _instance;
		}
	}
}
