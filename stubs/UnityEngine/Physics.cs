// Stand-in for the Unity engine (UnityEngine): physics.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity physics with a small solver in which every collider reduces to a world-space
	/// Shape, either a rotated box or the points within a radius of a segment. Raycast and
	/// CheckCapsule test every enabled collider. CharacterController.Move and Rigidbody.Step push
	/// probes out of solid colliders through Sweep. Simulate steps each Rigidbody, then compares
	/// the overlapping trigger pairs with those of the previous step to send enter and exit
	/// messages.
	/// </summary>
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2 }

	[Flags]
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "", "Hologram", "Synth Obstacle", "Contact Trigger", "Ignore All" };

		public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName); }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public class ControllerColliderHit
	{
		public Collider collider;
		public Vector3 point, normal;
		public Transform transform { get { return collider.transform; } }
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public Bounds bounds
		{
			get
			{
				Vector3 lo, hi;
				World().Aabb(out lo, out hi);
				return new Bounds((lo + hi) * 0.5f, hi - lo);
			}
		}

		internal abstract Physics.Shape World();

		internal static float MaxAbs(float a, float b) { return Math.Max(Math.Abs(a), Math.Abs(b)); }

		internal static Physics.Shape Segment(Vector3 c, Vector3 axis, float halfLength, float r)
		{
			float h = Math.Max(0, halfLength - r);
			return new Physics.Shape { a = c - axis * h, b = c + axis * h, r = r };
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = new Vector3(1, 1, 1);

		internal override Physics.Shape World()
		{
			Vector3 s = Vector3.Scale(size, transform.lossyScale) * 0.5f;
			return new Physics.Shape { box = true, a = transform.TransformPoint(center), q = transform.rotation, h = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) };
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override Physics.Shape World()
		{
			Vector3 s = transform.lossyScale, c = transform.TransformPoint(center);
			return new Physics.Shape { a = c, b = c, r = radius * MaxAbs(s.x, MaxAbs(s.y, s.z)) };
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, height = 2;
		public int direction = 1;

		internal override Physics.Shape World()
		{
			Vector3 s = transform.lossyScale;
			float along = direction == 0 ? s.x : direction == 1 ? s.y : s.z;
			float across = direction == 0 ? MaxAbs(s.y, s.z) : direction == 1 ? MaxAbs(s.x, s.z) : MaxAbs(s.x, s.y);
			Vector3 axis = transform.rotation * new Vector3(direction == 0 ? 1 : 0, direction == 1 ? 1 : 0, direction == 2 ? 1 : 0);
			return Segment(transform.TransformPoint(center), axis, height * Math.Abs(along) * 0.5f, radius * across);
		}
	}

	public class CharacterController : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, height = 2, stepOffset = 0.3f;

		internal override Physics.Shape World()
		{
			Vector3 s = transform.lossyScale;
			return Segment(transform.TransformPoint(center), Vector3.up, height * Math.Abs(s.y) * 0.5f, radius * MaxAbs(s.x, s.z));
		}

		// Moves, then pushes the capsule out of solid colliders along their contact normals.
		public CollisionFlags Move(Vector3 motion)
		{
			if (!enabled || !gameObject.activeInHierarchy) return CollisionFlags.None;
			CollisionFlags flags = CollisionFlags.None;
			var hits = new List<ControllerColliderHit>();
			Physics.Shape s = World();
			Vector3 pos = transform.position;
			var probe = new Physics.Shape { a = s.a - pos, b = s.b - pos, r = s.r };
			// Up by stepOffset, across, then down again, so steps lower than stepOffset are climbed.
			float up = motion.x != 0 || motion.z != 0 ? stepOffset : 0;
			var moves = new[] { new Vector3(0, up + Math.Max(motion.y, 0), 0), new Vector3(motion.x, 0, motion.z), new Vector3(0, Math.Min(motion.y, 0) - up, 0) };
			Physics.Sweep(this, ref pos, moves, true, new[] { probe }, Math.Max(s.r * 0.5f, 0.01f), (c, n, p) => {
				flags |= n.y > 0.01f ? CollisionFlags.Below : n.y < -0.01f ? CollisionFlags.Above : CollisionFlags.Sides;
				hits.RemoveAll(h => ReferenceEquals(h.collider, c));
				hits.Add(new ControllerColliderHit { collider = c, point = p, normal = n });
			});
			transform.position = pos;
			foreach (var h in hits)
				gameObject.SendMessage("OnControllerColliderHit", h, SendMessageOptions.DontRequireReceiver);
			return flags;
		}
	}

	// Mass is taken as 1; gravity always acts.
	public class Rigidbody : Component
	{
		public Vector3 velocity;

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			// Velocity changes here at once; Unity applies an added force or impulse only during
			// the next physics step, so its velocity reads unchanged until then.
			velocity += mode == ForceMode.Impulse || mode == ForceMode.VelocityChange ? force : force * Time.fixedDeltaTime;
		}

		internal void Step(float dt)
		{
			velocity += new Vector3(0, -9.81f, 0) * dt;
			Vector3 pos = transform.position;
			Collider c = GetComponent<Collider>();
			if (c == null || !c.enabled || c.isTrigger)
			{
				transform.position = pos + velocity * dt;
				return;
			}
			Physics.Shape s = c.World();
			var probes = new List<Physics.Shape>();
			float step = s.r;
			if (!s.box)
				probes.Add(new Physics.Shape { a = s.a - pos, b = s.b - pos, r = s.r });
			else
			{
				step = Math.Min(s.h.x, Math.Min(s.h.y, s.h.z));
				for (int i = 0; i < 8; i++)
				{
					Vector3 k = s.a - pos + s.q * new Vector3((i & 1) == 0 ? -s.h.x : s.h.x, (i & 2) == 0 ? -s.h.y : s.h.y, (i & 4) == 0 ? -s.h.z : s.h.z);
					probes.Add(new Physics.Shape { a = k, b = k });
				}
			}
			Physics.Sweep(c, ref pos, new[] { velocity * dt }, false, probes.ToArray(), Math.Max(step, 0.01f), (o, n, p) => {
				float v = Vector3.Dot(velocity, n);
				if (v < 0) velocity -= n * v;
			});
			transform.position = pos;
		}
	}

	public static class Physics
	{
		const int DefaultRaycastLayers = ~4;
		static List<Collider[]> ignored = new List<Collider[]>();
		static List<Collider[]> touching = new List<Collider[]>();

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			float len = direction.magnitude;
			if (len < 1e-9f) return false;
			Vector3 d = direction / len;
			bool any = false;
			foreach (Collider c in Live())
			{
				float t;
				Vector3 n;
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.World().Cast(origin, d, out t, out n) && t <= distance)
				{
					distance = t;
					hitInfo = new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = c };
					any = true;
				}
			}
			return any;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
		}

		public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = DefaultRaycastLayers)
		{
			var probe = new Shape { a = start, b = end, r = radius };
			foreach (Collider c in Live())
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && Overlap(probe, c.World()))
					return true;
			return false;
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			ignored.RemoveAll(p => Same(p, collider1, collider2));
			if (ignore) ignored.Add(new[] { collider1, collider2 });
		}

		// Called by the engine after each FixedUpdate: moves rigidbodies, then sends trigger enter/exit.
		internal static void Simulate(float dt)
		{
			ignored.RemoveAll(p => p[0] == null || p[1] == null);
			foreach (Rigidbody rb in Object.FindObjectsOfType(typeof(Rigidbody)))
				rb.Step(dt);
			var all = new List<Collider>(Live());
			var shapes = all.ConvertAll(c => c.World());
			var now = new List<Collider[]>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider x = all[i], y = all[j];
					if ((x.isTrigger || y.isTrigger) && x.gameObject != y.gameObject && (Moves(x) || Moves(y)) && Interact(x, y, true) && Overlap(shapes[i], shapes[j]))
						now.Add(new[] { x, y });
				}
			// Only OnTriggerEnter and OnTriggerExit are sent; Unity also sends OnTriggerStay every
			// physics step while a pair overlaps, and this stub never does.
			foreach (var p in touching)
				if (!now.Exists(q => Same(q, p[0], p[1]))) Send("OnTriggerExit", p);
			foreach (var p in now)
				if (!touching.Exists(q => Same(q, p[0], p[1]))) Send("OnTriggerEnter", p);
			touching = now;
		}

		// As in Unity, two colliders of which neither moves as a body (a Rigidbody or a CharacterController, on it or above it) raise no trigger events.
		static bool Moves(Collider c)
		{
			for (var t = c.transform; t != null; t = t.parent)
				if (t.GetComponent<Rigidbody>() != null || t.GetComponent<CharacterController>() != null) return true;
			return false;
		}

		static void Send(string message, Collider[] p)
		{
			if (p[0] != null) p[0].gameObject.SendMessage(message, p[1], SendMessageOptions.DontRequireReceiver);
			if (p[1] != null) p[1].gameObject.SendMessage(message, p[0], SendMessageOptions.DontRequireReceiver);
		}

		static bool Same(Collider[] p, Collider x, Collider y)
		{
			return ReferenceEquals(p[0], x) && ReferenceEquals(p[1], y) || ReferenceEquals(p[0], y) && ReferenceEquals(p[1], x);
		}

		static IEnumerable<Collider> Live()
		{
			foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
				if (c.enabled) yield return c;
		}

		// The project's layer matrix is not in the repository: "Ignore All" and "Hologram" (what the cursor clicks
		// on the HUD, riding on the player's camera) meet nothing, and trigger events with a "Contact Trigger"
		// collider need both on that layer.
		static bool Interact(Collider x, Collider y, bool trigger)
		{
			int lx = x.gameObject.layer, ly = y.gameObject.layer, none = LayerMask.NameToLayer("Ignore All"), ct = LayerMask.NameToLayer("Contact Trigger"), holo = LayerMask.NameToLayer("Hologram");
			if (lx == none || ly == none || lx == holo || ly == holo || trigger && (lx == ct) != (ly == ct)) return false;
			return !ignored.Exists(p => Same(p, x, y));
		}

		// Moves pos by each motion in steps, pushing the probes (segments relative to pos, with radii) out of
		// solids along the contact normal, or straight up off ground during the last motion when lift is set.
		internal static void Sweep(Collider self, ref Vector3 pos, Vector3[] motions, bool lift, Shape[] probes, float step, Action<Collider, Vector3, Vector3> onHit)
		{
			float ext = 0.1f, path = 0;
			foreach (var p in probes) ext = Math.Max(ext, Math.Max(p.a.magnitude, p.b.magnitude) + p.r + 0.1f);
			foreach (var m in motions) path += m.magnitude;
			var area = new Shape { a = pos, b = pos, r = ext + path };
			var solids = new List<Collider>();
			var shapes = new List<Shape>();
			foreach (Collider c in Live())
			{
				if (c.isTrigger || c.gameObject == self.gameObject || !Interact(self, c, false)) continue;
				Shape s = c.World();
				if (!Meet(area, s)) continue;
				solids.Add(c);
				shapes.Add(s);
			}
			for (int j = 0; j < motions.Length; j++)
			{
				Vector3 motion = motions[j];
				int n = Mathf.Clamp((int)Math.Ceiling(motion.magnitude / step), 1, 100);
				for (int i = 0; i < n; i++)
				{
					pos += motion / n;
					for (int it = 0; it < 4; it++)
					{
						bool moved = false;
						for (int k = 0; k < solids.Count; k++)
							foreach (var p in probes)
							{
								Vector3 at, nrm;
								float d = shapes[k].SegMin(pos + p.a, pos + p.b, out at, out nrm);
								if (d >= p.r) continue;
								pos += lift && j == motions.Length - 1 && nrm.y > 0.1f ? Vector3.up * ((p.r - d) / nrm.y) : nrm * (p.r - d);
								moved = true;
								onHit(solids[k], nrm, at - nrm * d);
							}
						if (!moved) break;
					}
				}
			}
		}

		static bool Meet(Shape x, Shape y)
		{
			Vector3 xl, xh, yl, yh;
			x.Aabb(out xl, out xh);
			y.Aabb(out yl, out yh);
			return xl.x <= yh.x && yl.x <= xh.x && xl.y <= yh.y && yl.y <= xh.y && xl.z <= yh.z && yl.z <= xh.z;
		}

		internal static bool Overlap(Shape x, Shape y)
		{
			if (!Meet(x, y)) return false;
			Vector3 at, n;
			if (!x.box) return y.SegMin(x.a, x.b, out at, out n) < x.r;
			if (!y.box) return x.SegMin(y.a, y.b, out at, out n) < y.r;
			var axes = new List<Vector3>();
			for (int i = 0; i < 3; i++) axes.Add(x.q * Shape.Axis(i, 1));
			for (int i = 0; i < 3; i++) axes.Add(y.q * Shape.Axis(i, 1));
			for (int i = 0; i < 3; i++)
				for (int j = 3; j < 6; j++) axes.Add(Vector3.Cross(axes[i], axes[j]));
			foreach (var l in axes)
				if (l.sqrMagnitude > 1e-10f && Math.Abs(Vector3.Dot(y.a - x.a, l)) > x.Extent(l) + y.Extent(l)) return false;
			return true;
		}

		// A collider in world space: a box (centre a, half extents h, rotation q) or the points
		// within r of the segment a-b (sphere, capsule).
		internal struct Shape
		{
			public bool box;
			public Vector3 a, b, h;
			public float r;
			public Quaternion q;

			internal static Vector3 Axis(int i, float s) { return new Vector3(i == 0 ? s : 0, i == 1 ? s : 0, i == 2 ? s : 0); }
			static float C(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }

			public float Extent(Vector3 l)
			{
				return Math.Abs(Vector3.Dot(q * Axis(0, h.x), l)) + Math.Abs(Vector3.Dot(q * Axis(1, h.y), l)) + Math.Abs(Vector3.Dot(q * Axis(2, h.z), l));
			}

			public void Aabb(out Vector3 lo, out Vector3 hi)
			{
				if (box)
				{
					Vector3 e = new Vector3(Extent(Axis(0, 1)), Extent(Axis(1, 1)), Extent(Axis(2, 1)));
					lo = a - e;
					hi = a + e;
					return;
				}
				lo = new Vector3(Math.Min(a.x, b.x) - r, Math.Min(a.y, b.y) - r, Math.Min(a.z, b.z) - r);
				hi = new Vector3(Math.Max(a.x, b.x) + r, Math.Max(a.y, b.y) + r, Math.Max(a.z, b.z) + r);
			}

			// Signed distance from p to the surface (negative inside) and the outward normal there.
			public float Sdf(Vector3 p, out Vector3 n)
			{
				if (!box)
				{
					Vector3 ab = b - a;
					float l2 = Vector3.Dot(ab, ab);
					Vector3 d = p - (l2 > 0 ? a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l2) : a);
					float m = d.magnitude;
					n = m > 1e-6f ? d / m : Vector3.up;
					return m - r;
				}
				Vector3 l = Quaternion.Inverse(q) * (p - a);
				Vector3 o = new Vector3(Math.Max(Math.Abs(l.x) - h.x, 0), Math.Max(Math.Abs(l.y) - h.y, 0), Math.Max(Math.Abs(l.z) - h.z, 0));
				if (o.sqrMagnitude > 0)
				{
					n = q * new Vector3(l.x < 0 ? -o.x : o.x, l.y < 0 ? -o.y : o.y, l.z < 0 ? -o.z : o.z).normalized;
					return o.magnitude;
				}
				int k = 0;
				for (int i = 1; i < 3; i++)
					if (Math.Abs(C(l, i)) - C(h, i) > Math.Abs(C(l, k)) - C(h, k)) k = i;
				n = q * Axis(k, C(l, k) < 0 ? -1 : 1);
				return Math.Abs(C(l, k)) - C(h, k);
			}

			// Smallest signed distance along the segment p0-p1 (convex, so a ternary search finds it).
			public float SegMin(Vector3 p0, Vector3 p1, out Vector3 at, out Vector3 n)
			{
				float lo = 0, hi = 1;
				Vector3 d = p1 - p0;
				if (d.sqrMagnitude > 1e-12f)
					for (int i = 0; i < 40; i++)
					{
						float m1 = lo + (hi - lo) / 3, m2 = hi - (hi - lo) / 3;
						if (Sdf(p0 + d * m1, out n) < Sdf(p0 + d * m2, out n)) hi = m2;
						else lo = m1;
					}
				at = p0 + d * ((lo + hi) * 0.5f);
				return Sdf(at, out n);
			}

			// First hit of the ray o + t d (d unit); a ray starting inside hits nothing, as in Unity.
			public bool Cast(Vector3 o, Vector3 d, out float t, out Vector3 n)
			{
				t = float.PositiveInfinity;
				if (Sdf(o, out n) <= 0) return false;
				if (box)
				{
					Quaternion qi = Quaternion.Inverse(q);
					Vector3 lo = qi * (o - a), ld = qi * d;
					float tin = float.NegativeInfinity;
					int ax = 0;
					for (int i = 0; i < 3; i++)
					{
						float oo = C(lo, i), dd = C(ld, i), hh = C(h, i);
						if (Math.Abs(dd) < 1e-9f)
						{
							if (Math.Abs(oo) > hh) return false;
							continue;
						}
						float t1 = (-hh - oo) / dd, t2 = (hh - oo) / dd;
						if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
						if (t1 > tin) { tin = t1; ax = i; }
						t = Math.Min(t, t2);
					}
					if (tin > t || tin < 0) return false;
					t = tin;
					n = q * Axis(ax, C(ld, ax) > 0 ? -1 : 1);
					return true;
				}
				HitSphere(o, d, a, ref t);
				HitSphere(o, d, b, ref t);
				Vector3 ab = b - a;
				float len = ab.magnitude;
				if (len > 1e-6f)
				{
					Vector3 u = ab / len, w = o - a;
					Vector3 dp = d - u * Vector3.Dot(d, u), wp = w - u * Vector3.Dot(w, u);
					float A = Vector3.Dot(dp, dp), B = Vector3.Dot(dp, wp), disc = B * B - A * (Vector3.Dot(wp, wp) - r * r);
					if (A > 1e-12f && disc >= 0)
					{
						float tc = (-B - Mathf.Sqrt(disc)) / A, y = Vector3.Dot(w + d * tc, u);
						if (tc >= 0 && y >= 0 && y <= len && tc < t) t = tc;
					}
				}
				if (float.IsInfinity(t)) return false;
				Sdf(o + d * t, out n);
				return true;
			}

			void HitSphere(Vector3 o, Vector3 d, Vector3 c, ref float t)
			{
				Vector3 m = o - c;
				float b = Vector3.Dot(m, d), disc = b * b - (Vector3.Dot(m, m) - r * r);
				if (disc < 0) return;
				float s = -b - Mathf.Sqrt(disc);
				if (s >= 0 && s < t) t = s;
			}
		}
	}
}
