// A plain stand-in for the game engine's player: the frame loop that the start and the tests drive,
// and the engine services around it (Time, Application, Resources, PlayerPrefs, Input, Screen, Debug).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	/// The frame loop. Each Step is one frame of a fixed length (times Time.timeScale).
	public static class Player
	{
		public const float FrameTime = 0.02f;

		static List<GameObject> s_Objects = new List<GameObject>();
		static List<Behaviour> s_Behaviours = new List<Behaviour>();
		static List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
		class Invocation { public MonoBehaviour target; public string method; public float time, repeat; }
		static List<Invocation> s_Invokes = new List<Invocation>();
		static Dictionary<int, KeyValuePair<string, Action>> s_Levels = new Dictionary<int, KeyValuePair<string, Action>>();
		static object s_PendingLevel;
		static float s_FixedAccumulator;

		/// Set by Application.Quit.
		public static bool quitRequested;
		public static int loadedLevel = -1;
		public static string loadedLevelName = "";

		/// Forgets every object, level, asset, input and time: a fresh engine.
		public static void Reset()
		{
			foreach (GameObject go in s_Objects)
			{
				go.m_Destroyed = true;
				foreach (Component c in go.m_Components) c.m_Destroyed = true;
			}
			s_Objects.Clear(); s_Behaviours.Clear(); s_PendingDestroy.Clear(); s_Invokes.Clear(); s_Levels.Clear();
			s_PendingLevel = null; s_FixedAccumulator = 0; quitRequested = false; loadedLevel = -1; loadedLevelName = "";
			Time.Reset(); Input.Reset(); Resources.Reset(); Debug.Clear(); Random.InitState(0);
			AudioListener.volume = 1; QualitySettings.currentLevel = QualityLevel.Good;
			foreach (Action a in resetHooks) a();
		}

		/// Other parts of the stand-in reset their own state here.
		internal static List<Action> resetHooks = new List<Action>();

		public static void RegisterLevel(int index, string name, Action build)
		{
			s_Levels[index] = new KeyValuePair<string, Action>(name, build);
		}

		/// Loads a level at once, as the engine does at start for the first level.
		public static void LoadLevelNow(object level) { s_PendingLevel = level; DoLoadLevel(); }

		internal static void RequestLoad(object level) { s_PendingLevel = level; }

		static void DoLoadLevel()
		{
			object level = s_PendingLevel;
			s_PendingLevel = null;
			int index = -1;
			foreach (KeyValuePair<int, KeyValuePair<string, Action>> l in s_Levels)
				if ((level is int && (int)level == l.Key) || (level is string && (string)level == l.Value.Key)) index = l.Key;
			if (index < 0) { Debug.LogError("Level '" + level + "' is not built: it is not in the start's levels"); return; }
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_Destroyed && go.transform.parent == null && !go.m_Kept && !go.m_Asset) go.DestroyNow();
			s_PendingDestroy.RemoveAll(p => !Object.Alive(p.Key));
			loadedLevel = index;
			loadedLevelName = s_Levels[index].Key;
			s_Levels[index].Value();
			foreach (Behaviour b in s_Behaviours.ToArray())
			{
				MonoBehaviour mb = b as MonoBehaviour;
				if (mb != null && Object.Alive(mb) && mb.gameObject.Live) Messages.Send(mb, "OnLevelWasLoaded", index);
			}
		}

		internal static void Register(GameObject go) { s_Objects.Add(go); }
		internal static void Unregister(GameObject go) { s_Objects.Remove(go); }
		internal static void Register(Behaviour b) { s_Behaviours.Add(b); }
		internal static void Unregister(Behaviour b) { s_Behaviours.Remove(b); }

		/// Every object of the scene (prefab assets left out), in creation order.
		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject go in s_Objects.ToArray()) if (!go.m_Destroyed && !go.IsAsset) yield return go;
		}

		/// The live behaviours of the scene of a kind, in creation order: enabled on active objects.
		internal static List<T> Live<T>() where T : Behaviour
		{
			List<T> list = new List<T>();
			foreach (Behaviour b in s_Behaviours) { T t = b as T; if (t != null && Active(t)) list.Add(t); }
			return list;
		}

		internal static bool Active(Behaviour b)
		{
			return Object.Alive(b) && b.m_Enabled && b.gameObject.Live && (!(b is MonoBehaviour) || ((MonoBehaviour)b).m_Awoken);
		}

		internal static Type FindType(string name)
		{
			Type t = typeof(Object).Assembly.GetType("UnityEngine." + name);
			if (t != null) return t;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				t = a.GetType(name);
				if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
			}
			Debug.LogError("AddComponent asking for invalid class name '" + name + "'");
			return null;
		}

		internal static void ScheduleDestroy(Object o, float delay)
		{
			s_PendingDestroy.Add(new KeyValuePair<Object, float>(o, Time.time + delay));
		}

		internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
		{
			s_Invokes.Add(new Invocation { target = mb, method = method, time = Time.time + time, repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour mb, string method)
		{
			s_Invokes.RemoveAll(i => i.target == (object)mb && (method == null || i.method == method));
		}
		internal static bool IsInvoking(MonoBehaviour mb, string method)
		{
			return s_Invokes.Exists(i => i.target == (object)mb && i.method == method);
		}

		/// Runs frames for the given seconds of unscaled time.
		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
			for (int i = 0; i < frames && !quitRequested; i++) Step();
		}

		/// One frame.
		public static void Step()
		{
			Time.BeginFrame();

			// Behaviours created by a Start also start before this frame's updates.
			bool started;
			do
			{
				started = false;
				foreach (MonoBehaviour mb in Live<MonoBehaviour>())
				{
					if (mb.m_Started || !Active(mb)) continue;
					mb.m_Started = started = true;
					Messages.Send(mb, "Start", null);
				}
			} while (started);

			s_FixedAccumulator += Time.deltaTime;
			int steps = 0;
			while (Time.fixedDeltaTime > 0 && s_FixedAccumulator >= Time.fixedDeltaTime - 1e-6f && steps++ < 10)
			{
				s_FixedAccumulator -= Time.fixedDeltaTime;
				Send("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
			}

			Send("Update");
			RunCoroutines();
			RunInvokes();
			Send("LateUpdate");
			Animation.StepAll(Time.deltaTime);
			AudioSource.StepAll(Time.deltaTime);
			Camera.RenderAll();
			GUIBehaviour.Pass();
			Physics.SendMouseMessages();

			Predicate<KeyValuePair<Object, float>> isDue = p => p.Value <= Time.time + 1e-6f;
			List<KeyValuePair<Object, float>> due = s_PendingDestroy.FindAll(isDue);
			s_PendingDestroy.RemoveAll(isDue);
			foreach (KeyValuePair<Object, float> p in due) if (Object.Alive(p.Key)) p.Key.DestroyNow();
			if (s_PendingLevel != null) DoLoadLevel();
			Input.EndFrame();
		}

		static void Send(string message)
		{
			foreach (MonoBehaviour mb in Live<MonoBehaviour>())
				if (mb.m_Started && Active(mb)) Messages.Send(mb, message, null);
		}

		static void RunCoroutines()
		{
			foreach (Behaviour b in s_Behaviours.ToArray())
			{
				MonoBehaviour mb = b as MonoBehaviour;
				if (mb == null || mb.m_Coroutines.Count == 0 || !Object.Alive(mb)) continue;
				foreach (Coroutine co in mb.m_Coroutines.ToArray())
					if (!co.m_Done && Ready(co)) Advance(co);
			}
		}

		static bool Ready(Coroutine co)
		{
			if (co.m_Waiting is Coroutine) return ((Coroutine)co.m_Waiting).m_Done;
			if (co.m_Waiting is WaitForSeconds) return Time.time >= co.m_WaitUntil - 1e-5f;
			return true;
		}

		/// Runs a coroutine to its next yield.
		internal static void Advance(Coroutine co)
		{
			co.m_Waiting = null;
			while (co.m_Stack.Count > 0 && !co.m_Done)
			{
				IEnumerator e = co.m_Stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); co.m_Stack.Clear(); break; }
				if (co.m_Done) return;
				if (!more) { co.m_Stack.Pop(); continue; }
				object y = e.Current;
				if (y is IEnumerator) { co.m_Stack.Push((IEnumerator)y); continue; }
				if (y is Coroutine && !((Coroutine)y).m_Done) { co.m_Waiting = y; return; }
				if (y is Coroutine) continue;
				if (y is WaitForSeconds) { co.m_Waiting = y; co.m_WaitUntil = Time.time + ((WaitForSeconds)y).m_Seconds; return; }
				return;
			}
			co.m_Done = true;
			co.m_Owner.m_Coroutines.Remove(co);
		}

		static void RunInvokes()
		{
			foreach (Invocation inv in s_Invokes.ToArray())
			{
				if (inv.time > Time.time + 1e-5f || !s_Invokes.Contains(inv)) continue;
				if (!Object.Alive(inv.target)) { s_Invokes.Remove(inv); continue; }
				if (inv.repeat > 0) inv.time += inv.repeat; else s_Invokes.Remove(inv);
				if (!Messages.Send(inv.target, inv.method, null))
					Debug.LogError("Trying to Invoke method: " + inv.target.GetType().Name + "." + inv.method + " couldn't be called.");
			}
		}
	}

	public static class Time
	{
		static float s_Time, s_DeltaTime, s_Real;
		static int s_Frames;
		public static float timeScale = 1;
		public static float fixedDeltaTime = 0.02f;
		public static int captureFramerate;

		internal static void Reset() { s_Time = s_DeltaTime = s_Real = 0; s_Frames = 0; timeScale = 1; fixedDeltaTime = 0.02f; captureFramerate = 0; }
		internal static void BeginFrame()
		{
			float frame = captureFramerate > 0 ? 1f / captureFramerate : Player.FrameTime;
			// Time advances by a fixed frame length (or 1/captureFramerate) times timeScale on
			// each Step, unlike Unity, where deltaTime is the measured wall-clock time of the
			// frame.
			s_DeltaTime = frame * timeScale;
			s_Time += s_DeltaTime;
			// realtimeSinceStartup grows only by the nominal frame length of each Step here,
			// unlike Unity, which reads the real clock since startup.
			s_Real += frame;
			s_Frames++;
		}
		public static float time { get { return s_Time; } }
		public static float deltaTime { get { return s_DeltaTime; } }
		public static float realtimeSinceStartup { get { return s_Real; } }
		public static int frameCount { get { return s_Frames; } }
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, LinuxPlayer }

	public static class Application
	{
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// isEditor is always false and platform always LinuxPlayer in this stub, whatever machine
		/// runs it; Unity reports the actual editor state and platform.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static int loadedLevel { get { return Player.loadedLevel; } }
		public static string loadedLevelName { get { return Player.loadedLevelName; } }
		public static void LoadLevel(int index) { Player.RequestLoad(index); }
		public static void LoadLevel(string name) { Player.RequestLoad(name); }
		public static void Quit() { Player.quitRequested = true; }
		public static void DontDestroyOnLoad(Object target) { Object.DontDestroyOnLoad(target); }
		/// Nothing is rendered: the screenshot is an empty file with the given name.
		public static void CaptureScreenshot(string filename) { File.WriteAllBytes(filename, new byte[0]); }
	}

	/// A text asset; as a string it is its text.
	public class Script : Object
	{
		public string text = "";
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		static Dictionary<string, Object> s_Assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		internal static void Reset()
		{
			foreach (Object o in s_Assets.Values) if (!(o is GameObject)) o.m_Destroyed = true;
			s_Assets.Clear();
		}

		/// Registers an asset under its path. A GameObject becomes a prefab asset: out of the scene.
		public static void Register(string path, Object asset)
		{
			GameObject go = asset as GameObject;
			if (go != null) { go.m_Asset = true; go.m_Kept = true; }
			s_Assets[path] = asset;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			Object o;
			if (!s_Assets.TryGetValue(path, out o))
			{
				o = LoadText(path);
				if (o == null) return null;
				s_Assets[path] = o;
			}
			if (type.IsInstanceOfType(o)) return o;
			if (o is GameObject && typeof(Component).IsAssignableFrom(type)) return ((GameObject)o).GetComponent(type);
			return null;
		}

		static Script LoadText(string path)
		{
			string dir = Path.Combine(Application.dataPath, "Resources");
			string[] parts = path.Replace('\\', '/').Trim('/').Split('/');
			for (int i = 0; i < parts.Length; i++)
			{
				if (!Directory.Exists(dir)) return null;
				string found = null;
				bool last = i == parts.Length - 1;
				foreach (string e in last ? Directory.GetFiles(dir) : Directory.GetDirectories(dir))
				{
					string n = last ? Path.GetFileNameWithoutExtension(e) : Path.GetFileName(e);
					if (string.Equals(n, parts[i], StringComparison.OrdinalIgnoreCase)) { found = e; break; }
				}
				if (found == null) return null;
				dir = found;
			}
			Script s = new Script();
			s.name = Path.GetFileNameWithoutExtension(dir);
			s.text = File.ReadAllText(dir, Encoding.UTF8);
			return s;
		}
	}

	/// Kept in a file: PLAYERPREFS names it, else one under the user's home.
	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_Values;
		static string s_Path;

		/// The file the preferences live in; setting it reloads them from there.
		public static string path
		{
			get { return s_Path ?? (s_Path = Environment.GetEnvironmentVariable("PLAYERPREFS") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".journalist-playerprefs")); }
			set { s_Path = value; s_Values = null; }
		}

		static Dictionary<string, string> Values
		{
			get
			{
				if (s_Values != null) return s_Values;
				s_Values = new Dictionary<string, string>();
				if (File.Exists(path))
					foreach (string line in File.ReadAllLines(path))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) s_Values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
					}
				return s_Values;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t"); }
		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
				char c = s[++i];
				b.Append(c == 'n' ? '\n' : c == 'r' ? '\r' : c == 't' ? '\t' : c);
			}
			return b.ToString();
		}

		static void Save()
		{
			StringBuilder b = new StringBuilder();
			foreach (KeyValuePair<string, string> p in Values) b.Append(Escape(p.Key)).Append('\t').Append(Escape(p.Value)).Append('\n');
			File.WriteAllText(path, b.ToString());
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		/// <summary>
		/// Every set writes the whole file at once here, unlike Unity, which holds changes in
		/// memory until PlayerPrefs.Save or quitting.
		/// </summary>
		public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetFloat(string key, float value) { SetString(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
		public static float GetFloat(string key, float defaultValue)
		{
			string v; float f;
			return Values.TryGetValue(key, out v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f) ? f : defaultValue;
		}
		public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
		public static int GetInt(string key, int defaultValue) { string v; int i; return Values.TryGetValue(key, out v) && int.TryParse(v, out i) ? i : defaultValue; }
	}

	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space, Delete, KeypadEnter,
		UpArrow, DownArrow, RightArrow, LeftArrow, PageUp, PageDown, Home, End,
		RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, Mouse0, Mouse1, Mouse2
	}

	/// Fed by the host (the start's console or a test): what is pressed, typed and where the mouse is.
	public static class Input
	{
		static HashSet<KeyCode> s_Down = new HashSet<KeyCode>(), s_Held = new HashSet<KeyCode>();
		static Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		static string s_Typed = "";
		static Vector3 s_Mouse;
		static bool[] s_MouseDown = new bool[3], s_MouseUp = new bool[3], s_MouseHeld = new bool[3];

		internal static void Reset()
		{
			s_Down.Clear(); s_Held.Clear(); s_Axes.Clear(); s_Typed = ""; s_Mouse = Vector3.zero;
			s_MouseDown = new bool[3]; s_MouseUp = new bool[3]; s_MouseHeld = new bool[3];
		}

		internal static void EndFrame()
		{
			s_Down.Clear(); s_Typed = ""; s_MouseDown = new bool[3]; s_MouseUp = new bool[3];
		}

		/// The engine's name of a key: "return", "escape", "space", "m", "left shift", "page up"...
		public static string KeyName(KeyCode key)
		{
			switch (key)
			{
				case KeyCode.Return: return "return";
				case KeyCode.KeypadEnter: return "enter";
				case KeyCode.LeftArrow: return "left";
				case KeyCode.RightArrow: return "right";
				case KeyCode.UpArrow: return "up";
				case KeyCode.DownArrow: return "down";
				case KeyCode.PageUp: return "page up";
				case KeyCode.PageDown: return "page down";
				case KeyCode.LeftShift: return "left shift";
				case KeyCode.RightShift: return "right shift";
			}
			string n = key.ToString();
			return n.StartsWith("Alpha") ? n.Substring(5) : n.ToLowerInvariant();
		}

		public static KeyCode KeyFromName(string name)
		{
			// An unknown key name gives KeyCode.None here, so GetKey and GetKeyDown with a string
			// just return false, where Unity throws an ArgumentException.
			foreach (KeyCode k in Enum.GetValues(typeof(KeyCode))) if (KeyName(k) == name) return k;
			return KeyCode.None;
		}

		/// The key goes down for the next frame (and the GUI gets its key event); backspace also types
		/// a '\b' into inputString, as the engine does.
		public static void PressKey(KeyCode key) { s_Down.Add(key); GUIBehaviour.QueueKey(key); if (key == KeyCode.Backspace) s_Typed += "\b"; }
		public static void PressKey(string name) { PressKey(KeyFromName(name)); }
		public static void HoldKey(KeyCode key, bool held) { if (held) s_Held.Add(key); else s_Held.Remove(key); }
		public static void TypeText(string text)
		{
			s_Typed += text;
			foreach (char c in text) GUIBehaviour.QueueChar(c);
		}
		public static void SetAxis(string axis, float value) { s_Axes[axis] = value; }
		public static void SetMouse(Vector2 screenPosition) { s_Mouse = new Vector3(screenPosition.x, screenPosition.y, 0); }
		/// A click: the button goes down and up in the next frame at this point.
		public static void Click(Vector2 screenPosition)
		{
			SetMouse(screenPosition);
			s_MouseDown[0] = s_MouseUp[0] = true;
		}
		public static void SetMouseButton(int button, bool down)
		{
			if (down && !s_MouseHeld[button]) s_MouseDown[button] = true;
			if (!down && s_MouseHeld[button]) s_MouseUp[button] = true;
			s_MouseHeld[button] = down;
		}

		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetKeyDown(string name) { return s_Down.Contains(KeyFromName(name)); }
		public static bool GetKey(KeyCode key) { return s_Held.Contains(key) || s_Down.Contains(key); }
		public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
		/// <summary>
		/// GetAxis returns exactly the value the host set, with no smoothing, and 0 for an axis
		/// never set, where Unity throws an ArgumentException for an axis not defined in its input
		/// settings.
		/// </summary>
		public static float GetAxis(string axis) { float v; return s_Axes.TryGetValue(axis, out v) ? v : 0; }
		public static bool GetMouseButtonDown(int button) { return s_MouseDown[button]; }
		public static bool GetMouseButtonUp(int button) { return s_MouseUp[button]; }
		public static bool GetMouseButton(int button) { return s_MouseHeld[button]; }
		public static Vector3 mousePosition { get { return s_Mouse; } }
		public static string inputString { get { return s_Typed; } }
	}

	public static class Screen
	{
		/// <summary>
		/// Width and height are fixed at 1024 by 768 here, and fullScreen and showCursor only store
		/// the value, unlike Unity, which reports the real resolution and changes the window and
		/// cursor.
		/// </summary>
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
		public static bool fullScreen { get; set; }
		public static bool showCursor { get; set; }
	}

	public static class Debug
	{
		/// What the scripts logged, oldest first; the host reads and clears it.
		public static readonly List<string> messages = new List<string>();
		public static int errorCount;

		internal static void Clear() { messages.Clear(); errorCount = 0; }
		static void Add(string kind, object message, Object context)
		{
			// The context object is ignored in this stub; Unity uses it to point the console entry
			// at that object in the editor.
			messages.Add(kind + (message == null ? "Null" : message.ToString()));
		}
		public static void Log(object message) { Add("", message, null); }
		public static void Log(object message, Object context) { Add("", message, context); }
		public static void LogWarning(object message) { Add("Warning: ", message, null); }
		public static void LogWarning(object message, Object context) { Add("Warning: ", message, context); }
		public static void LogError(object message) { errorCount++; Add("Error: ", message, null); }
		public static void LogError(object message, Object context) { errorCount++; Add("Error: ", message, context); }
		public static void LogException(Exception e) { errorCount++; Add("Exception: ", e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace, null); }
		/// <summary>
		/// Break and the Draw methods do nothing here, whereas Unity pauses the editor and draws
		/// the lines in the scene view.
		/// </summary>
		public static void Break() { }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}
}
