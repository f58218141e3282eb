// Stand-in for the Holoville HOTween tween plug-in, which cannot be had here: tweens that really
// move Vector3, float and Color fields and properties each frame, with easing, delay, loops and
// paths. A hidden "HOTween" object's Update advances them; a tween whose target dies is dropped.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Holoville.HOTween.Plugins;
using UnityEngine;

namespace Holoville.HOTween
{
	public enum EaseType { Linear, EaseOutCubic }

	public enum LoopType { Restart, Yoyo }

	public static class HOTween
	{
		class Updater : MonoBehaviour
		{
			void Update()
			{
				foreach (var t in tweens.ToList()) if (!t.Advance(Time.deltaTime)) tweens.Remove(t);
			}
		}

		static readonly List<Tweener> tweens = new List<Tweener>();
		static Updater updater;

		public static void Init(bool permanentInstance, bool renameInstance, bool allowOverwriteManager) { Start(); }

		public static void Kill() { tweens.Clear(); }

		public static Tweener To(object target, float duration, string property, object endValue)
		{
			return To(target, duration, property, endValue, false, EaseType.Linear, 0);
		}

		public static Tweener To(object target, float duration, string property, object endValue, bool isRelative, EaseType easeType, float delay)
		{
			return Add(new Tweener(target, duration, property, endValue, isRelative, easeType, delay, 1, LoopType.Restart));
		}

		public static Tweener To(object target, float duration, TweenParms p)
		{
			return Add(new Tweener(target, duration, p.property, p.endValue, false, p.ease, 0, p.loops, p.loopType));
		}

		static void Start()
		{
			if (updater != null) return;
			tweens.Clear();
			updater = new GameObject("HOTween").AddComponent<Updater>();
		}

		static Tweener Add(Tweener t)
		{
			Start();
			tweens.Add(t);
			return t;
		}
	}

	public class TweenParms
	{
		internal string property;
		internal object endValue;
		internal int loops = 1;
		internal LoopType loopType;
		internal EaseType ease;

		public TweenParms Prop(string propertyName, object endValue)
		{
			property = propertyName;
			this.endValue = endValue;
			return this;
		}

		/// <summary>-1 loops for ever.</summary>
		public TweenParms Loops(int loops, LoopType loopType)
		{
			this.loops = loops;
			this.loopType = loopType;
			return this;
		}

		public TweenParms Ease(EaseType easeType)
		{
			ease = easeType;
			return this;
		}
	}

	public class Tweener
	{
		readonly object target, to;
		readonly PropertyInfo property;
		readonly FieldInfo field;
		readonly float duration, delay;
		readonly bool relative;
		readonly EaseType ease;
		readonly int loops;
		readonly LoopType loopType;
		object from;
		float elapsed;

		internal Tweener(object target, float duration, string name, object to, bool relative, EaseType ease, float delay, int loops, LoopType loopType)
		{
			this.target = target;
			this.duration = duration;
			this.to = to;
			this.relative = relative;
			this.ease = ease;
			this.delay = delay;
			this.loops = loops;
			this.loopType = loopType;
			property = target.GetType().GetProperty(name);
			if (property == null) field = target.GetType().GetField(name);
		}

		/// <summary>False once the tween is over or its target has died.</summary>
		internal bool Advance(float dt)
		{
			var unityObject = target as UnityEngine.Object;
			if (!ReferenceEquals(unityObject, null) && unityObject == null) return false;
			elapsed += dt;
			if (elapsed < delay) return true;
			if (from == null) from = property != null ? property.GetValue(target) : field.GetValue(target);
			float t = elapsed - delay;
			int loop = duration > 0 ? (int)(t / duration) : int.MaxValue;
			bool done = loops >= 0 && loop >= loops;
			float fraction = done ? 1 : (t - loop * duration) / duration;
			if (done) loop = loops - 1;
			if (loopType == LoopType.Yoyo && loop % 2 == 1) fraction = 1 - fraction;
			if (ease == EaseType.EaseOutCubic) fraction = 1 - (1 - fraction) * (1 - fraction) * (1 - fraction);
			object value = Value(fraction);
			if (property != null) property.SetValue(target, value);
			else field.SetValue(target, value);
			return !done;
		}

		object Value(float e)
		{
			var path = to as PlugVector3Path;
			if (path != null) return path.At(e);
			if (from is Vector3) {
				Vector3 a = (Vector3)from, b = (Vector3)to + (relative ? a : Vector3.zero);
				return a + (b - a) * e;
			}
			if (from is Color) {
				Color a = (Color)from, b = (Color)to;
				return new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e);
			}
			float x = Convert.ToSingle(from), y = Convert.ToSingle(to) + (relative ? x : 0);
			return x + (y - x) * e;
		}
	}
}

namespace Holoville.HOTween.Plugins
{
	/// <summary>A path through its points, walked at an even speed along straight segments.</summary>
	public class PlugVector3Path
	{
		readonly Vector3[] path;

		public PlugVector3Path(Vector3[] p_path) { path = p_path; }

		internal Vector3 At(float t)
		{
			float total = 0;
			for (int i = 1; i < path.Length; i++) total += (path[i] - path[i - 1]).magnitude;
			float left = Mathf.Clamp01(t) * total;
			for (int i = 1; i < path.Length; i++) {
				float segment = (path[i] - path[i - 1]).magnitude;
				if (left <= segment && segment > 0) return path[i - 1] + (path[i] - path[i - 1]) * (left / segment);
				left -= segment;
			}
			return path[path.Length - 1];
		}
	}
}
