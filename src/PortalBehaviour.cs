using UnityEngine;

/// <summary>
/// One portal of a pair: the ball entering its Trigger comes out of PairPortal.
/// </summary>
public class PortalBehaviour : MonoBehaviour
{
	public GameObject PairPortal;
	public Collider2D Trigger;
}
