// A plain stand-in for the game engine's camera: a real perspective projection for the point and ray
// conversions, and the per-frame render messages (nothing is drawn).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		float m_Fov = 60, m_Near = 0.3f, m_Far = 1000, m_Depth, m_Aspect = -1;
		int m_CullingMask = -1;
		Color m_Background = new Color(0.192f, 0.302f, 0.475f, 0.02f);
		Rect m_Rect = new Rect(0, 0, 1, 1);
		RenderTexture m_Target;
		bool m_CustomProjection, m_Rendering;
		Matrix4x4 m_Projection;

		/// The camera being rendered; the GUI pass sets it too.
		internal static Camera s_Current;

		static Camera() { Player.resetHooks.Add(() => s_Current = null); }
		internal Camera() { Tracked<Camera>.Add(this); }
		internal override Component CloneComponent() { Component c = base.CloneComponent(); Tracked<Camera>.Add((Camera)c); return c; }

		public float fieldOfView { get { return m_Fov; } set { m_Fov = value; } }
		public float fov { get { return m_Fov; } set { m_Fov = value; } }
		public float nearClipPlane { get { return m_Near; } set { m_Near = value; } }
		public float farClipPlane { get { return m_Far; } set { m_Far = value; } }
		public float depth { get { return m_Depth; } set { m_Depth = value; } }
		/// Width over height of the pixel rect, unless set.
		public float aspect
		{
			get { Rect r = pixelRect; return m_Aspect >= 0 ? m_Aspect : r.height > 0 ? r.width / r.height : 1; }
			set { m_Aspect = value; }
		}
		public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
		public Color backgroundColor { get { return m_Background; } set { m_Background = value; } }
		public RenderTexture targetTexture { get { return m_Target; } set { m_Target = value; } }
		/// The viewport rect, normalized.
		public Rect rect { get { return m_Rect; } set { m_Rect = value; } }
		/// The viewport rect in pixels of the screen, or of the target texture.
		public Rect pixelRect
		{
			get { float w = TargetWidth, h = TargetHeight; return new Rect(m_Rect.x * w, m_Rect.y * h, m_Rect.width * w, m_Rect.height * h); }
			set { float w = TargetWidth, h = TargetHeight; m_Rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h); }
		}
		float TargetWidth { get { return m_Target != null ? m_Target.width : Screen.width; } }
		float TargetHeight { get { return m_Target != null ? m_Target.height : Screen.height; } }
		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }

		/// Set, it overrides the one made from fieldOfView, aspect and the clip planes.
		public Matrix4x4 projectionMatrix
		{
			get { return m_CustomProjection ? m_Projection : Matrix4x4.Perspective(m_Fov, aspect, m_Near, m_Far); }
			set { m_Projection = value; m_CustomProjection = true; }
		}
		public void ResetProjectionMatrix() { m_CustomProjection = false; }

		/// World to view space: the camera looks down -z in view space.
		internal Matrix4x4 worldToCameraMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
				m.m20 = -m.m20; m.m21 = -m.m21; m.m22 = -m.m22; m.m23 = -m.m23;
				return m;
			}
		}

		/// The first enabled camera on a live object tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (Camera c in Tracked<Camera>.Live()) if (c.enabled && c.gameObject.tag == "MainCamera") return c;
				return null;
			}
		}
		public static Camera current { get { return s_Current; } }
		public static Camera[] allCameras { get { return Tracked<Camera>.Live().FindAll(c => c.enabled).ToArray(); } }
		/// Enabled cameras on live objects, lowest depth first (creation order among equals).
		internal static List<Camera> ByDepth() { return Tracked<Camera>.Live().FindAll(c => c.enabled).OrderBy(c => c.m_Depth).ToList(); }

		/// x, y in 0..1 over the camera's rect, z the distance along the camera's forward axis.
		public Vector3 WorldToViewportPoint(Vector3 position) { return Project(projectionMatrix, worldToCameraMatrix, position); }
		internal static Vector3 Project(Matrix4x4 proj, Matrix4x4 view, Vector3 position)
		{
			Vector3 v = view.MultiplyPoint3x4(position);
			Vector3 ndc = proj.MultiplyPoint(v);
			return new Vector3((ndc.x + 1) * 0.5f, (ndc.y + 1) * 0.5f, -v.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		internal Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
		}
		/// The point on the screen point's ray at distance z along the forward axis.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 a, b;
			Unproject(ScreenToViewportPoint(position), out a, out b);
			Vector3 pos = transform.position, fwd = transform.forward;
			float da = Vector3.Dot(a - pos, fwd), db = Vector3.Dot(b - pos, fwd);
			return Math.Abs(db - da) < 1e-12f ? a : a + (b - a) * ((position.z - da) / (db - da));
		}
		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
		/// From the near plane, away from the camera.
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 a, b;
			Unproject(position, out a, out b);
			return new Ray(a, b - a);
		}
		/// The points on the near and far planes under a viewport point.
		void Unproject(Vector3 viewport, out Vector3 near, out Vector3 far)
		{
			Matrix4x4 inv = (projectionMatrix * worldToCameraMatrix).inverse;
			float x = viewport.x * 2 - 1, y = viewport.y * 2 - 1;
			near = inv.MultiplyPoint(new Vector3(x, y, -1));
			far = inv.MultiplyPoint(new Vector3(x, y, 1));
		}

		/// Sends the render messages once to the behaviours on this camera's object.
		public void Render()
		{
			if (m_Rendering) return;
			m_Rendering = true;
			Camera previous = s_Current;
			s_Current = this;
			try
			{
				List<MonoBehaviour> mbs = new List<MonoBehaviour>();
				foreach (Component c in gameObject.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && Alive(mb) && mb.m_Awoken) mbs.Add(mb);
				}
				foreach (MonoBehaviour mb in mbs) if (Alive(mb)) Messages.Send(mb, "OnPreCull", null);
				foreach (MonoBehaviour mb in mbs) if (Alive(mb)) Messages.Send(mb, "OnPreRender", null);
				foreach (MonoBehaviour mb in mbs) if (Alive(mb)) Messages.Send(mb, "OnPostRender", null);
				List<KeyValuePair<MonoBehaviour, MethodInfo>> effects = new List<KeyValuePair<MonoBehaviour, MethodInfo>>();
				foreach (MonoBehaviour mb in mbs)
				{
					MethodInfo m = RenderImageMethod(mb.GetType());
					if (m != null && Alive(mb) && mb.enabled) effects.Add(new KeyValuePair<MonoBehaviour, MethodInfo>(mb, m));
				}
				if (effects.Count == 0) return;
				List<RenderTexture> temps = new List<RenderTexture>();
				RenderTexture src = RenderTexture.GetTemporary((int)pixelWidth, (int)pixelHeight, 24);
				temps.Add(src);
				for (int i = 0; i < effects.Count; i++)
				{
					RenderTexture dst = i == effects.Count - 1 ? m_Target : RenderTexture.GetTemporary((int)pixelWidth, (int)pixelHeight, 24);
					if (i < effects.Count - 1) temps.Add(dst);
					try { effects[i].Value.Invoke(effects[i].Key, new object[] { src, dst }); }
					catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
					src = dst;
				}
				foreach (RenderTexture t in temps) RenderTexture.ReleaseTemporary(t);
			}
			finally { s_Current = previous; m_Rendering = false; }
		}

		static Dictionary<Type, MethodInfo> s_RenderImage = new Dictionary<Type, MethodInfo>();
		static MethodInfo RenderImageMethod(Type type)
		{
			MethodInfo m;
			if (s_RenderImage.TryGetValue(type, out m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
				m = t.GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
					null, new Type[] { typeof(RenderTexture), typeof(RenderTexture) }, null);
			return s_RenderImage[type] = m;
		}

		/// Each frame: every enabled camera on a live object renders in depth order, then the
		/// renderers' visibility from the main camera is updated (OnBecameVisible/Invisible).
		internal static void RenderAll()
		{
			foreach (Camera c in ByDepth()) if (Alive(c) && c.enabled && c.gameObject.Live) c.Render();

			Camera main = Camera.main;
			List<Camera> cams = main != null ? new List<Camera> { main } : ByDepth();
			List<KeyValuePair<Matrix4x4, Matrix4x4>> views = cams.ConvertAll(c => new KeyValuePair<Matrix4x4, Matrix4x4>(c.projectionMatrix, c.worldToCameraMatrix));
			foreach (Renderer r in Tracked<Renderer>.All())
			{
				bool visible = false;
				if (r.enabled && r.gameObject.Live)
				{
					Bounds b = r.bounds;
					for (int i = 0; i < cams.Count && !visible; i++) visible = Sees(views[i].Key, views[i].Value, cams[i], b);
				}
				if (visible == r.m_Visible) continue;
				r.m_Visible = visible;
				if (r.gameObject.Live) Physics.SendToObject(r.gameObject, visible ? "OnBecameVisible" : "OnBecameInvisible", null);
			}
		}

		/// The bounds' centre or a corner projects into the viewport between the clip planes.
		static bool Sees(Matrix4x4 proj, Matrix4x4 view, Camera c, Bounds b)
		{
			Vector3 mn = b.min, mx = b.max;
			for (int i = 0; i < 9; i++)
			{
				Vector3 p = i == 8 ? b.center : new Vector3((i & 1) != 0 ? mx.x : mn.x, (i & 2) != 0 ? mx.y : mn.y, (i & 4) != 0 ? mx.z : mn.z);
				Vector3 v = Project(proj, view, p);
				if (v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1 && v.z >= c.m_Near && v.z <= c.m_Far) return true;
			}
			return false;
		}
	}
}
