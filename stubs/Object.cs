// A plain stand-in for the game engine's object model: Object, GameObject, Component, Transform,
// Behaviour and MonoBehaviour, as the scripts rely on them. The frame loop that drives them is Player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId = 1;
		internal int m_Id = NextId();
		internal bool m_Destroyed;
		string m_Name = "";

		/// A component's name is its game object's name.
		public string name
		{
			get { Component c = this as Component; return c != null && c.m_GameObject != null ? c.m_GameObject.name : m_Name; }
			set { Component c = this as Component; if (c != null && c.m_GameObject != null) c.m_GameObject.name = value; else m_Name = value ?? ""; }
		}
		public int GetInstanceID() { return m_Id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override int GetHashCode() { return m_Id; }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && m_Destroyed); }

		internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.m_Destroyed; }
		public static implicit operator bool(Object o) { return Alive(o); }
		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, b)) return true;
			if (ReferenceEquals(a, null)) return !Alive(b);
			if (ReferenceEquals(b, null)) return !Alive(a);
			return false;
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		internal static int NextId() { return s_NextId++; }

		/// A copy of this object with its own id.
		internal virtual Object CloneAsset() { Object o = (Object)MemberwiseClone(); o.m_Id = NextId(); return o; }

		public static Object Instantiate(Object original)
		{
			if (!Alive(original)) throw new ArgumentException("The object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (comp != null) go = comp.gameObject;
			if (go == null)
			{
				Object copy = original.CloneAsset();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = go.CloneHierarchy(map, null);
			clone.name = go.name + "(Clone)";
			clone.FinishClone(map);
			return comp != null ? map[comp] : clone;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object o = Instantiate(original);
			Transform t = o is GameObject ? ((GameObject)o).transform : ((Component)o).transform;
			t.position = position;
			t.rotation = rotation;
			return o;
		}

		public static void Destroy(Object obj) { Destroy(obj, 0); }
		public static void Destroy(Object obj, float t)
		{
			if (Alive(obj)) Player.ScheduleDestroy(obj, t);
		}
		public static void DestroyObject(Object obj) { Destroy(obj); }
		public static void DestroyImmediate(Object obj) { if (Alive(obj)) obj.DestroyNow(); }

		internal virtual void DestroyNow() { m_Destroyed = true; }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (go != null) go.m_Kept = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			ArrayList found = new ArrayList();
			foreach (GameObject go in Player.SceneObjects())
			{
				if (!go.active) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.m_Components)
					if (type.IsInstanceOfType(c) && Alive(c)) found.Add(c);
			}
			return (Object[])found.ToArray(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object));
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_Active = true;
		internal bool m_Kept, m_Destroying;
		internal bool m_Asset;
		string m_Tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool withTransform)
		{
			this.name = name;
			Player.Register(this);
			if (withTransform) AddComponent(typeof(Transform));
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is stored here, unlike Unity, which throws a UnityException when the tag is
		/// not defined in the tag manager.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = value; } }
		public Camera camera { get { return (Camera)GetComponent(typeof(Camera)); } }
		public Renderer renderer { get { return (Renderer)GetComponent(typeof(Renderer)); } }
		public Collider collider { get { return (Collider)GetComponent(typeof(Collider)); } }
		public Animation animation { get { return (Animation)GetComponent(typeof(Animation)); } }
		public Rigidbody rigidbody { get { return (Rigidbody)GetComponent(typeof(Rigidbody)); } }
		public AudioSource audio { get { return (AudioSource)GetComponent(typeof(AudioSource)); } }
		public GUIText guiText { get { return (GUIText)GetComponent(typeof(GUIText)); } }
		public GUITexture guiTexture { get { return (GUITexture)GetComponent(typeof(GUITexture)); } }
		public Light light { get { return (Light)GetComponent(typeof(Light)); } }
		public ParticleEmitter particleEmitter { get { return (ParticleEmitter)GetComponent(typeof(ParticleEmitter)); } }

		internal bool IsAsset { get { return m_Asset || (m_Transform != null && m_Transform.parent != null && m_Transform.parent.gameObject.IsAsset); } }
		internal bool Live { get { return m_Active && !m_Destroyed && !IsAsset; } }

		/// The old engine's meaning: only this object, not its children.
		public bool active
		{
			get { return m_Active; }
			set
			{
				if (m_Active == value) return;
				m_Active = value;
				if (IsAsset) return;
				foreach (Component c in m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null) continue;
					if (value) { mb.AwakeIfNeeded(); if (mb.enabled) mb.SendEnable(); }
					else { if (mb.enabled && mb.m_Awoken) mb.SendDisable(); mb.StopAllCoroutines(); }
				}
			}
		}

		public Component AddComponent(string className) { return AddComponent(Player.FindType(className)); }
		public Component AddComponent(Type type)
		{
			if (type == null) return null;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			if (c is Transform) m_Transform = (Transform)c;
			m_Components.Add(c);
			Serializer.ApplyDefaults(c);
			if (c is Behaviour) Player.Register((Behaviour)c);
			if (Live && c is MonoBehaviour) { ((MonoBehaviour)c).AwakeIfNeeded(); if (((MonoBehaviour)c).enabled) ((MonoBehaviour)c).SendEnable(); }
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components) if (type.IsInstanceOfType(c) && Alive(c)) return c;
			return null;
		}
		public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }
		public Component GetComponent(string type) { Type t = Player.FindType(type); return t == null ? null : GetComponent(t); }
		public Component[] GetComponents(Type type) { return m_Transform.GetComponents(type); }
		public Component GetComponentInChildren(Type type) { return m_Transform.GetComponentInChildren(type); }
		public Component[] GetComponentsInChildren(Type type) { return m_Transform.GetComponentsInChildren(type); }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			// Each MonoBehaviour here gets the message whether or not the game object is active.
			// Unity, by contrast, sends no messages to inactive objects.
			foreach (Component c in m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && Alive(mb) && Messages.Send(mb, methodName, value)) received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		/// <summary>
		/// Options is passed down but never checked, and each object is sent the message with
		/// DontRequireReceiver, so no missing-receiver error is ever logged. Unity, by contrast,
		/// prints an error when a RequireReceiver broadcast is picked up by no component.
		/// </summary>
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
			foreach (Transform child in m_Transform.Children()) child.gameObject.BroadcastMessage(methodName, value, options);
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Player.SceneObjects())
			{
				if (!go.active) continue;
				if (name.Contains("/") ? go.transform.Path().EndsWith(name.StartsWith("/") ? name : "/" + name) && (!name.StartsWith("/") || go.transform.parent == null || go.transform.Path() == name) : go.name == name)
					return go;
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			// A tag that is not defined gives an empty array in this stub, unlike Unity, which
			// throws a UnityException.
			foreach (GameObject go in Player.SceneObjects()) if (go.active && go.tag == tag) list.Add(go);
			return list.ToArray();
		}

		internal GameObject CloneHierarchy(Dictionary<Object, Object> map, Transform parent)
		{
			GameObject clone = new GameObject(name, false);
			clone.m_Active = m_Active;
			clone.m_Tag = m_Tag;
			clone.layer = layer;
			map[this] = clone;
			foreach (Component c in m_Components)
			{
				if (!Alive(c)) continue;
				Component cc = c.CloneComponent();
				cc.m_GameObject = clone;
				clone.m_Components.Add(cc);
				if (cc is Transform) clone.m_Transform = (Transform)cc;
				map[c] = cc;
			}
			clone.m_Transform.m_Children = new List<Transform>();
			clone.m_Transform.m_Parent = null;
			if (parent != null) { clone.m_Transform.m_Parent = parent; parent.m_Children.Add(clone.m_Transform); }
			foreach (Transform child in m_Transform.m_Children) child.gameObject.CloneHierarchy(map, clone.m_Transform);
			return clone;
		}

		internal void FinishClone(Dictionary<Object, Object> map)
		{
			List<MonoBehaviour> wake = new List<MonoBehaviour>();
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				Component c = pair.Value as Component;
				if (c == null) continue;
				Serializer.RemapClone(pair.Key as Component, c, map);
				if (c is Behaviour) Player.Register((Behaviour)c);
				if (c is MonoBehaviour) wake.Add((MonoBehaviour)c);
			}
			wake.Sort((a, b) => a.m_Id.CompareTo(b.m_Id));
			foreach (MonoBehaviour mb in wake) if (mb.gameObject.Live) mb.AwakeIfNeeded();
			foreach (MonoBehaviour mb in wake) if (mb.gameObject.Live && mb.enabled && Alive(mb)) mb.SendEnable();
		}

		internal override void DestroyNow()
		{
			if (m_Destroyed || m_Destroying) return;
			m_Destroying = true;
			foreach (Transform child in m_Transform.m_Children.ToArray()) child.gameObject.DestroyNow();
			foreach (Component c in m_Components.ToArray()) c.DestroyNow();
			if (m_Transform.m_Parent != null) m_Transform.m_Parent.m_Children.Remove(m_Transform);
			m_Destroyed = true;
			Player.Unregister(this);
		}
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.m_Transform; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
		public Animation animation { get { return m_GameObject.animation; } }
		public Camera camera { get { return m_GameObject.camera; } }
		public Collider collider { get { return m_GameObject.collider; } }
		public GUIText guiText { get { return m_GameObject.guiText; } }
		public GUITexture guiTexture { get { return m_GameObject.guiTexture; } }
		public Renderer renderer { get { return m_GameObject.renderer; } }
		public Rigidbody rigidbody { get { return m_GameObject.rigidbody; } }
		public AudioSource audio { get { return m_GameObject.audio; } }
		public Light light { get { return m_GameObject.light; } }
		public ParticleEmitter particleEmitter { get { return m_GameObject.particleEmitter; } }

		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public T GetComponent<T>() where T : class { return m_GameObject.GetComponent(typeof(T)) as T; }
		public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }
		public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }
		public Component GetComponentInChildren(Type type) { return m_GameObject.GetComponentInChildren(type); }
		public Component[] GetComponentsInChildren(Type type) { return m_GameObject.GetComponentsInChildren(type); }
		public T[] GetComponentsInChildren<T>() where T : class
		{
			Component[] cs = GetComponentsInChildren(typeof(T));
			T[] result = new T[cs.Length];
			for (int i = 0; i < cs.Length; i++) result[i] = cs[i] as T;
			return result;
		}
		public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, value, options); }

		internal virtual Component CloneComponent() { return (Component)CloneAsset(); }
		internal virtual void RemapEngineReferences(Dictionary<Object, Object> map) { }

		internal override void DestroyNow()
		{
			if (m_Destroyed) return;
			// Destroying a Transform destroys its whole game object in this stub. Unity instead
			// refuses to destroy a Transform and logs an error saying to call Destroy on the game
			// object.
			if (this is Transform && !m_GameObject.m_Destroying) { m_GameObject.DestroyNow(); return; }
			if (this is MonoBehaviour)
			{
				MonoBehaviour mb = (MonoBehaviour)this;
				if (mb.enabled && mb.m_Awoken && m_GameObject.Live) mb.SendDisable();
				mb.StopAllCoroutines();
				mb.CancelInvoke();
			}
			m_Destroyed = true;
			m_GameObject.m_Components.Remove(this);
			if (this is Behaviour) Player.Unregister((Behaviour)this);
			OnDestroyed();
		}
		internal virtual void OnDestroyed() { }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal List<Transform> m_Children = new List<Transform>();
		Vector3 m_LocalPosition;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;

		internal IEnumerable<Transform> Children() { return m_Children.ToArray(); }
		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }
		public int childCount { get { return m_Children.Count; } }
		public Transform root { get { return m_Parent == null ? this : m_Parent.root; } }

		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				// World position and rotation are kept across the reparent, but localScale is left
				// as it was. Unity also changes the local scale so that the world scale stays the
				// same.
				Vector3 p = position; Quaternion r = rotation;
				if (m_Parent != null) m_Parent.m_Children.Remove(this);
				m_Parent = value;
				if (value != null) value.m_Children.Add(this);
				position = p; rotation = r;
			}
		}

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
		public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
				return m_Parent == null ? m : m_Parent.localToWorldMatrix * m;
			}
		}
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 lossyScale
		{
			get
			{
				Vector3 s = m_LocalScale;
				for (Transform p = m_Parent; p != null; p = p.m_Parent) s = Vector3.Scale(s, p.m_LocalScale);
				return s;
			}
		}

		public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformPoint(Vector3 p) { return worldToLocalMatrix.MultiplyPoint3x4(p); }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(dir, worldUp);
		}
		public void Rotate(Vector3 eulerAngles) { m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulerAngles); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void Translate(Vector3 translation) { position = position + TransformDirection(translation); }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.m_Children) if (c.gameObject.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		internal string Path() { return (m_Parent == null ? "" : m_Parent.Path()) + "/" + gameObject.name; }

		internal Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in gameObject.m_Components) if (type.IsInstanceOfType(c) && Alive(c)) list.Add(c);
			return ToTyped(list, type);
		}
		internal Component GetComponentInChildren(Type type)
		{
			if (gameObject.m_Active) { Component c = gameObject.GetComponent(type); if (c != null) return c; }
			foreach (Transform child in m_Children) { Component c = child.GetComponentInChildren(type); if (c != null) return c; }
			return null;
		}
		internal Component[] GetComponentsInChildren(Type type)
		{
			List<Component> list = new List<Component>();
			Collect(type, list);
			return ToTyped(list, type);
		}
		void Collect(Type type, List<Component> list)
		{
			if (gameObject.m_Active)
				foreach (Component c in gameObject.m_Components) if (type.IsInstanceOfType(c) && Alive(c)) list.Add(c);
			foreach (Transform child in m_Children) child.Collect(type, list);
		}
		static Component[] ToTyped(List<Component> list, Type type)
		{
			Type t = typeof(Component).IsAssignableFrom(type) ? type : typeof(Component);
			Array a = Array.CreateInstance(t, list.Count);
			for (int i = 0; i < list.Count; i++) a.SetValue(list[i], i);
			return (Component[])a;
		}
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb == null || !mb.m_Awoken || !gameObject.Live) return;
				if (value) mb.SendEnable(); else mb.SendDisable();
			}
		}
	}

	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal string m_Name;
		internal Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Waiting;
		internal float m_WaitUntil;
		internal bool m_Done;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_Started;
		internal List<Coroutine> m_Coroutines = new List<Coroutine>();

		internal override Component CloneComponent()
		{
			MonoBehaviour c = (MonoBehaviour)Activator.CreateInstance(GetType(), true);
			c.m_Enabled = m_Enabled;
			Serializer.CopyFields(this, c);
			return c;
		}

		internal void AwakeIfNeeded()
		{
			if (m_Awoken || m_Destroyed) return;
			m_Awoken = true;
			Messages.Send(this, "Awake", null);
		}
		internal void SendEnable() { Messages.Send(this, "OnEnable", null); }
		internal void SendDisable() { Messages.Send(this, "OnDisable", null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		/// <summary>
		/// No StartCoroutine overload here checks whether the game object is active. Unity refuses
		/// to start a coroutine on an inactive game object and logs an error instead.
		/// </summary>
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Messages.Find(GetType(), methodName);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			object result = Messages.Invoke(this, m, value);
			Coroutine co = new Coroutine();
			co.m_Owner = this;
			co.m_Name = methodName;
			IEnumerator e = result as IEnumerator;
			if (e == null) { co.m_Done = true; return co; }
			co.m_Stack.Push(e);
			m_Coroutines.Add(co);
			Player.Advance(co);
			return co;
		}
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine();
			co.m_Owner = this; co.m_Name = "";
			co.m_Stack.Push(routine);
			m_Coroutines.Add(co);
			Player.Advance(co);
			return co;
		}
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in m_Coroutines.ToArray()) if (co.m_Name == methodName) { co.m_Done = true; m_Coroutines.Remove(co); }
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine co in m_Coroutines) co.m_Done = true;
			m_Coroutines.Clear();
		}

		public void Invoke(string methodName, float time) { Player.AddInvoke(this, methodName, time, -1); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Player.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Player.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { Player.CancelInvoke(this, methodName); }
		public bool IsInvoking(string methodName) { return Player.IsInvoking(this, methodName); }

		public static void print(object message) { Debug.Log(message); }
	}

	/// Finds and sends messages by reflection: private ones included, the most derived declaration.
	internal static class Messages
	{
		static Dictionary<Type, Dictionary<string, MethodInfo>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		internal static MethodInfo Find(Type type, string name)
		{
			Dictionary<string, MethodInfo> d;
			if (!s_Cache.TryGetValue(type, out d)) s_Cache[type] = d = new Dictionary<string, MethodInfo>();
			MethodInfo m;
			if (d.TryGetValue(name, out m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsAbstract) { m = mi; break; }
				if (m != null) break;
			}
			d[name] = m;
			return m;
		}

		internal static bool Send(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo m = Find(mb.GetType(), name);
			if (m == null) return false;
			Invoke(mb, m, arg);
			return true;
		}

		internal static object Invoke(MonoBehaviour mb, MethodInfo m, object arg)
		{
			try
			{
				ParameterInfo[] ps = m.GetParameters();
				return m.Invoke(mb, ps.Length == 0 ? null : new object[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
				return null;
			}
		}
	}

	/// What the engine's serializer gives a new or cloned component: the scripts' [Serializable]
	/// classes and the engine's own (GUIStyle) are made and copied by value.
	internal static class Serializer
	{
		static bool Serialized(FieldInfo f)
		{
			// Only public fields count, so a private field marked SerializeField is neither
			// defaulted nor copied to a clone here. Unity serializes such fields.
			return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized && f.IsPublic;
		}

		static bool IsScriptClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && t.IsSerializable && t.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
				&& t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				&& !t.FullName.StartsWith("System.");
		}

		internal static void ApplyDefaults(object o) { ApplyDefaults(o, 0); }
		static void ApplyDefaults(object o, int depth)
		{
			if (depth > 6 || o is Transform) return;
			if (!(o is MonoBehaviour) && depth == 0) return;
			for (Type t = o.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (!Serialized(f)) continue;
					object v = f.GetValue(o);
					if (v != null)
					{
						if (IsScriptClass(f.FieldType)) ApplyDefaults(v, depth + 1);
						continue;
					}
					if (f.FieldType == typeof(string)) f.SetValue(o, "");
					else if (f.FieldType.IsArray) f.SetValue(o, Array.CreateInstance(f.FieldType.GetElementType(), 0));
					else if (IsScriptClass(f.FieldType))
					{
						object n = Activator.CreateInstance(f.FieldType, true);
						f.SetValue(o, n);
						ApplyDefaults(n, depth + 1);
					}
				}
			}
		}

		internal static void CopyFields(object from, object to)
		{
			for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
					if (Serialized(f) && Copied(f.FieldType)) f.SetValue(to, DeepCopy(f.GetValue(from), 0));
		}

		/// The serializer keeps values, objects, arrays and serializable classes; not framework
		/// collections (ArrayList, Hashtable) or delegates, which a clone has as its constructor left them.
		static bool Copied(Type t)
		{
			if (t.IsArray) return Copied(t.GetElementType());
			// A List<T> field fails this test because its type comes from the framework. A clone
			// therefore keeps the list its constructor made, and ApplyDefaults leaves a null list
			// null. Unity serializes List<T> of serializable types and creates an empty list for a
			// null one.
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsScriptClass(t);
		}

		static object DeepCopy(object v, int depth)
		{
			if (v == null || depth > 6) return v;
			Type t = v.GetType();
			if (t.IsArray)
			{
				Array src = (Array)v;
				Array dst = Array.CreateInstance(t.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++) dst.SetValue(DeepCopy(src.GetValue(i), depth + 1), i);
				return dst;
			}
			if (IsScriptClass(t))
			{
				object n = Activator.CreateInstance(t, true);
				bool engine = t.Assembly == typeof(Object).Assembly;
				for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
					foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (engine ? !f.IsStatic : Serialized(f)) f.SetValue(n, DeepCopy(f.GetValue(v), depth + 1));
				return n;
			}
			return v;
		}

		/// References into the cloned hierarchy point at the clones.
		internal static void RemapClone(Component original, Component clone, Dictionary<Object, Object> map)
		{
			if (clone is MonoBehaviour) { Remap(clone, map, 0); ApplyDefaults(clone); }
			else clone.RemapEngineReferences(map);
		}

		static void Remap(object o, Dictionary<Object, Object> map, int depth)
		{
			if (depth > 6) return;
			for (Type t = o.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (!Serialized(f)) continue;
					object v = f.GetValue(o);
					if (v is Object) { Object m; if (map.TryGetValue((Object)v, out m)) f.SetValue(o, m); }
					else if (v is Array) RemapArray((Array)v, map, depth);
					else if (v != null && IsScriptClass(v.GetType())) Remap(v, map, depth + 1);
				}
			}
		}

		static void RemapArray(Array a, Dictionary<Object, Object> map, int depth)
		{
			for (int i = 0; i < a.Length; i++)
			{
				object e = a.GetValue(i);
				if (e is Object) { Object m; if (map.TryGetValue((Object)e, out m)) a.SetValue(m, i); }
				else if (e != null && IsScriptClass(e.GetType())) Remap(e, map, depth + 1);
			}
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type m_Type0;
		/// <summary>
		/// Only one required type can be given in this stub, unlike Unity, whose RequireComponent
		/// also has constructors taking two or three types.
		/// </summary>
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	public sealed class ContextMenu : Attribute { public ContextMenu(string name) { } }
	public sealed class ExecuteInEditMode : Attribute { }
	public sealed class HideInInspector : Attribute { }

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
