using Holoville.HOTween;

/// <summary>
/// A level file: the bounces it allows and its pieces, as JSON.Deserialize reads it.
/// </summary>
public class LevelDatas
{
	public int numberOfBounce;
	public Object[] objectCollections;

	public class Object
	{
		public string name;
		public float[] pos;
		public float[] rot;
		public float[] scale;
		public Parameters parameters;
		public Path _path;
		public Path _rotPath;
		public Path _scalePath;
		public Object[] Children;
	}

	public class Parameters
	{
		public int BouncesToAdd;
		public float BoostRatio;
		public float SlowRatio;
		public bool IsPhysical;
		public bool IsDestructible;
		public bool Snap;
	}

	/// <summary>
	/// A tween of the piece through Points (positions, Euler angles or scales).
	/// </summary>
	public class Path
	{
		public float Duration;
		public int Loops;
		public LoopType LoopType;
		public EaseType EaseType;
		public float[][] Points;
	}
}

/// <summary>
/// An entry of the ranking file: which level file it is and whether it is played.
/// </summary>
public class Level
{
	public Infos _i;

	public class Infos
	{
		public string FileName;
		public bool Activated;
	}
}
