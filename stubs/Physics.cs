// A plain stand-in for the game engine's physics: world-space box, sphere, capsule and mesh colliders,
// raycasts, sphere overlaps, trigger messages, mouse picking and simple rigidbodies (gravity, forces).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Imitates the engine's physics with simplified geometry: colliders and rigidbodies register
	/// in per-type lists, raycasts and overlaps scan every live collider, and each simulated step
	/// moves the rigidbodies and then sends trigger enter and exit messages.
	/// </summary>
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public struct RaycastHit
	{
		internal Vector3 m_Point, m_Normal;
		internal float m_Distance;
		internal Collider m_Collider;
		internal int m_Triangle;
		public Vector3 point { get { return m_Point; } }
		public Vector3 normal { get { return m_Normal; } }
		public float distance { get { return m_Distance; } }
		public Collider collider { get { return m_Collider; } }
		/// <summary>
		/// This is always the collider's transform, whereas Unity returns the attached rigidbody's
		/// transform when there is one.
		/// </summary>
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
		public int triangleIndex { get { return m_Triangle; } }
	}

	/// The components of a kind that exist in the scene, kept as they are created or cloned.
	internal static class Tracked<T> where T : Component
	{
		static List<T> s_List = new List<T>();
		static Tracked() { Player.resetHooks.Add(() => s_List.Clear()); }
		internal static void Add(T c) { s_List.Add(c); }
		/// Alive, in creation order.
		internal static List<T> All() { s_List.RemoveAll(c => !Object.Alive(c)); return new List<T>(s_List); }
		/// Alive and on a live object, in creation order.
		internal static List<T> Live()
		{
			s_List.RemoveAll(c => !Object.Alive(c));
			List<T> l = new List<T>();
			foreach (T c in s_List) if (c.gameObject != null && c.gameObject.Live) l.Add(c);
			return l;
		}
	}

	public class Collider : Component
	{
		bool m_Enabled = true, m_Trigger;
		internal Collider() { Tracked<Collider>.Add(this); }
		internal override Component CloneComponent() { Component c = base.CloneComponent(); Tracked<Collider>.Add((Collider)c); return c; }

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger { get { return m_Trigger; } set { m_Trigger = value; } }
		public Bounds bounds { get { return Physics.WorldBounds(LocalBounds(), transform.localToWorldMatrix); } }

		internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.zero); }
		/// The nearest entry of the ray (direction normalized) within max; a ray starting inside misses.
		internal virtual bool Raycast(Ray ray, float max, ref RaycastHit hit) { return false; }
		/// <summary>
		/// The sphere is tested against the world bounding box, so box and mesh colliders report
		/// overlaps with their box rather than their shape, unlike Unity.
		/// </summary>
		internal virtual bool OverlapsSphere(Vector3 c, float r)
		{
			Bounds b = bounds;
			Vector3 p = Vector3.Min(Vector3.Max(c, b.min), b.max);
			return (p - c).sqrMagnitude <= r * r;
		}
		internal bool Counts { get { return m_Enabled && Alive(this) && gameObject.Live; } }

		internal bool Hit(Ray ray, float t, Vector3 normal, int triangle, float max, ref RaycastHit hit)
		{
			if (t < 0 || t > max || float.IsNaN(t)) return false;
			hit.m_Point = ray.GetPoint(t); hit.m_Normal = normal.normalized; hit.m_Distance = t; hit.m_Collider = this; hit.m_Triangle = triangle;
			return true;
		}
		/// World normal of a local one: through the inverse transpose.
		internal static Vector3 NormalToWorld(Matrix4x4 inv, Vector3 n)
		{
			return new Vector3(inv.m00 * n.x + inv.m10 * n.y + inv.m20 * n.z, inv.m01 * n.x + inv.m11 * n.y + inv.m21 * n.z, inv.m02 * n.x + inv.m12 * n.y + inv.m22 * n.z);
		}
		internal static float MaxAbs(float a, float b) { return Math.Max(Math.Abs(a), Math.Abs(b)); }
	}

	public class BoxCollider : Collider
	{
		Vector3 m_Center, m_Size = Vector3.one;
		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }
		internal override Bounds LocalBounds() { return new Bounds(m_Center, m_Size); }
		internal override bool Raycast(Ray ray, float max, ref RaycastHit hit)
		{
			Matrix4x4 inv = transform.localToWorldMatrix.inverse;
			Vector3 o = inv.MultiplyPoint3x4(ray.origin), d = inv.MultiplyVector(ray.direction);
			Bounds b = LocalBounds();
			if (b.Contains(o)) return false;
			float t; int axis;
			if (!Physics.Slab(o, d, b.min, b.max, out t, out axis)) return false;
			Vector3 n = Vector3.zero;
			n[axis] = d[axis] > 0 ? -1 : 1;
			return Hit(ray, t, NormalToWorld(inv, n), -1, max, ref hit);
		}
	}

	public class SphereCollider : Collider
	{
		Vector3 m_Center;
		float m_Radius = 0.5f;
		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		internal override Bounds LocalBounds() { return new Bounds(m_Center, Vector3.one * 2 * m_Radius); }
		void World(out Vector3 c, out float r)
		{
			Vector3 s = transform.lossyScale;
			c = transform.TransformPoint(m_Center);
			r = m_Radius * MaxAbs(MaxAbs(s.x, s.y), s.z);
		}
		internal override bool Raycast(Ray ray, float max, ref RaycastHit hit)
		{
			Vector3 c; float r; World(out c, out r);
			float t;
			if (!Physics.RaySphere(ray, c, r, out t)) return false;
			return Hit(ray, t, ray.GetPoint(t) - c, -1, max, ref hit);
		}
		internal override bool OverlapsSphere(Vector3 p, float radius)
		{
			Vector3 c; float r; World(out c, out r);
			return (p - c).sqrMagnitude <= (r + radius) * (r + radius);
		}
	}

	public class CapsuleCollider : Collider
	{
		Vector3 m_Center;
		float m_Radius = 0.5f, m_Height = 2;
		int m_Direction = 1;
		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }
		/// The axis of the capsule: 0 x, 1 y, 2 z.
		public int direction { get { return m_Direction; } set { m_Direction = value; } }
		internal override Bounds LocalBounds()
		{
			Vector3 s = Vector3.one * 2 * m_Radius;
			s[m_Direction] = Math.Max(m_Height, 2 * m_Radius);
			return new Bounds(m_Center, s);
		}
		/// The segment and radius in world space.
		void World(out Vector3 a, out Vector3 b, out float r)
		{
			Vector3 s = transform.lossyScale, axis = Vector3.zero;
			axis[m_Direction] = 1;
			int i = (m_Direction + 1) % 3, j = (m_Direction + 2) % 3;
			r = m_Radius * MaxAbs(s[i], s[j]);
			float half = Math.Max(0, m_Height * Math.Abs(s[m_Direction]) * 0.5f - r);
			Vector3 c = transform.TransformPoint(m_Center), w = transform.TransformDirection(axis).normalized;
			a = c - w * half; b = c + w * half;
		}
		internal override bool Raycast(Ray ray, float max, ref RaycastHit hit)
		{
			Vector3 a, b; float r; World(out a, out b, out r);
			Vector3 o = ray.origin, d = ray.direction;
			if ((o - Physics.ClosestOnSegment(o, a, b)).sqrMagnitude < r * r) return false;
			float best = float.PositiveInfinity, t;
			if (Physics.RaySphere(ray, a, r, out t)) best = t;
			if (Physics.RaySphere(ray, b, r, out t) && t < best) best = t;
			Vector3 ba = b - a, oa = o - a;
			float baba = Vector3.Dot(ba, ba), bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa);
			float A = baba - bard * bard, B = baba * Vector3.Dot(oa, d) - baoa * bard, C = baba * Vector3.Dot(oa, oa) - baoa * baoa - r * r * baba;
			float h = B * B - A * C;
			if (A > 1e-9f && h >= 0)
			{
				t = (-B - (float)Math.Sqrt(h)) / A;
				float y = baoa + t * bard;
				if (t >= 0 && y > 0 && y < baba && t < best) best = t;
			}
			if (float.IsPositiveInfinity(best)) return false;
			Vector3 p = ray.GetPoint(best);
			return Hit(ray, best, p - Physics.ClosestOnSegment(p, a, b), -1, max, ref hit);
		}
		internal override bool OverlapsSphere(Vector3 p, float radius)
		{
			Vector3 a, b; float r; World(out a, out b, out r);
			return (p - Physics.ClosestOnSegment(p, a, b)).sqrMagnitude <= (r + radius) * (r + radius);
		}
	}

	public class MeshCollider : Collider
	{
		Mesh m_Mesh;
		/// The mesh hit by raycasts; unset, the object's MeshFilter mesh (as the engine assigns it).
		public Mesh sharedMesh
		{
			get
			{
				if (m_Mesh != null) return m_Mesh;
				MeshFilter f = gameObject.GetComponent(typeof(MeshFilter)) as MeshFilter;
				return f != null ? f.mesh : null;
			}
			set { m_Mesh = value; }
		}
		internal override Bounds LocalBounds() { Mesh m = sharedMesh; return m != null ? m.bounds : base.LocalBounds(); }
		/// Both faces of each triangle are hit; triangleIndex counts the triangles of all submeshes in order.
		internal override bool Raycast(Ray ray, float max, ref RaycastHit hit)
		{
			Mesh mesh = sharedMesh;
			if (mesh == null) return false;
			Matrix4x4 inv = transform.localToWorldMatrix.inverse;
			Vector3 o = inv.MultiplyPoint3x4(ray.origin), d = inv.MultiplyVector(ray.direction);
			Bounds b = mesh.bounds;
			b.Expand(1e-3f);
			if (!b.Contains(o) && !b.IntersectRay(new Ray(o, d))) return false;
			Vector3[] v = mesh.m_Vertices;
			int[] tri = mesh.AllTriangles();
			float best = float.PositiveInfinity; int bestTri = -1; Vector3 bestN = Vector3.zero;
			for (int i = 0; i + 2 < tri.Length; i += 3)
			{
				Vector3 v0 = v[tri[i]], e1 = v[tri[i + 1]] - v0, e2 = v[tri[i + 2]] - v0;
				Vector3 p = Vector3.Cross(d, e2);
				float det = Vector3.Dot(e1, p);
				if (Math.Abs(det) < 1e-12f) continue;
				float f = 1 / det;
				Vector3 s = o - v0;
				float u = f * Vector3.Dot(s, p);
				if (u < 0 || u > 1) continue;
				Vector3 q = Vector3.Cross(s, e1);
				float w = f * Vector3.Dot(d, q);
				if (w < 0 || u + w > 1) continue;
				float t = f * Vector3.Dot(e2, q);
				// Back-face hits are kept here, whereas Unity by default skips the back faces of
				// mesh colliders.
				if (t >= 0 && t < best) { best = t; bestTri = i / 3; bestN = Vector3.Cross(e1, e2); }
			}
			if (bestTri < 0) return false;
			Vector3 n = NormalToWorld(inv, bestN);
			if (Vector3.Dot(n, ray.direction) > 0) n = -n;
			return Hit(ray, best, n, bestTri, max, ref hit);
		}
	}

	public class Rigidbody : Component
	{
		/// <summary>
		/// Mass is fixed at 1 with no setter and there is no drag, while Unity's Rigidbody exposes
		/// both mass and drag.
		/// </summary>
		const float kMass = 1;
		Vector3 m_Velocity, m_Acceleration;
		bool m_Kinematic, m_Gravity = true;
		internal Rigidbody() { Tracked<Rigidbody>.Add(this); }
		internal override Component CloneComponent() { Component c = base.CloneComponent(); Tracked<Rigidbody>.Add((Rigidbody)c); return c; }

		public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
		public bool isKinematic { get { return m_Kinematic; } set { m_Kinematic = value; } }
		public bool useGravity { get { return m_Gravity; } set { m_Gravity = value; } }

		public void AddForce(Vector3 force) { Apply(force, ForceMode.Force); }
		internal void Apply(Vector3 force, ForceMode mode)
		{
			if (m_Kinematic) return;
			switch (mode)
			{
				case ForceMode.Force: m_Acceleration += force / kMass; break;
				case ForceMode.Acceleration: m_Acceleration += force; break;
				case ForceMode.Impulse: m_Velocity += force / kMass; break;
				default: m_Velocity += force; break;
			}
		}

		/// Falls off linearly to zero at the radius (0: no falloff); the upwards modifier moves the
		/// apparent explosion point down, which tilts the push upwards.
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
		{
			Vector3 pos = transform.position;
			float dist = (pos - explosionPosition).magnitude;
			if (explosionRadius > 0 && dist > explosionRadius) return;
			float falloff = explosionRadius > 0 ? 1 - dist / explosionRadius : 1;
			Vector3 dir = pos - (explosionPosition - Vector3.up * upwardsModifier);
			dir = dir.sqrMagnitude > 1e-12f ? dir.normalized : Vector3.up;
			Apply(dir * explosionForce * falloff, mode);
		}

		internal void Step(float dt)
		{
			if (m_Kinematic) { m_Acceleration = Vector3.zero; return; }
			m_Velocity += (m_Acceleration + (m_Gravity ? Physics.gravity : Vector3.zero)) * dt;
			m_Acceleration = Vector3.zero;
			// The body moves with no collision response, so it passes through colliders, unlike in
			// Unity.
			transform.position = transform.position + m_Velocity * dt;
		}
	}

	public static class Physics
	{
		/// <summary>
		/// Gravity is fixed and not public here; Unity's Physics.gravity has this default but can
		/// be read and set.
		/// </summary>
		internal static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
		static Dictionary<long, KeyValuePair<Collider, Collider>> s_Pairs = new Dictionary<long, KeyValuePair<Collider, Collider>>();
		static GameObject s_Hover, s_Pressed;

		static Physics() { Player.resetHooks.Add(() => { s_Pairs.Clear(); s_Hover = s_Pressed = null; }); }

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
		}

		/// The nearest collider hit (triggers included) on the layers of the mask.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			if (ray.direction.sqrMagnitude < 1e-12f) return false;
			bool found = false;
			RaycastHit h = new RaycastHit();
			foreach (Collider c in Tracked<Collider>.Live())
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (c.Raycast(ray, distance, ref h) && (!found || h.m_Distance < hitInfo.m_Distance)) { hitInfo = h; found = true; }
			}
			return found;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Tracked<Collider>.Live())
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.OverlapsSphere(position, radius)) list.Add(c);
			return list.ToArray();
		}

		/// One fixed step: moves the rigidbodies, then sends the trigger messages.
		internal static void Simulate(float dt)
		{
			foreach (Rigidbody rb in Tracked<Rigidbody>.Live()) rb.Step(dt);

			List<Collider> all = Tracked<Collider>.Live().FindAll(c => c.enabled);
			Bounds[] bounds = new Bounds[all.Count];
			for (int i = 0; i < all.Count; i++) bounds[i] = all[i].bounds;
			Dictionary<long, KeyValuePair<Collider, Collider>> now = new Dictionary<long, KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < all.Count; i++)
			{
				if (!all[i].isTrigger) continue;
				for (int j = 0; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					// Pairs are found by world bounding-box overlap alone and need no rigidbody,
					// whereas Unity tests the actual shapes and sends trigger messages only when
					// one of the pair has a rigidbody.
					if (j == i || (b.isTrigger && j < i) || ReferenceEquals(a.gameObject, b.gameObject) || !Overlap(bounds[i], bounds[j])) continue;
					if (a.m_Id > b.m_Id) { Collider t = a; a = b; b = t; }
					now[((long)a.m_Id << 32) | (uint)b.m_Id] = new KeyValuePair<Collider, Collider>(a, b);
				}
			}
			Dictionary<long, KeyValuePair<Collider, Collider>> old = s_Pairs;
			s_Pairs = now;
			foreach (KeyValuePair<long, KeyValuePair<Collider, Collider>> p in old)
				if (!now.ContainsKey(p.Key) && p.Value.Key.Counts && p.Value.Value.Counts) SendPair(p.Value, "OnTriggerExit");
			// Only enter and exit are sent; Unity also sends OnTriggerStay each step while a pair
			// keeps overlapping.
			foreach (KeyValuePair<long, KeyValuePair<Collider, Collider>> p in now)
				if (!old.ContainsKey(p.Key)) SendPair(p.Value, "OnTriggerEnter");
		}

		static void SendPair(KeyValuePair<Collider, Collider> p, string message)
		{
			SendToObject(p.Key.gameObject, message, p.Value);
			SendToObject(p.Value.gameObject, message, p.Key);
		}

		/// A message to every MonoBehaviour of a live object, disabled ones included (as the engine does).
		internal static void SendToObject(GameObject go, string message, object arg)
		{
			if (!Object.Alive(go) || !go.Live) return;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && Object.Alive(mb) && mb.m_Awoken) Messages.Send(mb, message, arg);
			}
		}

		/// OnMouseEnter/Exit/Down/Drag/Up for the object under the mouse: a GUIElement hit by a
		/// camera's GUILayer first, else the nearest collider on the ray from the main camera.
		internal static void SendMouseMessages()
		{
			Vector3 mouse = Input.mousePosition;
			GameObject over = null;
			List<Camera> cams = Camera.ByDepth();
			for (int i = cams.Count - 1; i >= 0 && over == null; i--)
			{
				GUILayer layer = cams[i].GetComponent(typeof(GUILayer)) as GUILayer;
				GUIElement e = layer != null && layer.enabled ? layer.HitTest(mouse) : null;
				if (e != null) over = e.gameObject;
			}
			Camera main = Camera.main;
			RaycastHit hit;
			if (over == null && main != null && Raycast(main.ScreenPointToRay(mouse), out hit, float.PositiveInfinity, -1)) over = hit.collider.gameObject;

			if (!Object.Alive(s_Hover)) s_Hover = null;
			// Unity also sends OnMouseOver every frame while hovering and OnMouseUpAsButton on
			// release over the pressed object; this stub sends neither.
			if (!ReferenceEquals(over, s_Hover))
			{
				GameObject old = s_Hover;
				s_Hover = over;
				if (old != null) SendToObject(old, "OnMouseExit", null);
				if (over != null) SendToObject(over, "OnMouseEnter", null);
			}
			if (Input.GetMouseButtonDown(0) && !GUIBehaviour.s_MouseUsed)
			{
				s_Pressed = s_Hover;
				if (s_Pressed != null) SendToObject(s_Pressed, "OnMouseDown", null);
			}
			if (Input.GetMouseButton(0) && s_Pressed != null) SendToObject(s_Pressed, "OnMouseDrag", null);
			if (Input.GetMouseButtonUp(0))
			{
				if (s_Pressed != null) SendToObject(s_Pressed, "OnMouseUp", null);
				s_Pressed = null;
			}
		}

		// Geometry helpers.
		internal static Bounds WorldBounds(Bounds local, Matrix4x4 m)
		{
			Vector3 mn = local.min, mx = local.max;
			Bounds b = new Bounds(m.MultiplyPoint3x4(mn), Vector3.zero);
			for (int i = 1; i < 8; i++)
				b.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? mx.x : mn.x, (i & 2) != 0 ? mx.y : mn.y, (i & 4) != 0 ? mx.z : mn.z)));
			return b;
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			Vector3 amn = a.min, amx = a.max, bmn = b.min, bmx = b.max;
			return amn.x <= bmx.x && bmn.x <= amx.x && amn.y <= bmx.y && bmn.y <= amx.y && amn.z <= bmx.z && bmn.z <= amx.z;
		}

		/// The entry of a ray (from outside) into a box; axis is the face's axis.
		internal static bool Slab(Vector3 o, Vector3 d, Vector3 mn, Vector3 mx, out float t, out int axis)
		{
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			t = 0; axis = 0;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-12f) { if (o[i] < mn[i] || o[i] > mx[i]) return false; continue; }
				float t1 = (mn[i] - o[i]) / d[i], t2 = (mx[i] - o[i]) / d[i];
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > tmin) { tmin = t1; axis = i; }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			t = tmin;
			return tmin >= 0;
		}

		/// The entry of a ray into a sphere; a ray starting inside misses.
		internal static bool RaySphere(Ray ray, Vector3 c, float r, out float t)
		{
			Vector3 oc = ray.origin - c;
			float b = Vector3.Dot(oc, ray.direction), cc = oc.sqrMagnitude - r * r, h = b * b - cc;
			t = 0;
			if (cc <= 0 || h < 0) return false;
			t = -b - (float)Math.Sqrt(h);
			return t >= 0;
		}

		internal static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
		{
			Vector3 ab = b - a;
			float l = ab.sqrMagnitude;
			return l < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
		}
	}
}
