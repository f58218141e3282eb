using UnityEngine;

/// <summary>
/// A colour theme of the level menu, one per stack of levels.
/// </summary>
[System.Serializable]
public class Colors
{
	public Color BackGround;
	public Color Foreground;
}
