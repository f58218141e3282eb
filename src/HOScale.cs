namespace Holoville.HOTween.HOScale
{
	/// <summary>
	/// Scales the piece through its points.
	/// </summary>
	public class HOScale : HOPath.HOPathBase
	{
	}
}
