// Stand-in for Unity's 2D physics (UnityEngine), which cannot run here: plain bodies without
// gravity, circle and box colliders (a polygon collides as its points' box), trigger
// enter/stay/exit, OnCollisionEnter2D with bounce, sleep at rest, and raycasts.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode2D { Force, Impulse }

	public class PhysicsMaterial2D : Object
	{
		public float bounciness;

		public PhysicsMaterial2D(string name) { this.name = name; }
	}

	public class Rigidbody2D : Component
	{
		internal Vector2 v;
		internal bool asleep;
		internal float stillTime;

		public float mass = 1;
		public bool isKinematic;

		public Vector2 velocity
		{
			get { return v; }
			set { v = value; if (value.sqrMagnitude > 0) WakeUp(); }
		}

		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			v += force / mass * (mode == ForceMode2D.Impulse ? 1 : Time.fixedDeltaTime);
			WakeUp();
		}

		public void AddRelativeForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) { AddForce(transform.rotation * force, mode); }

		public void Sleep() { asleep = true; v = Vector2.zero; }
		public void WakeUp()
		{
			if (asleep) stillTime = 0;
			asleep = false;
		}
	}

	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;
		public PhysicsMaterial2D sharedMaterial;

		internal abstract Physics2D.Shape Shape();
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal override Physics2D.Shape Shape()
		{
			Vector3 s = transform.lossyScale;
			return new Physics2D.Shape { c = transform.position, r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)), circle = true };
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		internal override Physics2D.Shape Shape() { return Physics2D.Box(transform, Vector2.zero, size / 2); }
	}

	public class PolygonCollider2D : Collider2D
	{
		public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0, 0.5f) };

		internal override Physics2D.Shape Shape()
		{
			Vector2 min = points[0], max = points[0];
			foreach (var p in points) {
				min = new Vector2(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y));
				max = new Vector2(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
			}
			return Physics2D.Box(transform, (min + max) / 2, (max - min) / 2);
		}
	}

	public class Collision2D
	{
		public GameObject gameObject;
		public Transform transform;
		public Collider2D collider;
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point, normal;
		public float distance;
	}

	public static class Physics2D
	{
		internal struct Shape
		{
			public Vector2 c, ax, ay, h;
			public float r;
			public bool circle;
		}

		static HashSet<long> triggers = new HashSet<long>();
		static HashSet<long> contacts = new HashSet<long>();
		static readonly Dictionary<int, Collider2D> byId = new Dictionary<int, Collider2D>();

		internal static void Reset()
		{
			triggers.Clear();
			contacts.Clear();
			byId.Clear();
		}

		internal static Shape Box(Transform t, Vector2 centre, Vector2 half)
		{
			Vector3 s = t.lossyScale;
			Quaternion q = t.rotation;
			Vector2 ax = q * Vector3.right, ay = q * Vector3.up;
			return new Shape { c = (Vector2)t.position + ax * centre.x * s.x + ay * centre.y * s.y, ax = ax, ay = ay, h = new Vector2(Mathf.Abs(half.x * s.x), Mathf.Abs(half.y * s.y)) };
		}

		static bool Valid(Collider2D c) { return c && c.enabled && c.go.inScene && c.go.activeInHierarchy; }

		static IEnumerable<Collider2D> Colliders() { return Host.FindAll(typeof(Collider2D)).Cast<Collider2D>().Where(Valid); }

		static long Key(Collider2D a, Collider2D b)
		{
			byId[a.id] = a;
			byId[b.id] = b;
			return a.id < b.id ? (long)a.id << 32 | (uint)b.id : (long)b.id << 32 | (uint)a.id;
		}

		static Collider2D First(long key) { return byId[(int)(key >> 32)]; }
		static Collider2D Second(long key) { return byId[(int)key]; }

		/// <summary>
		/// Moves every body in sub-steps no longer than its radius. A pair with a body sends trigger
		/// enter/stay/exit or, when both are solid, OnCollisionEnter2D on first contact, pushes the
		/// body out and reflects its velocity by the larger bounciness.
		/// </summary>
		internal static void Step(float dt)
		{
			var touchedTriggers = new HashSet<long>();
			var touchedContacts = new HashSet<long>();
			List<Collider2D> colliders = Colliders().ToList();
			foreach (Rigidbody2D body in Host.FindAll(typeof(Rigidbody2D)).ToList()) {
				if (!body || !body.go.activeInHierarchy) continue;
				// Kinematic bodies are never moved by their velocity here. A kinematic Rigidbody2D
				// in Unity keeps moving at the velocity a script sets, ignoring forces.
				bool moving = !body.isKinematic && !body.asleep;
				int n = 1;
				if (moving) {
					Collider2D own = body.go.collider2D;
					Shape s = own != null ? own.Shape() : new Shape { r = 1, circle = true };
					float reach = Mathf.Max(s.circle ? s.r : Mathf.Min(s.h.x, s.h.y), 0.01f);
					n = Mathf.Clamp((int)Mathf.Ceil(body.v.magnitude * dt / reach), 1, 200);
				}
				for (int i = 0; i < n && body; i++) {
					if (moving) body.transform.position += (Vector3)(body.v * (dt / n));
					Resolve(body, colliders, touchedTriggers, touchedContacts);
				}
				if (!body || body.isKinematic || body.asleep) continue;
				body.stillTime = body.v.magnitude < 0.01f ? body.stillTime + dt : 0;
				if (body.stillTime >= 0.5f) body.Sleep();
			}
			foreach (long key in triggers.ToList()) {
				Collider2D a = First(key), b = Second(key);
				// A pair whose collider was disabled or deactivated is dropped without
				// OnTriggerExit2D. Unity by default sends the exit callback when a collider is
				// disabled.
				if (!Valid(a) || !Valid(b)) triggers.Remove(key);
				else if (touchedTriggers.Contains(key)) Notify(a, b, "OnTriggerStay2D");
				else {
					triggers.Remove(key);
					Notify(a, b, "OnTriggerExit2D");
				}
			}
			contacts = touchedContacts;
		}

		static void Notify(Collider2D a, Collider2D b, string message)
		{
			Host.SendMessage(a.gameObject, message, false, b);
			if (Valid(a) && Valid(b)) Host.SendMessage(b.gameObject, message, false, a);
		}

		static void Resolve(Rigidbody2D body, List<Collider2D> colliders, HashSet<long> touchedTriggers, HashSet<long> touchedContacts)
		{
			foreach (Collider2D own in body.go.components.OfType<Collider2D>().ToList()) {
				foreach (Collider2D other in colliders) {
					Vector2 n;
					float depth;
					if (!Valid(own) || !Valid(other) || other.go == body.go || !Overlap(own.Shape(), other.Shape(), out n, out depth)) continue;
					long key = Key(own, other);
					if (own.isTrigger || other.isTrigger) {
						touchedTriggers.Add(key);
						if (triggers.Add(key)) Notify(own, other, "OnTriggerEnter2D");
						continue;
					}
					if (body.isKinematic) continue;
					float e = Mathf.Max(own.sharedMaterial ? own.sharedMaterial.bounciness : 0, other.sharedMaterial ? other.sharedMaterial.bounciness : 0);
					Rigidbody2D that = other.go.rigidbody2D;
					if (that != null && !that.isKinematic) {
						body.transform.position -= (Vector3)(n * depth / 2);
						that.transform.position += (Vector3)(n * depth / 2);
						float vn = Vector2.Dot(body.v - that.v, n);
						if (vn > 0) {
							float j = (1 + e) * vn / (1 / body.mass + 1 / that.mass);
							body.v -= n * j / body.mass;
							that.v += n * j / that.mass;
							that.WakeUp();
						}
					} else {
						body.transform.position -= (Vector3)(n * depth);
						float vn = Vector2.Dot(body.v, n);
						if (vn > 0) body.v -= n * (1 + e) * vn;
					}
					touchedContacts.Add(key);
					if (!contacts.Contains(key)) {
						contacts.Add(key);
						Host.SendMessage(own.gameObject, "OnCollisionEnter2D", false, new Collision2D { gameObject = other.gameObject, transform = other.transform, collider = other });
						if (Valid(own) && Valid(other))
							Host.SendMessage(other.gameObject, "OnCollisionEnter2D", false, new Collision2D { gameObject = own.gameObject, transform = own.transform, collider = own });
					}
				}
			}
		}

		/// <summary>Whether a and b overlap; n points from a to b and depth is how far they overlap.</summary>
		static bool Overlap(Shape a, Shape b, out Vector2 n, out float depth)
		{
			n = Vector2.zero;
			depth = 0;
			if (a.circle && b.circle) {
				Vector2 d = b.c - a.c;
				float dist = d.magnitude;
				if (dist >= a.r + b.r) return false;
				n = dist > 1e-6f ? d / dist : new Vector2(0, 1);
				depth = a.r + b.r - dist;
				return true;
			}
			if (!a.circle && b.circle) {
				bool hit = Overlap(b, a, out n, out depth);
				n = -n;
				return hit;
			}
			if (a.circle) {
				Vector2 d = a.c - b.c;
				float lx = Vector2.Dot(d, b.ax), ly = Vector2.Dot(d, b.ay);
				if (Mathf.Abs(lx) <= b.h.x && Mathf.Abs(ly) <= b.h.y) {
					float px = b.h.x - Mathf.Abs(lx), py = b.h.y - Mathf.Abs(ly);
					n = px < py ? b.ax * -Mathf.Sign(lx) : b.ay * -Mathf.Sign(ly);
					depth = Mathf.Min(px, py) + a.r;
					return true;
				}
				Vector2 closest = b.c + b.ax * Mathf.Clamp(lx, -b.h.x, b.h.x) + b.ay * Mathf.Clamp(ly, -b.h.y, b.h.y);
				Vector2 toBox = closest - a.c;
				float dist = toBox.magnitude;
				if (dist >= a.r) return false;
				n = toBox / dist;
				depth = a.r - dist;
				return true;
			}
			depth = float.MaxValue;
			Vector2 centres = b.c - a.c;
			foreach (Vector2 u in new[] { a.ax, a.ay, b.ax, b.ay }) {
				float ra = a.h.x * Mathf.Abs(Vector2.Dot(a.ax, u)) + a.h.y * Mathf.Abs(Vector2.Dot(a.ay, u));
				float rb = b.h.x * Mathf.Abs(Vector2.Dot(b.ax, u)) + b.h.y * Mathf.Abs(Vector2.Dot(b.ay, u));
				float overlap = ra + rb - Mathf.Abs(Vector2.Dot(centres, u));
				if (overlap <= 0) return false;
				if (overlap < depth) {
					depth = overlap;
					n = u * Mathf.Sign(Vector2.Dot(centres, u));
				}
			}
			return true;
		}

		static bool Contains(Shape s, Vector2 p)
		{
			Vector2 d = p - s.c;
			if (s.circle) return d.magnitude <= s.r;
			return Mathf.Abs(Vector2.Dot(d, s.ax)) <= s.h.x && Mathf.Abs(Vector2.Dot(d, s.ay)) <= s.h.y;
		}

		/// <summary>The collider under a world point, the one nearest the camera first.</summary>
		internal static Collider2D Pick(Vector2 point)
		{
			return Colliders().Where(c => Contains(c.Shape(), point)).OrderBy(c => c.transform.position.z).FirstOrDefault();
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			var best = new RaycastHit2D { distance = distance };
			Vector2 dir = direction.normalized;
			foreach (var c in Colliders()) {
				if ((layerMask & 1 << c.gameObject.layer) == 0) continue;
				float t;
				Vector2 normal;
				if (Ray(c.Shape(), origin, dir, out t, out normal) && t <= best.distance)
					best = new RaycastHit2D { collider = c, point = origin + dir * t, normal = normal, distance = t };
			}
			return best;
		}

		static bool Ray(Shape s, Vector2 o, Vector2 dir, out float t, out Vector2 normal)
		{
			t = 0;
			normal = -dir;
			if (Contains(s, o)) return true;
			if (s.circle) {
				Vector2 m = o - s.c;
				float b = Vector2.Dot(m, dir), c = m.sqrMagnitude - s.r * s.r, disc = b * b - c;
				if (b > 0 || disc < 0) return false;
				t = -b - Mathf.Sqrt(disc);
				normal = (o + dir * t - s.c).normalized;
				return true;
			}
			float tmin = float.MinValue, tmax = float.MaxValue;
			Vector2 rel = o - s.c;
			Vector2[] axes = { s.ax, s.ay };
			float[] half = { s.h.x, s.h.y };
			for (int i = 0; i < 2; i++) {
				float p = Vector2.Dot(rel, axes[i]), d = Vector2.Dot(dir, axes[i]);
				if (Mathf.Abs(d) < 1e-7f) {
					if (Mathf.Abs(p) > half[i]) return false;
					continue;
				}
				float t1 = (-half[i] - p) / d, t2 = (half[i] - p) / d;
				Vector2 n1 = -axes[i];
				if (t1 > t2) { float x = t1; t1 = t2; t2 = x; n1 = axes[i]; }
				if (t1 > tmin) { tmin = t1; normal = n1; }
				tmax = Mathf.Min(tmax, t2);
			}
			if (tmin > tmax || tmin < 0) return false;
			t = tmin;
			return true;
		}
	}
}
