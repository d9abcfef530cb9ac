// Plain stand-in for the Unity engine API: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_lastOrder;
		internal int m_order = ++s_lastOrder;   // creation order
		internal bool m_destroyed;
		string m_name = "";

		public virtual string name { get { return m_name; } set { m_name = value; } }

		static bool IsNull(Object o) { return (object)o == null || o.m_destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && IsNull(this); }
		public override int GetHashCode() { return m_order; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object obj) { Host.DestroyLater(obj); }
		public static void DestroyObject(Object obj) { Host.DestroyLater(obj); }
		public static void DestroyImmediate(Object obj) { Host.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj is Component ? ((Component)obj).gameObject : null);
			if (go != null) go.m_keep = true;
		}

		public static Object Instantiate(Object original) { return Host.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Host.Clone(original, position, rotation); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { Object[] all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
		public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Host.Live())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.m_components) if (type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true, m_keep, m_prefab, m_hidden;
		Transform m_transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			m_transform = new Transform();
			Attach(m_transform);
			Host.Register(this);
		}
		internal GameObject(string name, bool register) { this.name = name; if (register) Host.Register(this); }

		internal void Attach(Component c)
		{
			c.m_gameObject = this;
			if (c is Transform) m_transform = (Transform)c;
			m_components.Add(c);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy
		{
			get { return m_activeSelf && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy); }
		}
		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			bool parentActive = m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy;
			m_activeSelf = value;
			if (parentActive) Host.ActiveChanged(this, value);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(MeshRenderer) && GetComponent<MeshRenderer>() != null) return GetComponent<MeshRenderer>();
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (c is TextMesh && GetComponent<MeshRenderer>() == null) Attach(new MeshRenderer());   // as Unity's RequireComponent
			Host.Added(c);
			return c;
		}
		public T GetComponent<T>()
		{
			foreach (Component c in m_components) if (c is T) return (T)(object)c;
			return default(T);
		}
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public void SendMessage(string methodName, object value) { Host.SendMessage(this, methodName, value); }
		public void SendMessage(string methodName) { Host.SendMessage(this, methodName, null); }

		public static GameObject Find(string name)
		{
			// Only the whole name is compared here, while Unity also accepts a slash-separated
			// path to reach a child object.
			foreach (GameObject go in Host.Live()) if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;
		internal bool m_awoken, m_started, m_onEnabled;   // m_onEnabled: OnEnable sent, OnDisable not yet

		public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				if (value && m_awoken && !m_destroyed && m_gameObject.activeInHierarchy) Host.SendEnable(this);
				if (!value) Host.SendDisable(this);
			}
		}
	}

	public sealed class Coroutine { }

	public class MonoBehaviour : Behaviour
	{
		/// <summary>
		/// The returned Coroutine is a new empty object not tied to the routine, unlike Unity,
		/// where the handle refers to the running coroutine and can be passed to StopCoroutine.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine) { Host.StartCoroutine(this, routine); return new Coroutine(); }
		public static void print(object message) { Host.Print(message == null ? "Null" : message.ToString()); }
	}

	// Hierarchy without rotation: world position = parent.position + parent.lossyScale * localPosition.
	public class Transform : Component
	{
		internal Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();
		internal Vector3 m_localPosition, m_localScale = Vector3.one;
		internal Quaternion m_rotation = Quaternion.identity;

		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
		public Vector3 lossyScale { get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); } }
		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.position + Vector3.Scale(m_parent.lossyScale, m_localPosition); }
			set
			{
				if (m_parent == null) { m_localPosition = value; return; }
				Vector3 s = m_parent.lossyScale, d = value - m_parent.position;
				m_localPosition = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
			}
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
		/// <summary>
		/// In this stub this gets and sets the transform's own stored rotation with no parent
		/// folded in, whereas Unity's rotation is world-space and differs from localRotation under
		/// a rotated parent.
		/// </summary>
		public Quaternion rotation { get { return m_rotation; } set { m_rotation = value; } }
		public Transform parent
		{
			get { return m_parent; }
			set
			{
				Vector3 pos = position, scale = lossyScale;
				if (m_parent != null) m_parent.m_children.Remove(this);
				m_parent = value;
				if (value != null) value.m_children.Add(this);
				position = pos;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				m_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
		}
		public int childCount { get { return m_children.Count; } }
		public Transform GetChild(int index) { return m_children[index]; }
		/// <summary>
		/// The Euler angles are added component by component and then wrapped, whereas Unity
		/// composes rotations as quaternions; the results agree only for turns about a single axis,
		/// such as z alone.
		/// </summary>
		public void Rotate(Vector3 eulerAngles) { m_rotation.eulerAngles = m_rotation.eulerAngles + eulerAngles; }
		// Rotates the position about the z axis through point (the xy plane), and the object by the same angle.
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			float a = angle * Mathf.PI / 180f * (axis.z < 0 ? -1f : 1f);
			Vector3 d = position - point;
			float c = Mathf.Cos(a), s = Mathf.Sin(a);
			position = point + new Vector3(d.x * c - d.y * s, d.x * s + d.y * c, d.z);
			Rotate(new Vector3(0, 0, a * 180f / Mathf.PI));
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }
}
