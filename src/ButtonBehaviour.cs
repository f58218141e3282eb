using UnityEngine;

/// <summary>
/// A scene button: a tap on its collider sends Method to Target, or to its own object when no
/// Target is set.
/// </summary>
public class ButtonBehaviour : MonoBehaviour
{
	public GameObject Target;
	public string Method;

	void OnMouseUpAsButton ()
	{
		if (Target != null) {
			Target.SendMessage (Method);
		} else {
			SendMessage (Method);
		}
	}
}
