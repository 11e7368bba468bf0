// Stand-in for UnityEngine's physics (colliders, CharacterController, Rigidbody state, raycasts, trigger messages): AABB world bounds, no simulation.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Collider : Component
	{
		internal static readonly List<Collider> registry = new List<Collider>();
		public Collider() { registry.Add(this); }

		bool _enabled = true;
		public bool enabled { get { return _enabled; } set { _enabled = value; } }
		public bool isTrigger { get; set; }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody r = t.GetComponent<Rigidbody>();
					if (r != null) return r;
				}
				return null;
			}
		}

		// World AABB of a local box (center, size) through this collider's transform.
		internal Bounds BoxBounds(Vector3 center, Vector3 size)
		{
			Vector3 h = size * 0.5f, min = Vector3.zero, max = Vector3.zero;
			if (transform.rotation == Quaternion.identity)
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)));
			}
			for (int i = 0; i < 8; i++)
			{
				Vector3 p = transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
				min = i == 0 ? p : Vector3.Min(min, p);
				max = i == 0 ? p : Vector3.Max(max, p);
			}
			return new Bounds((min + max) * 0.5f, max - min);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		public override Bounds bounds { get { return BoxBounds(center, size); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
				return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
			}
		}
	}

	[System.Flags]
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4, CollidedSides = 1, CollidedAbove = 2, CollidedBelow = 4 }

	public class CharacterController : Collider
	{
		const float Skin = 0.001f, Eps = 1e-5f;
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		public float slopeLimit = 45f;
		public float stepOffset = 0.3f;
		public bool detectCollisions = true;
		public bool isGrounded { get; private set; }
		public Vector3 velocity { get; private set; }
		public CollisionFlags collisionFlags { get; private set; }

		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z));
				float h = Mathf.Max(height * Mathf.Abs(s.y) * 0.5f, r);
				return new Bounds(transform.TransformPoint(center), new Vector3(2f * r, 2f * h, 2f * r));
			}
		}

		// Moves per axis (x, z, then y), stopping at enabled non-trigger colliders (box against box).
		public CollisionFlags Move(Vector3 motion)
		{
			// Unlike Unity's capsule sweep, this Move never reads slopeLimit or stepOffset, so it
			// neither climbs steps nor slides along slopes. Rotation does not matter, because the
			// controller and every obstacle are reduced to world AABBs. Each axis stops a Skin gap
			// short of the nearest blocking box.
			CollisionFlags flags = CollisionFlags.None;
			Vector3 start = transform.position;
			Bounds b = bounds;
			float[] min = Physics.A(b.min), max = Physics.A(b.max), m = Physics.A(motion);
			List<Collider> obstacles = new List<Collider>();
			List<float[]> omins = new List<float[]>(), omaxs = new List<float[]>();
			foreach (Collider c in Physics.Live())
			{
				if (c == this || c.isTrigger || c.transform.IsChildOf(transform) || Physics.Ignored(this, c)) continue;
				Bounds o = c.bounds;
				obstacles.Add(c);
				omins.Add(Physics.A(o.min));
				omaxs.Add(Physics.A(o.max));
			}
			foreach (int k in new int[] { 0, 2, 1 })
			{
				float d = m[k];
				if (d == 0f) continue;
				int hit = -1;
				for (int i = 0; i < obstacles.Count; i++)
				{
					float[] omin = omins[i], omax = omaxs[i];
					bool overlap = true;
					for (int j = 0; j < 3; j++)
						if (j != k && !(min[j] < omax[j] - Eps && max[j] > omin[j] + Eps)) overlap = false;
					if (!overlap) continue;
					if (d > 0f && max[k] <= omin[k] + Eps && omin[k] - max[k] - Skin < d) { d = Mathf.Max(0f, omin[k] - max[k] - Skin); hit = i; }
					else if (d < 0f && min[k] >= omax[k] - Eps && -(min[k] - omax[k] - Skin) > d) { d = Mathf.Min(0f, -(min[k] - omax[k] - Skin)); hit = i; }
				}
				min[k] += d;
				max[k] += d;
				if (hit >= 0) flags |= k != 1 ? CollisionFlags.Sides : m[k] < 0f ? CollisionFlags.Below : CollisionFlags.Above;
			}
			Vector3 moved = (Physics.V(min) + Physics.V(max)) * 0.5f - b.center;
			transform.position = start + moved;
			collisionFlags = flags;
			isGrounded = (flags & CollisionFlags.Below) != 0;
			velocity = Time.deltaTime > 0f ? moved / Time.deltaTime : Vector3.zero;
			return flags;
		}
	}

	public class Rigidbody : Component
	{
		/// <summary>
		/// These are plain fields that nothing in this stub integrates. velocity never moves the
		/// transform, and useGravity, mass and drag have no effect, unlike Unity, which simulates
		/// rigidbodies every fixed step.
		/// </summary>
		public Vector3 velocity, angularVelocity;
		public float mass = 1f, drag, angularDrag = 0.05f;
		public bool useGravity = true, isKinematic, freezeRotation, detectCollisions = true;
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = -5, AllLayers = -1;
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		static readonly int[] layerIgnore = new int[32];
		static readonly HashSet<Pair> ignoredPairs = new HashSet<Pair>();
		static HashSet<Pair> touching = new HashSet<Pair>();

		struct Pair
		{
			public readonly Collider a, b;
			public Pair(Collider x, Collider y)
			{
				bool swap = RuntimeHelpers.GetHashCode(x) > RuntimeHelpers.GetHashCode(y);
				a = swap ? y : x;
				b = swap ? x : y;
			}
			public override int GetHashCode() { return RuntimeHelpers.GetHashCode(a) * 31 + RuntimeHelpers.GetHashCode(b); }
			public override bool Equals(object o) { return o is Pair && ReferenceEquals(((Pair)o).a, a) && ReferenceEquals(((Pair)o).b, b); }
		}

		internal static bool InScene(GameObject go) { return !go.asset && go.activeInHierarchy; }

		// Enabled colliders on active scene objects.
		internal static List<Collider> Live()
		{
			Collider.registry.RemoveAll(c => c == null);
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Collider.registry)
				if (c.enabled && InScene(c.gameObject)) list.Add(c);
			return list;
		}

		internal static bool Ignored(Collider a, Collider b)
		{
			return (layerIgnore[a.gameObject.layer] & (1 << b.gameObject.layer)) != 0 || ignoredPairs.Contains(new Pair(a, b));
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			if (ignore) ignoredPairs.Add(new Pair(collider1, collider2)); else ignoredPairs.Remove(new Pair(collider1, collider2));
		}
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			if (ignore) { layerIgnore[layer1] |= 1 << layer2; layerIgnore[layer2] |= 1 << layer1; }
			else { layerIgnore[layer1] &= ~(1 << layer2); layerIgnore[layer2] &= ~(1 << layer1); }
		}
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return (layerIgnore[layer1] & (1 << layer2)) != 0; }

		// Ray against a world AABB; no hit when the origin is inside.
		static bool RayBox(Vector3 origin, Vector3 dir, Bounds box, out float t, out Vector3 normal)
		{
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = 0;
			t = 0f;
			normal = Vector3.zero;
			float[] o = A(origin), d = A(dir), min = A(box.min), max = A(box.max);
			for (int k = 0; k < 3; k++)
			{
				if (Mathf.Abs(d[k]) < 1e-9f)
				{
					if (o[k] < min[k] || o[k] > max[k]) return false;
					continue;
				}
				float t1 = (min[k] - o[k]) / d[k], t2 = (max[k] - o[k]) / d[k];
				if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
				if (t1 > tmin) { tmin = t1; axis = k; }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			if (tmin < 0f) return false;
			t = tmin;
			float[] n = new float[3];
			n[axis] = d[axis] > 0f ? -1f : 1f;
			normal = V(n);
			return true;
		}

		internal static float[] A(Vector3 v) { return new float[] { v.x, v.y, v.z }; }
		internal static Vector3 V(float[] a) { return new Vector3(a[0], a[1], a[2]); }

		static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			if (direction.sqrMagnitude == 0f) return hits;
			Vector3 d = direction.normalized;
			foreach (Collider c in Live())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				float t;
				Vector3 n;
				// Every collider is hit as its world AABB. A sphere collider is therefore struck
				// on its box faces, unlike Unity, which tests the real shape. The hit normal is
				// always axis-aligned.
				if (RayBox(origin, d, c.bounds, out t, out n) && t <= distance)
					hits.Add(new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = c });
			}
			hits.Sort((x, y) => x.distance.CompareTo(y.distance));
			return hits;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, direction, distance, layerMask).Count > 0;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> h = Cast(origin, direction, distance, layerMask);
			hitInfo = h.Count > 0 ? h[0] : new RaycastHit();
			return h.Count > 0;
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, direction, distance, layerMask).ToArray();
		}
		// Colliders whose world bounds touch the sphere (as Unity 4 does, bounding volumes only).
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Live())
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && SqrDistance(c.bounds, position) <= radius * radius)
					list.Add(c);
			return list.ToArray();
		}
		static float SqrDistance(Bounds box, Vector3 p)
		{
			float[] min = A(box.min), max = A(box.max), q = A(p);
			float s = 0f;
			for (int k = 0; k < 3; k++)
			{
				float d = q[k] < min[k] ? min[k] - q[k] : q[k] > max[k] ? q[k] - max[k] : 0f;
				s += d * d;
			}
			return s;
		}

		static bool HasBody(Collider c)
		{
			for (Transform t = c.transform; t != null; t = t.parent)
				if (t.GetComponent<CharacterController>() != null || t.GetComponent<Rigidbody>() != null) return true;
			return false;
		}

		// Each fixed step: OnTriggerEnter/Stay/Exit for trigger overlaps where one side has a body.
		internal static void Step()
		{
			// Only trigger messages come out of this step. OnCollisionEnter, OnCollisionStay and
			// OnCollisionExit are never sent, unlike Unity, which sends them for solid contacts.
			List<Collider> live = Live();
			Bounds[] bounds = new Bounds[live.Count];
			bool[] body = new bool[live.Count];
			for (int i = 0; i < live.Count; i++) { bounds[i] = live[i].bounds; body[i] = HasBody(live[i]); }
			HashSet<Pair> now = new HashSet<Pair>();
			for (int i = 0; i < live.Count; i++)
			{
				if (!body[i]) continue;
				for (int j = 0; j < live.Count; j++)
				{
					if (i == j || (body[j] && j < i)) continue;
					Collider a = live[i], b = live[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					if (a.gameObject == b.gameObject || Ignored(a, b) || !bounds[i].Intersects(bounds[j])) continue;
					now.Add(new Pair(a, b));
				}
			}
			HashSet<Pair> before = touching;
			touching = now;
			foreach (Pair p in now) Send(p, before.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach (Pair p in before) if (!now.Contains(p)) Send(p, "OnTriggerExit");
		}

		static void Send(Pair p, string message)
		{
			bool a = p.a != null, b = p.b != null;
			if (!(a && b) && message != "OnTriggerExit") return;
			if (a) p.a.gameObject.SendMessage(message, p.b, SendMessageOptions.DontRequireReceiver);
			if (b) p.b.gameObject.SendMessage(message, p.a, SendMessageOptions.DontRequireReceiver);
		}

		internal static void Reset()
		{
			Collider.registry.Clear();
			touching.Clear();
			ignoredPairs.Clear();
			System.Array.Clear(layerIgnore, 0, layerIgnore.Length);
			gravity = new Vector3(0f, -9.81f, 0f);
		}
	}
}
