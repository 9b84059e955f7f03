// A plain stand-in for the game engine's old immediate-mode GUI: GUI, GUILayout, styles and skins, contents,
// events, the GUIBehaviour base class and the runtime handles. Controls draw nothing: they record what they would
// draw (kind, text, screen rect; origin bottom left, y up) and react to the frame's queued clicks.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public enum EventType
	{
		MouseDown, MouseUp, MouseDrag, KeyDown, KeyUp, Repaint, Layout, Used,
		mouseDown = MouseDown, mouseUp = MouseUp, mouseDrag = MouseDrag, keyDown = KeyDown, keyUp = KeyUp,
		repaint = Repaint, layout = Layout, used = Used
	}

	[Flags]
	public enum Modifiers { None = 0, Shift = 1, Control = 2, Alt = 4, Command = 8 }

	public enum CapStyle { Square, Arrow }

	public class Event
	{
		internal EventType m_Type;
		internal Vector2 m_MousePosition, m_Delta;
		internal int m_Button;
		internal Modifiers m_Modifiers;
		internal KeyCode m_KeyCode;
		internal char m_Character;

		public EventType type { get { return m_Type; } }
		public Vector2 mousePosition { get { return m_MousePosition; } }
		public Vector2 delta { get { return m_Delta; } }
		public int button { get { return m_Button; } }
		public Modifiers modifiers { get { return m_Modifiers; } }
		public KeyCode keyCode { get { return m_KeyCode; } }
		public char character { get { return m_Character; } }
		/// The ray from the main camera through the mouse position.
		public Ray mouseRay { get { return RayThrough(m_MousePosition); } }
		/// The ray through where the mouse was before this event's movement.
		public Ray lastMouseRay { get { return RayThrough(m_MousePosition - m_Delta); } }
		public static Event current { get { return GUIState.current; } }
		public void Use() { m_Type = EventType.Used; }

		static Ray RayThrough(Vector2 p)
		{
			Camera cam = Camera.main;
			return cam != null ? cam.ScreenPointToRay(new Vector3(p.x, p.y, 0)) : new Ray(new Vector3(p.x, p.y, 0), Vector3.forward);
		}
	}

	public class GUIContent
	{
		string m_Text = "", m_Tooltip = "";
		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public Texture image { get; set; }
		public string tooltip { get { return m_Tooltip; } set { m_Tooltip = value ?? ""; } }
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
	}

	public class GUILayoutOption
	{
		internal enum Kind { Width, Height, MinWidth, MinHeight, Spacing, XStretch }
		internal Kind m_Kind;
		internal float m_Value;
		internal GUILayoutOption(Kind kind, float value) { m_Kind = kind; m_Value = value; }
	}

	[Serializable]
	public class GUILayoutSettings
	{
		RectOffset m_Padding = new RectOffset();
		public RectOffset padding { get { return m_Padding; } }
	}

	[Serializable]
	public class GUIStyleState
	{
		public Color textColor { get; set; }
		public Texture background { get; set; }
		public GUIStyleState() { textColor = Color.white; }
	}

	[Serializable]
	public class GUIStyle
	{
		/// What GUIStyle.text gives: text selection settings of the old engine; Select does nothing here.
		public class TextSettings { internal TextSettings() { } public void Select() { } }

		string m_Name = "";
		GUIStyleState m_Normal = new GUIStyleState(), m_Hover = new GUIStyleState(), m_Active = new GUIStyleState(),
			m_OnNormal = new GUIStyleState(), m_OnHover = new GUIStyleState(), m_OnActive = new GUIStyleState(),
			m_ActiveHover = new GUIStyleState(), m_OnActiveHover = new GUIStyleState();
		RectOffset m_Padding = new RectOffset();
		GUILayoutSettings m_Layout = new GUILayoutSettings();
		[NonSerialized] TextSettings m_Text;

		public GUIStyle() { }
		internal GUIStyle(string name) { this.name = name; }

		public string name { get { return m_Name; } set { m_Name = value ?? ""; } }
		public GUIStyleState normal { get { return m_Normal; } }
		public GUIStyleState hover { get { return m_Hover; } }
		public GUIStyleState active { get { return m_Active; } }
		public GUIStyleState onNormal { get { return m_OnNormal; } }
		public GUIStyleState onHover { get { return m_OnHover; } }
		public GUIStyleState onActive { get { return m_OnActive; } }
		public GUIStyleState activeHover { get { return m_ActiveHover; } }
		public GUIStyleState onActiveHover { get { return m_OnActiveHover; } }
		public RectOffset padding { get { return m_Padding; } }
		public GUILayoutSettings layout { get { return m_Layout; } }
		public TextSettings text { get { return m_Text ?? (m_Text = new TextSettings()); } }

		internal const float CharWidth = 8, LineHeight = 16;

		/// The size of the content on one line a paragraph: 8x16 pixels a character (an image-only content
		/// takes the image's size), plus the padding.
		public Vector2 CalcSize(GUIContent content)
		{
			Vector2 s = ContentSize(content);
			return new Vector2(s.x + padding.horizontal, s.y + padding.vertical);
		}

		/// The height of the content when its text wraps at the given width (padding included).
		public float CalcHeight(GUIContent content, float width)
		{
			string t = content == null ? "" : content.text;
			if (t.Length == 0 && content != null && content.image != null) return content.image.height + padding.vertical;
			int perLine = Math.Max(1, (int)Math.Floor((width - padding.horizontal) / CharWidth));
			return WrappedLines(t, perLine) * LineHeight + padding.vertical;
		}

		static Vector2 ContentSize(GUIContent content)
		{
			string t = content == null ? "" : content.text;
			if (t.Length == 0 && content != null && content.image != null) return new Vector2(content.image.width, content.image.height);
			string[] lines = t.Replace("\r\n", "\n").Split('\n');
			int longest = 0;
			foreach (string l in lines) longest = Math.Max(longest, l.Length);
			return new Vector2(longest * CharWidth, lines.Length * LineHeight);
		}

		static int WrappedLines(string text, int perLine)
		{
			int lines = 0;
			foreach (string para in text.Replace("\r\n", "\n").Split('\n'))
			{
				int n = 1, len = 0;
				foreach (string word in para.Split(' '))
				{
					int wl = word.Length, need = len == 0 ? wl : len + 1 + wl;
					if (need <= perLine) { len = need; continue; }
					if (len > 0) n++;
					while (wl > perLine) { n++; wl -= perLine; }
					len = wl;
				}
				lines += n;
			}
			return lines;
		}

		/// A style name means the current skin's style of that name.
		public static implicit operator GUIStyle(string name) { return GUI.skin.GetStyle(name); }
	}

	public class GUISkin : Object
	{
		GUIStyle m_Button = new GUIStyle("button"), m_Window = new GUIStyle("window"), m_Label = new GUIStyle("label"),
			m_Box = new GUIStyle("box"), m_TextField = new GUIStyle("textfield"), m_Toggle = new GUIStyle("toggle"),
			m_HorizontalSlider = new GUIStyle("horizontalslider"), m_HorizontalSliderThumb = new GUIStyle("horizontalsliderthumb"),
			m_HorizontalScrollbar = new GUIStyle("horizontalscrollbar");
		Dictionary<string, GUIStyle> m_Custom = new Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);

		public GUIStyle button { get { return m_Button; } set { m_Button = value; } }
		public GUIStyle window { get { return m_Window; } set { m_Window = value; } }
		public GUIStyle label { get { return m_Label; } set { m_Label = value; } }
		public GUIStyle box { get { return m_Box; } set { m_Box = value; } }
		public GUIStyle textField { get { return m_TextField; } set { m_TextField = value; } }
		public GUIStyle toggle { get { return m_Toggle; } set { m_Toggle = value; } }
		public GUIStyle horizontalSlider { get { return m_HorizontalSlider; } set { m_HorizontalSlider = value; } }
		public GUIStyle horizontalSliderThumb { get { return m_HorizontalSliderThumb; } set { m_HorizontalSliderThumb = value; } }
		public GUIStyle horizontalScrollbar { get { return m_HorizontalScrollbar; } set { m_HorizontalScrollbar = value; } }

		/// An empty style.
		public static GUIStyle none { get { return new GUIStyle("none"); } }

		/// The style of that name (a standard one, or a custom one made blank on first use).
		public GUIStyle GetStyle(string styleName)
		{
			styleName = styleName ?? "";
			switch (styleName.ToLowerInvariant())
			{
				case "button": return button;
				case "window": return window;
				case "label": return label;
				case "box": return box;
				case "textfield": return textField;
				case "toggle": return toggle;
				case "horizontalslider": return horizontalSlider;
				case "horizontalsliderthumb": return horizontalSliderThumb;
				case "horizontalscrollbar": return horizontalScrollbar;
			}
			GUIStyle s;
			if (!m_Custom.TryGetValue(styleName, out s)) m_Custom[styleName] = s = new GUIStyle(styleName);
			return s;
		}
	}

	/// A behaviour that draws through the old GUI: it gets each of the frame's GUI events.
	public class GUIBehaviour : MonoBehaviour
	{
		/// True when, in this frame's pass, the mouse-down event was used (by a control or a script).
		internal static bool s_MouseUsed;

		public virtual bool DoGUI(Event e) { return false; }

		internal static void QueueKey(KeyCode k)
		{
			char c = k == KeyCode.Return || k == KeyCode.KeypadEnter ? '\n' : k == KeyCode.Space ? ' ' : k == KeyCode.Backspace ? '\b' : '\0';
			GUIState.queue.Add(new GUIState.Pending { type = EventType.KeyDown, key = k, character = c });
		}

		internal static void QueueChar(char c)
		{
			GUIState.queue.Add(new GUIState.Pending { type = EventType.KeyDown, key = KeyCode.None, character = c });
		}

		/// The frame's GUI pass: the queued input events, then one Repaint, each sent to every GUIBehaviour
		/// (and OnDoGUI receiver) that was live when the pass began, in creation order.
		internal static void Pass()
		{
			Camera previous = Camera.s_Current;
			Camera.s_Current = Camera.main;
			s_MouseUsed = false;
			List<MonoBehaviour> receivers = new List<MonoBehaviour>();
			foreach (MonoBehaviour mb in Player.Live<MonoBehaviour>())
				if (mb is GUIBehaviour || Messages.Find(mb.GetType(), "OnDoGUI") != null) receivers.Add(mb);
			List<GUIState.Pending> pending = new List<GUIState.Pending>(GUIState.queue);
			GUIState.queue.Clear();
			bool aimed = false;
			Vector2 aimedAt = Vector2.zero;
			try
			{
				foreach (GUIState.Pending p in pending)
				{
					Event e = NewEvent(p.type);
					if (p.hasPosition) e.m_MousePosition = p.position;
					if (p.aimText != null && aimed) e.m_MousePosition = aimedAt;
					e.m_KeyCode = p.key;
					e.m_Character = p.character;
					GUIState.aimText = p.type == EventType.MouseDown ? p.aimText : null;
					GUIState.hit = false;
					Dispatch(e, receivers);
					if (p.type == EventType.MouseDown)
					{
						if (GUIState.hit && p.aimText != null) { aimed = true; aimedAt = e.m_MousePosition; }
						if (e.m_Type == EventType.Used) s_MouseUsed = true;
						if (p.fromClick) GUIState.lastClickHit = GUIState.hit;
					}
				}
				GUIState.aimText = null;
				Event repaint = NewEvent(EventType.Repaint);
				GUIState.recording = new List<GUIHost.Control>();
				Dispatch(repaint, receivers);
				RecordElements();
				GUIState.controls = GUIState.recording;
			}
			finally
			{
				GUIState.recording = null;
				GUIState.aimText = null;
				GUIState.current = null;
				GUIState.ResetStacks();
				Camera.s_Current = previous;
			}
		}

		/// The legacy GUI elements (GUIText, GUITexture) drawn over the main camera's view are on screen too.
		static void RecordElements()
		{
			Camera cam = Camera.main;
			if (cam == null || cam.GetComponent(typeof(GUILayer)) == null) return;
			foreach (GUIElement g in Player.Live<GUIElement>())
			{
				GUIText t = g as GUIText;
				GUITexture tex = g as GUITexture;
				GUIState.recording.Add(new GUIHost.Control { kind = t != null ? "guitext" : "guitexture", text = t != null ? t.text : "",
					image = tex != null && tex.texture != null ? tex.texture.name : "", rect = g.ScreenRect(cam.pixelRect) });
			}
		}

		static Event NewEvent(EventType type)
		{
			Event e = new Event();
			e.m_Type = type;
			Vector3 m = Input.mousePosition;
			e.m_MousePosition = new Vector2(m.x, m.y);
			Modifiers mods = Modifiers.None;
			if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) mods |= Modifiers.Shift;
			if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) mods |= Modifiers.Control;
			if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt)) mods |= Modifiers.Alt;
			e.m_Modifiers = mods;
			return e;
		}

		static void Dispatch(Event e, List<MonoBehaviour> receivers)
		{
			foreach (MonoBehaviour mb in receivers)
			{
				if (!Object.Alive(mb)) continue;
				GUIBehaviour gb = mb as GUIBehaviour;
				if (gb != null)
				{
					GUIState.BeginCall(e);
					try { gb.DoGUI(e); }
					catch (Exception ex) { Debug.LogException(ex); }
				}
				MethodInfo m = Messages.Find(mb.GetType(), "OnDoGUI");
				if (m != null && Object.Alive(mb))
				{
					GUIState.BeginCall(e);
					Messages.Invoke(mb, m, e);
				}
			}
		}
	}

	/// The GUI's state: the frame's event queue, the clip and layout stacks, what the last Repaint drew.
	internal static class GUIState
	{
		internal class Pending
		{
			public EventType type;
			public bool hasPosition, fromClick;
			public Vector2 position;
			public string aimText;
			public KeyCode key;
			public char character;
		}

		internal static List<Pending> queue = new List<Pending>();
		internal static List<GUIHost.Control> controls = new List<GUIHost.Control>();
		internal static List<GUIHost.Control> recording;
		internal static bool lastClickHit, hit;
		internal static string aimText;
		internal static Event current, outer;
		internal static GUISkin skin, defaultSkin = new GUISkin();
		internal static Material material;
		internal static string tooltip = "";
		internal static Color handlesColor = Color.white;
		internal static Font handlesFont;
		/// The screen position of the local origin of each pushed clip (windows, clips, scroll views).
		internal static List<Vector2> frames = new List<Vector2>();
		internal static List<GUILayout.Group> groups = new List<GUILayout.Group>();

		static GUIState()
		{
			Player.resetHooks.Add(() =>
			{
				queue.Clear(); controls = new List<GUIHost.Control>(); recording = null; lastClickHit = hit = false;
				aimText = null; current = outer = null; skin = null; defaultSkin = new GUISkin(); material = null; tooltip = "";
				handlesColor = Color.white; handlesFont = null; ResetStacks(); GUIBehaviour.s_MouseUsed = false;
			});
		}

		internal static void ResetStacks() { frames.Clear(); groups.Clear(); }

		/// Before each behaviour's call: fresh stacks, no tooltip, the default skin, this event current.
		internal static void BeginCall(Event e) { ResetStacks(); tooltip = ""; skin = null; current = e; }

		internal static Vector2 Origin { get { return frames.Count == 0 ? Vector2.zero : frames[frames.Count - 1]; } }
		internal static Rect ToScreen(Rect r) { Vector2 o = Origin; return new Rect(r.x + o.x, r.y + o.y, r.width, r.height); }
		internal static void Push(Vector2 screenOrigin) { frames.Add(screenOrigin); }
		internal static void Pop() { if (frames.Count > 0) frames.RemoveAt(frames.Count - 1); }

		static string Normalize(string s) { return s.Replace("\r\n", "\n").Replace('\n', ' ').Trim(); }
		internal static bool SameText(string a, string b) { return a == b || Normalize(a) == Normalize(b); }

		static string Name(Texture t) { return t == null ? "" : t.name; }
		internal static Texture Background(GUIStyle style, bool on) { return style == null ? null : on ? style.onNormal.background : style.normal.background; }

		internal static bool IsInteractive(string kind) { return kind == "button" || kind == "toggle" || kind == "slider" || kind == "scrollbar"; }

		/// Records a control drawn at a local rect; for an interactive control on a mouse-down, tells whether
		/// the click hits it (then the event is used, and a click aimed at its text moves the mouse to its centre).
		internal static bool Control(string kind, GUIContent content, Rect local, bool on, Texture image = null)
		{
			Event e = current;
			if (e == null) return false;
			Rect sr = ToScreen(local);
			string text = content == null ? "" : content.text;
			if (content != null && content.tooltip.Length > 0 && sr.Contains(e.m_MousePosition)) tooltip = content.tooltip;
			if (e.m_Type == EventType.Repaint && recording != null)
				recording.Add(new GUIHost.Control { kind = kind, text = text, rect = sr, on = on, image = Name(image ?? (content == null ? null : content.image)) });
			if (!IsInteractive(kind) || e.m_Type != EventType.MouseDown) return false;
			if (aimText != null ? !SameText(text, aimText) : !sr.Contains(e.m_MousePosition)) return false;
			if (aimText != null)
			{
				Vector2 c = new Vector2(sr.x + sr.width * 0.5f, sr.y + sr.height * 0.5f);
				e.m_MousePosition = c;
				Input.SetMouse(c);
			}
			e.Use();
			hit = true;
			GUIBehaviour.s_MouseUsed = true;
			return true;
		}

		/// The value of a horizontal slider or scrollbar at the mouse position.
		internal static float ValueAt(Rect local, float min, float max)
		{
			Rect sr = ToScreen(local);
			float t = sr.width > 0 ? Mathf.Clamp01((current.m_MousePosition.x - sr.x) / sr.width) : 0;
			return min + (max - min) * t;
		}
	}

	public static class GUI
	{
		/// The old engine's content class; a string converts to it.
		public class Content : GUIContent
		{
			internal Content() { }
			public Content(Texture image) : base(image) { }
			public Content(string text) : base(text) { }
			public Content(string text, string tooltip) : base(text, tooltip) { }
			public static Content none { get { return new Content(); } }
			public static implicit operator Content(string text) { return new Content(text); }
		}

		public static GUISkin skin
		{
			get { return (object)GUIState.skin != null ? GUIState.skin : GUIState.defaultSkin; }
			set { GUIState.skin = value; }
		}
		public static Material material { get { return GUIState.material ?? (GUIState.material = new Material("")); } }
		public static string tooltip { get { return GUIState.tooltip; } }

		static GUIContent C(string text) { return new GUIContent(text ?? ""); }

		/// Opens a GUI context outside DoGUI for this event.
		public static void Begin(Event e) { GUIState.outer = GUIState.current; GUIState.ResetStacks(); GUIState.current = e; }
		public static void End() { GUIState.ResetStacks(); GUIState.current = GUIState.outer; GUIState.outer = null; }

		public static bool ActionButton(Rect position, GUIContent content) { return GUIState.Control("button", content, position, false); }
		public static bool ActionButton(Rect position, GUIContent content, GUIStyle style) { return GUIState.Control("button", content, position, false); }
		public static bool ActionButton(Rect position, string text, GUIStyle style) { return GUIState.Control("button", C(text), position, false); }

		/// True on the click, and on Repaint while the left button is held inside it.
		public static bool HoldButton(Rect position, GUIContent content, GUIStyle style)
		{
			if (GUIState.Control("button", content, position, false)) return true;
			Event e = GUIState.current;
			if (e == null || e.m_Type != EventType.Repaint || !Input.GetMouseButton(0)) return false;
			Vector3 m = Input.mousePosition;
			return GUIState.ToScreen(position).Contains(new Vector2(m.x, m.y));
		}

		/// A click flips the value and returns true.
		public static bool ToggleButton(Rect position, ref bool value, GUIContent content, GUIStyle style)
		{
			if (!GUIState.Control("toggle", content, position, value, GUIState.Background(style, value))) return false;
			value = !value;
			return true;
		}

		/// A click sets the value at the point and returns true.
		public static bool HorizontalScrollbar(Rect position, ref float value, float size, float leftValue, float rightValue, GUIStyle style)
		{
			if (!GUIState.Control("scrollbar", null, position, false)) return false;
			value = GUIState.ValueAt(position, leftValue, rightValue - size);
			return true;
		}

		public static void Label(Rect position, GUIContent content) { GUIState.Control("label", content, position, false); }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { GUIState.Control("label", content, position, false); }
		public static void Label(Rect position, string text) { GUIState.Control("label", C(text), position, false); }
		public static void Label(Rect position, string text, GUIStyle style) { GUIState.Control("label", C(text), position, false); }

		/// A box shows its content's image, else its style's background.
		public static void Box(Rect position, GUIContent content, GUIStyle style) { GUIState.Control("box", content, position, false, (content == null ? null : content.image) ?? GUIState.Background(style, false)); }
		public static void Box(Rect position, string text, GUIStyle style) { GUIState.Control("box", C(text), position, false, GUIState.Background(style, false)); }

		public static void DrawTexture(Rect position, Texture image) { GUIState.Control("texture", null, position, false, image); }
		/// The third argument is the part of the texture (uv rect) to draw.
		public static void DrawTexture(Rect position, Texture image, Rect texCoords) { GUIState.Control("texture", null, position, false, image); }

		/// Draws the texture at its own size with its bottom-left corner at the point.
		public static void DrawIcon(Vector2 position, Texture image)
		{
			float w = image != null ? image.width : 0, h = image != null ? image.height : 0;
			GUIState.Control("icon", null, new Rect(position.x, position.y, w, h), false, image);
		}

		/// Draws the texture as large as the screen allows at the texture's own aspect, centred.
		public static void DrawAspectTexture(Texture image, bool centered)
		{
			float aspect = image != null && image.height > 0 ? (float)image.width / image.height : (float)Screen.width / Screen.height;
			DrawAspectTexture(image, aspect, centered);
		}

		/// Draws the texture as large as the screen allows at the given aspect, centred.
		public static void DrawAspectTexture(Texture image, float aspect, bool centered)
		{
			float sw = Screen.width, sh = Screen.height, w = sw, h = sh;
			if (aspect > 0) { if (sw / sh > aspect) w = sh * aspect; else h = sw / aspect; }
			Vector2 o = GUIState.Origin;
			GUIState.Control("texture", null, new Rect((sw - w) * 0.5f - o.x, (sh - h) * 0.5f - o.y, w, h), false, image);
		}

		/// Draws the window box with its caption; its contents are relative to its bottom-left corner.
		public static bool BeginWindow(Rect position, GUIContent content, GUIStyle style)
		{
			GUIState.Control("window", content, position, false);
			PushClip(position);
			return true;
		}
		public static bool BeginWindow(Rect position, string text) { return BeginWindow(position, C(text), skin.window); }
		public static bool BeginWindow(Rect position, string text, GUIStyle style) { return BeginWindow(position, C(text), style); }
		public static void EndWindow() { PopClip(); }

		/// The contents are relative to the rect's bottom-left corner.
		public static void PushClip(Rect position) { PushClip(position, 0, 0); }
		/// The contents are relative to the rect's bottom-left corner moved by the scroll offset.
		public static void PushClip(Rect position, float scrollX, float scrollY)
		{
			Vector2 o = GUIState.Origin;
			GUIState.Push(new Vector2(o.x + position.x + scrollX, o.y + position.y + scrollY));
		}
		public static void PopClip() { GUIState.Pop(); }

		/// The view rect's top shows at the top of the position at scroll (0,0); a larger y scrolls down.
		public static bool BeginScrollView(Rect position, ref Vector2 scrollPosition, Rect viewRect)
		{
			Vector2 o = GUIState.Origin;
			GUIState.Push(new Vector2(o.x + position.x - viewRect.x - scrollPosition.x,
				o.y + position.y + position.height - viewRect.y - viewRect.height + scrollPosition.y));
			return true;
		}
		public static void EndScrollView() { PopClip(); }
	}

	/// A one-pass layout: groups stack their controls top-down (vertical) or left to right (horizontal).
	public static class GUILayout
	{
		internal class Group
		{
			public bool horizontal, window, scroll, any;
			public float x, top, width, cursorX, cursorY, spacing, extentW, extentH, scrollY;
			public float outerX, outerTop, outerW;
			public float? fixedW, fixedH;
			public RectOffset pad;
			/// The recorded window of a window sized to its contents.
			public GUIHost.Control fitted;
			public int frameDepth;

			/// The local rect of the next element of the given size; the cursor moves past it.
			public Rect Place(float w, float h)
			{
				Rect r;
				if (horizontal)
				{
					if (any) cursorX += spacing;
					r = new Rect(cursorX, top - h, w, h);
					cursorX += w;
					extentH = Math.Max(extentH, h);
				}
				else
				{
					if (any) cursorY -= spacing;
					r = new Rect(x, cursorY - h, w, h);
					cursorY -= h;
					extentW = Math.Max(extentW, w);
				}
				any = true;
				return r;
			}
		}

		struct Options { public float? width, height, minWidth, minHeight, spacing; public bool? xStretch; }

		static Options Parse(GUILayoutOption[] options)
		{
			Options o = new Options();
			if (options == null) return o;
			foreach (GUILayoutOption op in options)
			{
				if (op == null) continue;
				switch (op.m_Kind)
				{
					case GUILayoutOption.Kind.Width: o.width = op.m_Value; break;
					case GUILayoutOption.Kind.Height: o.height = op.m_Value; break;
					case GUILayoutOption.Kind.MinWidth: o.minWidth = op.m_Value; break;
					case GUILayoutOption.Kind.MinHeight: o.minHeight = op.m_Value; break;
					case GUILayoutOption.Kind.Spacing: o.spacing = op.m_Value; break;
					case GUILayoutOption.Kind.XStretch: o.xStretch = op.m_Value != 0; break;
				}
			}
			return o;
		}

		public static GUILayoutOption Width(float width) { return new GUILayoutOption(GUILayoutOption.Kind.Width, width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(GUILayoutOption.Kind.Height, height); }
		public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(GUILayoutOption.Kind.MinWidth, minWidth); }
		public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption(GUILayoutOption.Kind.MinHeight, minHeight); }
		/// The space between the elements of a group.
		public static GUILayoutOption Spacing(float spacing) { return new GUILayoutOption(GUILayoutOption.Kind.Spacing, spacing); }
		/// Whether the control stretches to its group's width.
		public static GUILayoutOption XStretch(bool stretch) { return new GUILayoutOption(GUILayoutOption.Kind.XStretch, stretch ? 1 : 0); }

		static List<Group> Groups { get { return GUIState.groups; } }

		/// The innermost group; outside any window, a screen-sized one.
		static Group Current
		{
			get
			{
				if (Groups.Count == 0)
					Groups.Add(new Group { window = true, x = 0, top = Screen.height, width = Screen.width, cursorX = 0, cursorY = Screen.height,
						pad = new RectOffset(), frameDepth = GUIState.frames.Count });
				return Groups[Groups.Count - 1];
			}
		}

		static RectOffset Pad(GUIStyle style) { return style != null ? style.layout.padding : new RectOffset(); }

		static void OpenWindow(Rect local, GUIContent caption, GUIStyle style, GUILayoutOption[] options)
		{
			GUIState.Control("window", caption, local, false);
			int depth = GUIState.frames.Count;
			Vector2 o = GUIState.Origin;
			GUIState.Push(new Vector2(o.x + local.x, o.y + local.y));
			RectOffset pad = Pad(style);
			Options op = Parse(options);
			Group g = new Group { window = true, pad = pad, frameDepth = depth, spacing = op.spacing ?? 0 };
			g.x = g.cursorX = pad.left;
			g.top = g.cursorY = local.height - pad.top;
			g.width = local.width - pad.horizontal;
			Groups.Add(g);
		}

		/// A window whose top-left corner is at the point, sized to its contents (fitted when it ends).
		static void OpenFitted(Vector2 position, GUIContent caption, GUIStyle style, GUILayoutOption[] options)
		{
			List<GUIHost.Control> recorded = GUIState.recording;
			int count = recorded == null ? 0 : recorded.Count;
			OpenWindow(new Rect(position.x, position.y, 0, 0), caption, style, options);
			Group g = Current;
			g.width = Screen.width - position.x - g.pad.horizontal;
			if (recorded != null && recorded.Count > count) g.fitted = recorded[count];
		}

		public static bool BeginFixedWindow(Rect position, GUIContent content, GUIStyle style, params GUILayoutOption[] options) { OpenWindow(position, content, style, options); return true; }
		public static bool BeginFixedWindow(Rect position, string text, GUIStyle style, params GUILayoutOption[] options) { OpenWindow(position, new GUIContent(text ?? ""), style, options); return true; }
		public static bool BeginFixedWindow(Vector2 position, GUIContent content, GUIStyle style, params GUILayoutOption[] options) { OpenFitted(position, content, style, options); return true; }
		public static bool BeginFixedWindow(Vector2 position, string text, params GUILayoutOption[] options) { OpenFitted(position, new GUIContent(text ?? ""), GUI.skin.window, options); return true; }

		/// Closes the innermost window with the groups still open in it.
		public static void EndWindow()
		{
			for (int i = Groups.Count - 1; i >= 0; i--)
			{
				if (!Groups[i].window) continue;
				Group g = Groups[i];
				if (g.fitted != null)
				{
					float h = g.top - g.cursorY + g.pad.vertical;
					g.fitted.rect = new Rect(g.fitted.rect.x, g.fitted.rect.y - h, g.extentW + g.pad.horizontal, h);
				}
				int depth = g.frameDepth;
				Groups.RemoveRange(i, Groups.Count - i);
				if (GUIState.frames.Count > depth) GUIState.frames.RemoveRange(depth, GUIState.frames.Count - depth);
				return;
			}
		}

		static void Open(bool horizontal, bool scroll, float scrollY, GUIStyle style, GUILayoutOption[] options)
		{
			Group p = Current;
			Options op = Parse(options);
			RectOffset pad = Pad(style);
			Group g = new Group { horizontal = horizontal, scroll = scroll, pad = pad, spacing = op.spacing ?? 0, fixedW = op.width, fixedH = op.height, scrollY = scrollY };
			if (p.horizontal)
			{
				if (p.any) p.cursorX += p.spacing;
				g.outerX = p.cursorX; g.outerTop = p.top; g.outerW = op.width ?? (p.x + p.width - p.cursorX);
			}
			else
			{
				if (p.any) p.cursorY -= p.spacing;
				g.outerX = p.x; g.outerTop = p.cursorY; g.outerW = op.width ?? p.width;
			}
			p.any = true;
			g.x = g.cursorX = g.outerX + pad.left;
			g.top = g.outerTop - pad.top;
			g.cursorY = g.top + scrollY;
			g.width = g.outerW - pad.horizontal;
			Groups.Add(g);
		}

		static void Close(bool scroll)
		{
			int i = Groups.Count - 1;
			if (i < 0 || Groups[i].window) return;
			Group g = Groups[i];
			Groups.RemoveAt(i);
			Group p = Current;
			float contentW = g.horizontal ? g.cursorX - g.x : (p.horizontal ? g.extentW : g.width);
			float contentH = g.horizontal ? g.extentH : g.top + g.scrollY - g.cursorY;
			float w = g.fixedW ?? (contentW + g.pad.horizontal);
			float h = g.fixedH ?? (contentH + g.pad.vertical);
			if (p.horizontal) { p.cursorX = g.outerX + w; p.extentH = Math.Max(p.extentH, h); }
			else { p.cursorY = g.outerTop - h; p.extentW = Math.Max(p.extentW, w); }
		}

		public static void Horizontal(params GUILayoutOption[] options) { Open(true, false, 0, null, options); }
		public static void Horizontal(GUIStyle style, params GUILayoutOption[] options) { Open(true, false, 0, style, options); }
		public static void Vertical(GUIStyle style, params GUILayoutOption[] options) { Open(false, false, 0, style, options); }
		/// Closes the innermost group.
		public static void End() { Close(false); }

		/// A vertical group whose contents move up by the scroll position (the top shows at (0,0)).
		public static bool BeginScrolling(ref Vector2 scrollPosition, params GUILayoutOption[] options)
		{
			Open(false, true, scrollPosition.y, null, options);
			return true;
		}
		public static void EndScrolling() { Close(true); }

		public static void Space(float pixels)
		{
			Group g = Current;
			if (g.horizontal) g.cursorX += pixels; else g.cursorY -= pixels;
		}
		/// Flexible space: nothing to share out in a one-pass layout.
		public static void FlexiSpace() { }

		/// The local rect of the next control: its size from the options, else from the style and content
		/// (a control in a vertical group stretches to the group's width).
		static Rect Next(GUIContent content, GUIStyle style, GUILayoutOption[] options, float defaultW, float defaultH)
		{
			Group g = Current;
			Options op = Parse(options);
			style = style ?? GUISkin.none;
			bool empty = content == null || (content.text.Length == 0 && content.image == null);
			Texture bg = style.normal.background;
			float w;
			if (op.width.HasValue) w = op.width.Value;
			else if (!g.horizontal && op.xStretch != false) w = g.width;
			else if (content == null) w = defaultW;
			else if (empty && bg != null) w = bg.width;
			else w = style.CalcSize(content).x;
			if (op.minWidth.HasValue) w = Math.Max(w, op.minWidth.Value);
			float h;
			if (op.height.HasValue) h = op.height.Value;
			else if (content == null) h = defaultH;
			else if (empty && bg != null) h = bg.height;
			else h = style.CalcHeight(content, w);
			if (op.minHeight.HasValue) h = Math.Max(h, op.minHeight.Value);
			return g.Place(w, h);
		}

		public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
		{
			GUIState.Control("label", content, Next(content, style, options, 0, 0), false);
		}
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { Label(new GUIContent(text ?? ""), style, options); }

		public static bool ActionButton(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUIState.Control("button", content, Next(content, style, options, 0, 0), false);
		}
		public static bool ActionButton(GUIContent content, params GUILayoutOption[] options) { return ActionButton(content, GUI.skin.button, options); }
		public static bool ActionButton(string text, GUIStyle style, params GUILayoutOption[] options) { return ActionButton(new GUIContent(text ?? ""), style, options); }

		/// A click flips the value and returns true.
		public static bool ToggleButton(ref bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] options)
		{
			if (!GUIState.Control("toggle", content, Next(content, style, options, 0, 0), value, GUIState.Background(style, value))) return false;
			value = !value;
			return true;
		}
		public static bool ToggleButton(ref bool value, params GUILayoutOption[] options)
		{
			GUIStyle style = GUI.skin.toggle;
			if (!GUIState.Control("toggle", new GUIContent(), Next(null, style, options, GUIStyle.LineHeight, GUIStyle.LineHeight), value)) return false;
			value = !value;
			return true;
		}
		public static bool ToggleButton(ref bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return ToggleButton(ref value, new GUIContent(text ?? ""), style, options); }
		public static bool ToggleButton(ref bool value, string text, params GUILayoutOption[] options) { return ToggleButton(ref value, new GUIContent(text ?? ""), GUI.skin.toggle, options); }

		/// A click sets the value at the point; true when it changed.
		public static bool HorizontalSlider(ref float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb, params GUILayoutOption[] options)
		{
			Rect r = Next(null, slider, options, 100, GUIStyle.LineHeight);
			if (!GUIState.Control("slider", null, r, false)) return false;
			float old = value;
			value = GUIState.ValueAt(r, leftValue, rightValue);
			return value != old;
		}
		public static bool HorizontalSlider(ref float value, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			return HorizontalSlider(ref value, leftValue, rightValue, GUI.skin.horizontalSlider, GUI.skin.horizontalSliderThumb, options);
		}
	}

	/// Editor handles that the scripts call at runtime: the hit tests and the drag math are computed for real
	/// (in screen pixels through the current camera when there is one); the drawing records text and textures.
	public static class Handles
	{
		public static Color color { get { return GUIState.handlesColor; } set { GUIState.handlesColor = value; } }
		public static Font font { get { return GUIState.handlesFont; } set { GUIState.handlesFont = value; } }

		static Camera Cam { get { return Camera.current ?? Camera.main; } }

		static Vector2 Screen2(Camera cam, Vector3 p) { Vector3 s = cam.WorldToScreenPoint(p); return new Vector2(s.x, s.y); }

		static float SegmentDistance(Vector2 p, Vector2 a, Vector2 b)
		{
			Vector2 ab = b - a;
			float len = ab.sqrMagnitude;
			float t = len > 0 ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / len) : 0;
			return (p - (a + ab * t)).magnitude;
		}

		/// The distance from the ray to a point, in world units.
		static float RayPointDistance(Ray ray, Vector3 p)
		{
			Vector3 d = p - ray.origin;
			float t = Math.Max(0, Vector3.Dot(d, ray.direction));
			return (d - ray.direction * t).magnitude;
		}

		/// How far (in pixels) the mouse ray passes from the segment.
		public static float HitLine(Vector3 p1, Vector3 p2, Ray ray)
		{
			Camera cam = Cam;
			if (cam != null) return SegmentDistance(Screen2(cam, ray.GetPoint(1)), Screen2(cam, p1), Screen2(cam, p2));
			float best = float.PositiveInfinity;
			for (int i = 0; i <= 32; i++) best = Math.Min(best, RayPointDistance(ray, Vector3.Lerp(p1, p2, i / 32f)));
			return best;
		}

		/// How far (in pixels) the mouse ray passes outside the cap of that size (0 inside it).
		public static float HitCap(CapStyle style, Vector3 position, Vector3 direction, float size, Ray ray)
		{
			Vector3 centre = style == CapStyle.Arrow ? position + direction.normalized * (size * 0.5f) : position;
			Camera cam = Cam;
			if (cam == null) return Math.Max(0, RayPointDistance(ray, centre) - size);
			Vector2 c = Screen2(cam, centre);
			float radius = (Screen2(cam, centre + cam.transform.TransformDirection(Vector3.right) * size) - c).magnitude;
			return Math.Max(0, (Screen2(cam, ray.GetPoint(1)) - c).magnitude - radius);
		}

		/// How far along the direction the point on the constraint line (through the position) under the
		/// mouse moved from the last mouse ray to the current one, in units of the direction.
		public static float CalcLinearConstrainedTranslation(Ray lastMouseRay, Ray mouseRay, Vector3 direction, Vector3 position)
		{
			return LineParameter(mouseRay, direction, position) - LineParameter(lastMouseRay, direction, position);
		}

		/// The t of the point of the line position + direction * t closest to the ray.
		static float LineParameter(Ray ray, Vector3 d, Vector3 p)
		{
			Vector3 e = ray.direction, w = p - ray.origin;
			float a = Vector3.Dot(d, d), b = Vector3.Dot(d, e), c = Vector3.Dot(e, e), dw = Vector3.Dot(d, w), ew = Vector3.Dot(e, w);
			float denom = a * c - b * b;
			if (Math.Abs(denom) < 1e-9f) return 0;
			return (b * ew - c * dw) / denom;
		}

		public static void DrawLine(Vector3 p1, Vector3 p2) { }
		public static void DrawCap(CapStyle style, Vector3 position, Vector3 direction, float size) { }
		public static void DrawPoint(Vector3 position) { }

		public static void DrawText(Rect position, string text, TextAnchor alignment) { GUIState.Control("text", new GUIContent(text ?? ""), position, false); }
		public static void DrawGUITexture(Rect position, Texture texture, Material material) { GUIState.Control("texture", null, position, false, texture); }
		public static void DrawGUITexture(Rect position, Texture texture, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Material material)
		{
			GUIState.Control("texture", null, position, false, texture);
		}
	}

	/// The stand-in's host side of the GUI: what the start and the tests use to click and to read the screen.
	public static class GUIHost
	{
		/// A control the last Repaint drew: kind (button, toggle, label, box, window, texture, text, slider,
		/// scrollbar, icon), text ("" for none), screen rect (origin bottom left, y up); on for a toggle that is on.
		public class Control
		{
			public string kind, text;
			public Rect rect;
			public bool on;
			/// The name of the texture drawn, or of the style's background for a toggle.
			public string image = "";
			public override string ToString()
			{
				return kind + (text.Length > 0 ? ": " + text.Replace("\r\n", "\n").Replace('\n', ' ') : image.Length > 0 ? ": [" + image + "]" : "") + (on ? " (on)" : "");
			}
		}

		/// The controls of the last Repaint, in drawing order.
		public static List<Control> controls { get { return GUIState.controls; } }
		/// Whether the last click hit a control (set during the pass).
		public static bool lastClickHit { get { return GUIState.lastClickHit; } }

		/// A click at a screen point in the next frame: the raw input sees it, and the GUI gets a mouse down and up there.
		public static void Click(Vector2 screenPoint)
		{
			Input.Click(screenPoint);
			GUIState.queue.Add(new GUIState.Pending { type = EventType.MouseDown, hasPosition = true, position = screenPoint, fromClick = true });
			GUIState.queue.Add(new GUIState.Pending { type = EventType.MouseUp, hasPosition = true, position = screenPoint });
		}

		/// A click in the next frame aimed at the first interactive control drawn with that text. The raw input
		/// sees a click at that control as it was last drawn (or at the mouse when it was not on screen).
		public static void ClickText(string text)
		{
			text = text ?? "";
			Vector3 m = Input.mousePosition;
			Vector2 at = new Vector2(m.x, m.y);
			Control aim = GUIState.controls.Find(c => GUIState.IsInteractive(c.kind) && GUIState.SameText(c.text, text));
			if (aim == null)
			{
				// A GUI element with that text is clicked where it is drawn: the world's mouse picking takes it.
				aim = GUIState.controls.Find(c => c.kind == "guitext" && GUIState.SameText(c.text, text));
				if (aim != null) { Click(new Vector2(aim.rect.x + aim.rect.width * 0.5f, aim.rect.y + aim.rect.height * 0.5f)); return; }
			}
			if (aim != null) at = new Vector2(aim.rect.x + aim.rect.width * 0.5f, aim.rect.y + aim.rect.height * 0.5f);
			Input.Click(at);
			GUIState.queue.Add(new GUIState.Pending { type = EventType.MouseDown, hasPosition = true, position = at, aimText = text, fromClick = true });
			GUIState.queue.Add(new GUIState.Pending { type = EventType.MouseUp, hasPosition = true, position = at, aimText = text });
		}

		/// One control a line: "kind: text", or the kind alone for those without text.
		public static string Describe()
		{
			StringBuilder b = new StringBuilder();
			foreach (Control c in GUIState.controls) b.Append(c.ToString()).Append('\n');
			return b.ToString();
		}
	}
}
