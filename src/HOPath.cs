using System.Linq;
using Holoville.HOTween.Plugins;
using UnityEngine;

namespace Holoville.HOTween.HOPath
{
	/// <summary>
	/// A level piece's tween from its level file, which PathManager starts.
	/// </summary>
	public abstract class HOPathBase : MonoBehaviour
	{
		public float Duration;
		public int Loops;
		public LoopType LoopType;
		public EaseType EaseType;
		public Vector3[] Points;

		public void Init (LevelDatas.Path _path)
		{
			Duration = _path.Duration;
			Loops = _path.Loops;
			LoopType = _path.LoopType;
			EaseType = _path.EaseType;
			Points = _path.Points.Select (p => JSON.PosToVector3 (p)).ToArray ();
		}

		public PlugVector3Path MakePlugVector3Path ()
		{
			return new PlugVector3Path (Points);
		}
	}

	/// <summary>
	/// Moves the piece through its points.
	/// </summary>
	public class HOPath : HOPathBase
	{
	}
}
