// A plain stand-in for the game engine's rendering: renderers, materials, shaders, textures, lights,
// GUI elements, particles and settings keep their data; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public class Renderer : Component
	{
		bool m_Enabled = true;
		Material[] m_Materials = new Material[0];
		List<Material> m_Owned = new List<Material>();
		internal bool m_Visible;

		internal Renderer() { Tracked<Renderer>.Add(this); }
		internal override Component CloneComponent()
		{
			Renderer r = (Renderer)base.CloneComponent();
			r.m_Materials = (Material[])m_Materials.Clone();
			r.m_Owned = new List<Material>();
			r.m_Visible = false;
			Tracked<Renderer>.Add(r);
			return r;
		}

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		/// Set by the cameras each frame: the bounds are in the main camera's view.
		public bool isVisible { get { return m_Visible; } }

		/// The world bounds of the MeshFilter's mesh, else of a unit box, through the transform.
		public Bounds bounds
		{
			get
			{
				MeshFilter f = gameObject.GetComponent(typeof(MeshFilter)) as MeshFilter;
				Bounds local = f != null && f.mesh != null ? f.mesh.bounds : new Bounds(Vector3.zero, Vector3.one);
				return Physics.WorldBounds(local, transform.localToWorldMatrix);
			}
		}

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
		}
		public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); } }

		/// This renderer's own copy of its first material, made on first use.
		public Material material
		{
			get { if (m_Materials.Length == 0) m_Materials = new Material[1]; return Own(0); }
			set { sharedMaterial = value; m_Owned.Add(value); }
		}
		public Material[] materials
		{
			get { for (int i = 0; i < m_Materials.Length; i++) Own(i); return (Material[])m_Materials.Clone(); }
			set { sharedMaterials = value; m_Owned.AddRange(m_Materials); }
		}
		Material Own(int i)
		{
			Material m = m_Materials[i];
			if (m != null && m_Owned.Contains(m)) return m;
			Material copy = new Material(m ?? Material.Default);
			copy.name = (m ?? Material.Default).name + " (Instance)";
			m_Owned.Add(copy);
			return m_Materials[i] = copy;
		}
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		internal Vector3[] m_Positions = new Vector3[2];
		internal override Component CloneComponent() { LineRenderer l = (LineRenderer)base.CloneComponent(); l.m_Positions = (Vector3[])m_Positions.Clone(); return l; }
		public void SetVertexCount(int count) { Array.Resize(ref m_Positions, Math.Max(0, count)); }
		public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
	}

	public class Shader : Object
	{
		internal Dictionary<string, object> m_Defaults = new Dictionary<string, object>();
		internal static Dictionary<string, float> s_GlobalFloats = new Dictionary<string, float>();
		internal static Dictionary<string, Texture> s_GlobalTextures = new Dictionary<string, Texture>();
		static Shader() { Player.resetHooks.Add(() => { s_GlobalFloats.Clear(); s_GlobalTextures.Clear(); }); }

		/// From shader source: its name and the defaults of its Color, Vector, Float and Range properties.
		internal Shader(string source)
		{
			source = source ?? "";
			Match n = Regex.Match(source, "^\\s*Shader\\s*\"([^\"]*)\"");
			name = n.Success ? n.Groups[1].Value : "";
			foreach (Match m in Regex.Matches(source, "(\\w+)\\s*\\(\\s*\"[^\"]*\"\\s*,\\s*\\w+(?:\\s*\\([^)]*\\))?\\s*\\)\\s*=\\s*(\\([^)]*\\)|-?[\\d.]+)"))
			{
				string v = m.Groups[2].Value;
				if (!v.StartsWith("(")) { m_Defaults[m.Groups[1].Value] = Parse(v); continue; }
				string[] p = v.Trim('(', ')').Split(',');
				if (p.Length == 4) m_Defaults[m.Groups[1].Value] = new Color(Parse(p[0]), Parse(p[1]), Parse(p[2]), Parse(p[3]));
			}
		}
		static float Parse(string s) { float f; return float.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0; }
		internal static readonly Shader Default = new Shader("Shader \"Diffuse\" { Properties { _Color (\"Main Color\", Color) = (1,1,1,1) } }");

		/// <summary>
		/// Always true in this stub; Unity reports whether the graphics card can run the shader.
		/// </summary>
		public bool isSupported { get { return true; } }
		public static void SetGlobalFloat(string propertyName, float value) { s_GlobalFloats[propertyName] = value; }
	}

	public class Material : Object
	{
		Shader m_Shader;
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		internal static readonly Material Default = new Material(Shader.Default);

		/// From shader source (the old engine's form).
		public Material(string contents) : this(new Shader(contents)) { }
		public Material(Shader shader) { m_Shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			m_Shader = source.m_Shader; name = source.name;
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Floats = new Dictionary<string, float>(source.m_Floats);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
		}
		internal override Object CloneAsset() { Material m = new Material(this); return m; }

		public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		/// <summary>
		/// Fixed at 1 in this stub, whatever the shader; Unity gives the number of passes the
		/// shader has.
		/// </summary>
		public int passCount { get { return 1; } }
		/// <summary>
		/// Always true in this stub; Unity can return false, and then nothing should be rendered
		/// with that pass.
		/// </summary>
		public bool SetPass(int pass) { return true; }

		/// Unset: the shader's default, else white for _Color and black otherwise.
		public Color GetColor(string propertyName)
		{
			Color c; object d;
			if (m_Colors.TryGetValue(propertyName, out c)) return c;
			if (m_Shader != null && m_Shader.m_Defaults.TryGetValue(propertyName, out d) && d is Color) return (Color)d;
			return propertyName == "_Color" ? Color.white : Color.black;
		}
		public void SetColor(string propertyName, Color color) { m_Colors[propertyName] = color; }
		public float GetFloat(string propertyName)
		{
			float f; object d;
			if (m_Floats.TryGetValue(propertyName, out f)) return f;
			return m_Shader != null && m_Shader.m_Defaults.TryGetValue(propertyName, out d) && d is float ? (float)d : 0;
		}
		public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }
		public Texture GetTexture(string propertyName) { Texture t; return m_Textures.TryGetValue(propertyName, out t) ? t : null; }
		public void SetTexture(string propertyName, Texture texture) { m_Textures[propertyName] = texture; }
	}

	public class Texture : Object
	{
		internal int m_Width, m_Height;
		protected Texture() { }
		public virtual int width { get { return m_Width; } }
		public virtual int height { get { return m_Height; } }
	}

	public class Texture2D : Texture
	{
		/// A blank placeholder texture of that size.
		public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
		public void Apply() { }
		/// <summary>
		/// Empty in this stub, so the texture stays blank; Unity copies pixels from the active
		/// render target into it.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
	}

	public enum CubemapFace { PositiveX, NegativeX, PositiveY, NegativeY, PositiveZ, NegativeZ }

	public class Cubemap : Texture
	{
		/// A blank placeholder cubemap with faces of that size.
		public Cubemap(int size) { m_Width = m_Height = size; }
		public void Apply() { }
		public void ReadPixels(CubemapFace face, int x, int y, int width, int height, int destX, int destY, bool recalculateMipMaps) { }
	}

	public class RenderTexture : Texture
	{
		static List<RenderTexture> s_Free = new List<RenderTexture>();
		static RenderTexture s_Active;
		static RenderTexture() { Player.resetHooks.Add(() => { s_Free.Clear(); s_Active = null; }); }

		public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; }
		public static RenderTexture active { get { return s_Active; } set { s_Active = value; } }
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
		{
			RenderTexture t = s_Free.Find(f => f.m_Width == width && f.m_Height == height && Alive(f));
			if (t == null) return new RenderTexture(width, height, depthBuffer);
			s_Free.Remove(t);
			return t;
		}
		public static void ReleaseTemporary(RenderTexture temp) { if (temp != null && !s_Free.Contains(temp)) s_Free.Add(temp); }
		public void SetGlobalShaderProperty(string propertyName) { Shader.s_GlobalTextures[propertyName] = this; }
	}

	/// A movie of a given length: it plays (in game time) until its duration has passed or it is stopped.
	public class MovieTexture : Texture
	{
		float m_Duration, m_Start;
		bool m_Playing;
		public MovieTexture(float duration, int width, int height) { m_Duration = duration; m_Width = width; m_Height = height; }
		public void Play() { if (!isPlaying) { m_Playing = true; m_Start = Time.time; } }
		public void Stop() { m_Playing = false; }
		public bool isPlaying { get { return m_Playing && (m_Playing = Time.time - m_Start < m_Duration); } }
	}

	public class Font : Object { }

	public class Light : Behaviour
	{
		Color m_Color = Color.white;
		float m_Intensity = 1;
		public Color color { get { return m_Color; } set { m_Color = value; } }
		public float intensity { get { return m_Intensity; } set { m_Intensity = value; } }
	}

	public class GUILayer : Behaviour
	{
		/// The topmost (highest z) enabled GUIElement on a live object whose screen rect holds the point.
		public GUIElement HitTest(Vector3 screenPosition)
		{
			Camera cam = GetComponent(typeof(Camera)) as Camera;
			Rect pixels = cam != null ? cam.pixelRect : new Rect(0, 0, Screen.width, Screen.height);
			GUIElement best = null;
			foreach (GUIElement e in Player.Live<GUIElement>())
			{
				if (cam != null && (cam.cullingMask & (1 << e.gameObject.layer)) == 0) continue;
				if (e.ScreenRect(pixels).Contains(screenPosition) && (best == null || e.transform.position.z >= best.transform.position.z)) best = e;
			}
			return best;
		}
	}

	/// Placed by its transform: x and y of the position are viewport coordinates, z orders them.
	public class GUIElement : Behaviour
	{
		internal virtual Rect ScreenRect(Rect pixels) { return new Rect(); }
	}

	public class GUITexture : GUIElement
	{
		Color m_Color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		Texture m_Texture;
		public Color color { get { return m_Color; } set { m_Color = value; } }
		public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
		/// Centred on the position, sized by the scale as a fraction of the view.
		internal override Rect ScreenRect(Rect pixels)
		{
			Vector3 p = transform.position, s = transform.lossyScale;
			float w = s.x * pixels.width, h = s.y * pixels.height;
			return new Rect(pixels.x + p.x * pixels.width - w * 0.5f, pixels.y + p.y * pixels.height - h * 0.5f, w, h);
		}
	}

	public class GUIText : GUIElement
	{
		internal const int CharWidth = 8, CharHeight = 16;
		string m_Text = "";
		Material m_Material;
		internal override Component CloneComponent()
		{
			GUIText t = (GUIText)base.CloneComponent();
			if (m_Material != null) t.m_Material = new Material(m_Material);
			return t;
		}
		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		/// This text's own material (white unless changed).
		public Material material
		{
			get { return m_Material ?? (m_Material = new Material(Material.Default) { name = "Font Material" }); }
			set { m_Material = value; }
		}
		/// Anchored at its upper left corner on the position; each character is 8x16 pixels.
		internal override Rect ScreenRect(Rect pixels)
		{
			string[] lines = m_Text.Split('\n');
			int longest = 0;
			foreach (string l in lines) longest = Math.Max(longest, l.TrimEnd('\r').Length);
			Vector3 p = transform.position;
			float h = lines.Length * CharHeight;
			return new Rect(pixels.x + p.x * pixels.width, pixels.y + p.y * pixels.height - h, longest * CharWidth, h);
		}
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	/// Immediate-mode drawing: nothing is drawn.
	public static class GL
	{
		public const int QUADS = 7;
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Color(UnityEngine.Color c) { }
		public static void Vertex3(float x, float y, float z) { }
		public static void MultiTexCoord2(int unit, float x, float y) { }
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadIdentity() { }
		public static void LoadOrtho() { }
		public static void LoadPixelMatrix() { }
	}

	public static class RenderSettings
	{
		static Color s_Ambient = new Color(0.2f, 0.2f, 0.2f, 1);
		static RenderSettings() { Player.resetHooks.Add(() => s_Ambient = new Color(0.2f, 0.2f, 0.2f, 1)); }
		public static Color ambientLight { get { return s_Ambient; } set { s_Ambient = value; } }
	}

	public enum QualityLevel { Fastest, Fast, Simple, Good, Beautiful, Fantastic }

	public static class QualitySettings
	{
		static QualityLevel s_Level = QualityLevel.Good;
		static QualitySettings() { Player.resetHooks.Add(() => s_Level = QualityLevel.Good); }
		public static QualityLevel currentLevel { get { return s_Level; } set { s_Level = value; } }
	}

	/// Editor drawing aids: the colour and matrix are kept, nothing is drawn.
	public static class Gizmos
	{
		static Color s_Color = UnityEngine.Color.white;
		static Matrix4x4 s_Matrix = Matrix4x4.identity;
		static Gizmos() { Player.resetHooks.Add(() => { s_Color = UnityEngine.Color.white; s_Matrix = Matrix4x4.identity; }); }
		public static Color color { get { return s_Color; } set { s_Color = value; } }
		public static Matrix4x4 matrix { get { return s_Matrix; } set { s_Matrix = value; } }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawIcon(Vector3 center, string name) { }
	}

	/// Counts the particles emitted; they are not simulated.
	public class ParticleEmitter : Component
	{
		int m_Count;
		public bool emit { get; set; } = true;
		public float minEmission { get; set; } = 50;
		public float maxEmission { get; set; } = 50;
		public float minSize { get; set; } = 0.1f;
		public float maxSize { get; set; } = 0.1f;
		public float minEnergy { get; set; } = 3;
		public float maxEnergy { get; set; } = 3;
		public Vector3 localVelocity { get; set; }
		public int particleCount { get { return m_Count; } }
		/// A random number of particles between minEmission and maxEmission.
		public void Emit() { m_Count += Math.Max(0, (int)Math.Round(Random.Range(minEmission, maxEmission))); }
		public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color) { m_Count++; }
		public void ClearParticles() { m_Count = 0; }
	}
}
