namespace Holoville.HOTween.HORot
{
	/// <summary>
	/// Turns the piece through its points, Euler angles in degrees.
	/// </summary>
	public class HORot : HOPath.HOPathBase
	{
	}
}
