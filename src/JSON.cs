using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// Reads level files; positions, angles and scales are written [x, y, z].
/// </summary>
public static class JSON
{
	public static LevelDatas Deserialize (string _text)
	{
		return JsonConvert.DeserializeObject<LevelDatas> (_text);
	}

	public static Vector3 PosToVector3 (float[] _pos)
	{
		return new Vector3 (_pos [0], _pos [1], _pos [2]);
	}

	/// <summary>
	/// The rotation from Euler angles in degrees.
	/// </summary>
	public static Quaternion RotToQuaternion (float[] _rot)
	{
		return Quaternion.Euler (_rot [0], _rot [1], _rot [2]);
	}
}
