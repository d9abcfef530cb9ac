// Plain stand-in for the Unity engine API: the host side that Unity's player would be. It registers scene builders,
// loads scenes, steps frames (messages, coroutines, OnGUI), feeds input and records what the GUI drew.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		public class GuiCall
		{
			public string Kind;   // "Button", "Label", "TextField", "Texture"
			public Rect Rect;
			public string Text;
			public int Depth;
			public MonoBehaviour Owner;
			public override string ToString() { return Kind + " " + Rect + " \"" + Text + "\""; }
		}

		class Routine { public MonoBehaviour Owner; public IEnumerator It; public int Frame; }

		static List<GameObject> s_all = new List<GameObject>();   // every GameObject not destroyed, in creation order
		static List<KeyValuePair<string, Action>> s_scenes = new List<KeyValuePair<string, Action>>();
		static string s_scene = "", s_pendingLoad;
		static bool s_building, s_quit, s_online = true;
		static List<Object> s_toDestroy = new List<Object>();
		static List<Routine> s_routines = new List<Routine>();
		static ConcurrentQueue<Action> s_posted = new ConcurrentQueue<Action>();
		static List<string> s_log = new List<string>();
		static List<GuiCall> s_drawn = new List<GuiCall>();
		static string s_dataDir, s_tempDir;
		static Camera s_camera;
		static GUISkin s_defaultSkin;
		static int s_frame;
		static float s_touchChange;
		static TouchPhase s_touchPhase;
		static bool s_clickNext;
		static Vector2 s_pressGui, s_releaseGui;
		static Dictionary<ValueTuple<Type, string, int>, MethodInfo> s_methods = new Dictionary<ValueTuple<Type, string, int>, MethodInfo>();
		internal static MonoBehaviour GuiOwner;

		public static float PixelsPerUnit = 80;

		// Called at the end of Reset (after every object is gone), so other stand-ins can clear their own state.
		public static event Action OnReset;

		// ---- public host API ----

		public static void RegisterScene(string name, Action builder)
		{
			int i = s_scenes.FindIndex(s => s.Key == name);
			if (i >= 0) s_scenes[i] = new KeyValuePair<string, Action>(name, builder);
			else s_scenes.Add(new KeyValuePair<string, Action>(name, builder));
		}

		public static void Reset()
		{
			foreach (GameObject g in s_all.ToArray())
				if (!g.m_destroyed && g.transform.parent == null) DestroyGameObject(g);
			s_all.Clear(); s_toDestroy.Clear(); s_routines.Clear();
			Action a;
			while (s_posted.TryDequeue(out a)) { }
			s_scene = ""; s_pendingLoad = null; s_building = false; s_quit = false; s_online = true;
			s_frame = 0; Time.s_time = 0; Time.s_realtime = 0; Time.timeScale = 1f;
			Input.Clear(); Input.s_mouse = Vector3.zero; s_clickNext = false;
			s_defaultSkin = null; s_camera = null; GuiOwner = null;
			GUI.ResetState(DefaultSkin); GUI.s_typed = null; GUI.s_click = false;
			s_drawn.Clear();
			lock (s_log) s_log.Clear();
			s_dataDir = null;
			PlayerPrefs.Unload();
			Resources.Clear();
			if (OnReset != null) OnReset();
		}

		public static void Prefab(GameObject go)
		{
			go.m_prefab = true;
			foreach (Transform t in go.transform.m_children) Prefab(t.gameObject);
		}

		public static void Start(string scene)
		{
			FlushDestroys();
			ApplyLoad(scene);
		}

		public static void Frame(int n = 1)
		{
			for (int i = 0; i < n; i++) RunFrame();
		}

		public static void Tap(float x, float y)
		{
			Vector2 p = new Vector2(x, Screen.height - y);
			Press(p);
			RunFrame();
			Release(p, new Vector2(x, y), new Vector2(x, y));
			RunFrame();
		}

		public static void Swipe(float x, float y, float dx, float dy)
		{
			Vector2 p = new Vector2(x, Screen.height - y);
			Press(p);
			RunFrame();
			Vector2 d = new Vector2(dx / 3f, -dy / 3f);
			for (int i = 0; i < 3; i++)
			{
				p = p + d;
				Input.s_mouse = p;
				Input.s_button = true;
				SetTouch(TouchPhase.Moved, p, d);
				RunFrame();
			}
			Release(p, new Vector2(x, y), new Vector2(x + dx, y + dy));
			RunFrame();
		}

		public static void Key(KeyCode k)
		{
			Input.s_keysDown.Add(k);
			RunFrame();
		}

		public static void Type(string text) { GUI.s_typed = text; }

		public static void SetOnline(bool on) { s_online = on; }

		public static void Post(Action a) { s_posted.Enqueue(a); }

		public static bool Quit { get { return s_quit; } }
		public static string Scene { get { return s_scene; } }
		public static List<GuiCall> Drawn { get { return s_drawn; } }
		public static List<string> Log { get { return s_log; } }

		public static IEnumerable<GameObject> Objects()
		{
			return Live().FindAll(g => !g.m_hidden);
		}

		public static void Print(string line)
		{
			lock (s_log) s_log.Add(line);
			Console.WriteLine(line);
		}

		public static string DataDir
		{
			get
			{
				if (s_dataDir == null)
				{
					string env = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
					if (!string.IsNullOrEmpty(env)) s_dataDir = env;
					else
					{
						if (s_tempDir == null) s_tempDir = Directory.CreateTempSubdirectory("game-data-").FullName;
						s_dataDir = s_tempDir;
					}
					Directory.CreateDirectory(s_dataDir);
				}
				return s_dataDir;
			}
		}

		public static Vector2 WorldToGui(Vector3 p)
		{
			return new Vector2(Screen.width / 2f + p.x * PixelsPerUnit, Screen.height / 2f - p.y * PixelsPerUnit);
		}

		// ---- engine internals ----

		internal static bool Online { get { return s_online; } }

		internal static GUISkin DefaultSkin { get { return s_defaultSkin ?? (s_defaultSkin = new GUISkin()); } }

		internal static Camera MainCamera
		{
			get
			{
				if (s_camera == null)
				{
					GameObject go = new GameObject("Main Camera");
					go.m_keep = go.m_hidden = true;
					s_camera = go.AddComponent<Camera>();
				}
				return s_camera;
			}
		}

		internal static void Register(GameObject g) { s_all.Add(g); }

		// Live (not destroyed, not prefab) objects, a snapshot.
		internal static List<GameObject> Live() { return s_all.FindAll(g => !g.m_prefab && !g.m_destroyed); }

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject g in Live())
				foreach (Component c in g.m_components) if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
			return list;
		}

		static bool Runs(MonoBehaviour mb)
		{
			return !mb.m_destroyed && mb.m_enabled && !mb.m_gameObject.m_prefab && mb.m_gameObject.activeInHierarchy;
		}

		// A component was added with AddComponent.
		internal static void Added(Component c)
		{
			if (!(c is MonoBehaviour) || c.m_gameObject.m_prefab || s_building || !c.m_gameObject.activeInHierarchy) return;
			Wake((MonoBehaviour)c);
		}

		static void Wake(MonoBehaviour mb)
		{
			if (!mb.m_awoken) { mb.m_awoken = true; Send(mb, "Awake"); }
			if (mb.m_enabled && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy) SendEnable(mb);
		}

		internal static void SendEnable(Component c)
		{
			if (c.m_onEnabled) return;
			c.m_onEnabled = true;
			Send(c, "OnEnable");
		}

		internal static void SendDisable(Component c)
		{
			if (!c.m_onEnabled) return;
			c.m_onEnabled = false;
			Send(c, "OnDisable");
		}

		// g's activeInHierarchy has just changed to on (its parent chain is active).
		internal static void ActiveChanged(GameObject g, bool on)
		{
			if (g.m_prefab || g.m_destroyed) return;
			foreach (Component c in g.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null) continue;
				if (on) { if (!s_building) Wake(mb); }
				else SendDisable(mb);
			}
			foreach (Transform t in g.transform.m_children.ToArray())
				if (t.gameObject.m_activeSelf) ActiveChanged(t.gameObject, on);
		}

		// ---- messages ----

		static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			ValueTuple<Type, string, int> key = ValueTuple.Create(type, name, parameters);
			MethodInfo found;
			if (s_methods.TryGetValue(key, out found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					int n = m.GetParameters().Length;
					if (m.Name == name && (parameters < 0 ? n <= 1 : n == parameters)) { found = m; break; }
				}
			}
			s_methods[key] = found;
			return found;
		}

		internal static void Send(Component c, string name) { Send(c, name, 0, null); }
		static void Send(Component c, string name, int parameters, object arg)
		{
			if (!(c is MonoBehaviour)) return;
			MethodInfo m = FindMethod(c.GetType(), name, parameters);
			if (m != null) Invoke(c, m, arg);
		}

		static void Invoke(Component c, MethodInfo m, object arg)
		{
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				if (arg != null && ps[0].ParameterType.IsEnum && !ps[0].ParameterType.IsInstanceOfType(arg)) arg = Enum.ToObject(ps[0].ParameterType, arg);
				args = new object[] { arg };
			}
			// Messages are called by reflection and their return value is dropped, so an
			// IEnumerator Start never runs as a coroutine here, unlike Unity.
			try { m.Invoke(c, args); }
			catch (TargetInvocationException e) { Report(e.InnerException); }
		}

		internal static void Report(Exception e)
		{
			string[] lines = e.ToString().Split('\n');
			int printed = 0;
			for (int i = 0; i < lines.Length && printed < 3; i++)
			{
				if (i > 0 && lines[i].Contains(" System.Reflection.")) continue;
				Print(lines[i].TrimEnd());
				printed++;
			}
		}

		internal static void SendMessage(GameObject g, string name, object value)
		{
			if (!g.activeInHierarchy) return;
			bool received = false;
			foreach (Component c in g.m_components.ToArray())
			{
				if (!(c is MonoBehaviour)) continue;
				MethodInfo m = FindMethod(c.GetType(), name, -1);
				if (m == null) continue;
				received = true;
				Invoke(c, m, value);
			}
			if (!received) Print("SendMessage " + name + " has no receiver!");
		}

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator it)
		{
			if (Step(it)) s_routines.Add(new Routine { Owner = owner, It = it, Frame = s_frame });
		}

		static bool Step(IEnumerator it)
		{
			try { return it.MoveNext(); }
			catch (Exception e) { Report(e); return false; }
		}

		// ---- destroying ----

		internal static void DestroyLater(Object obj)
		{
			if (obj != null && !s_toDestroy.Contains(obj)) s_toDestroy.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject) DestroyGameObject((GameObject)obj);
			else if (obj is Transform) DestroyGameObject(((Transform)obj).gameObject);
			else if (obj is Component)
			{
				Component c = (Component)obj;
				DestroyComponent(c);
				c.m_gameObject.m_components.Remove(c);
			}
			else obj.m_destroyed = true;
		}

		static void DestroyGameObject(GameObject g)
		{
			if (g.m_destroyed) return;
			foreach (Transform t in g.transform.m_children.ToArray()) DestroyGameObject(t.gameObject);
			foreach (Component c in g.m_components.ToArray()) DestroyComponent(c);
			Transform parent = g.transform.m_parent;
			if (parent != null) parent.m_children.Remove(g.transform);
			g.m_destroyed = true;
			s_all.Remove(g);
		}

		static void DestroyComponent(Component c)
		{
			if (c.m_destroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && mb.m_awoken)
			{
				SendDisable(mb);
				Send(mb, "OnDestroy");
			}
			c.m_destroyed = true;
		}

		static void FlushDestroys()
		{
			while (s_toDestroy.Count > 0)
			{
				Object[] list = s_toDestroy.ToArray();
				s_toDestroy.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (srcRoot == null)
			{
				Object copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<GameObject> sources = new List<GameObject>();
			Collect(srcRoot, sources);
			List<GameObject> copies = new List<GameObject>();
			foreach (GameObject src in sources)
			{
				GameObject go = new GameObject(src.name, false);
				go.m_activeSelf = src.m_activeSelf;
				Transform st = src.transform, t = new Transform();
				go.Attach(t);
				t.m_localPosition = st.m_localPosition; t.m_localScale = st.m_localScale; t.m_rotation = st.m_rotation;
				if (src != srcRoot)
				{
					t.m_parent = (Transform)map[st.m_parent];
					t.m_parent.m_children.Add(t);
				}
				map[src] = go; map[st] = t;
				copies.Add(go);
			}
			GameObject root = copies[0];
			root.name = srcRoot.name + "(Clone)";
			root.transform.m_localPosition = position ?? srcRoot.transform.position;
			root.transform.m_rotation = rotation ?? srcRoot.transform.m_rotation;
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			for (int i = 0; i < sources.Count; i++)
			{
				foreach (Component c in sources[i].m_components)
				{
					if (c is Transform) continue;
					Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
					copies[i].Attach(cc);
					map[c] = cc;
					pairs.Add(new KeyValuePair<Component, Component>(c, cc));
				}
			}
			// Every field is copied, private and unserialized ones included, and plain class
			// instances are shared with the original rather than copied. Unity copies only
			// serialized fields and makes new instances of serializable classes.
			foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
			foreach (GameObject go in copies) Register(go);
			if (!s_building)
			{
				foreach (KeyValuePair<Component, Component> p in pairs)
				{
					MonoBehaviour mb = p.Value as MonoBehaviour;
					if (mb != null && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy) Wake(mb);
				}
			}
			return (Object)map[original];
		}

		static void Collect(GameObject g, List<GameObject> list)
		{
			list.Add(g);
			foreach (Transform t in g.transform.m_children) Collect(t.gameObject, list);
		}

		// Every instance field below Component (private and base-class ones too); references into the copied tree
		// (also inside arrays and lists) are pointed at the copy.
		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					f.SetValue(dst, Remap(f.GetValue(src), map));
		}

		static object Remap(object value, Dictionary<object, object> map)
		{
			if (value == null) return null;
			object mapped;
			if (value is Object) return map.TryGetValue(value, out mapped) ? mapped : value;
			Array array = value as Array;
			if (array != null && array.Rank == 1)
			{
				Array copy = (Array)array.Clone();
				if (!array.GetType().GetElementType().IsValueType)
					for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			Type type = value.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) copy.Add(Remap(item, map));
				return copy;
			}
			return value;
		}

		// ---- scenes ----

		internal static void RequestLoad(string name)
		{
			if (s_scenes.FindIndex(s => s.Key == name) < 0) throw new ArgumentException("Scene '" + name + "' is not registered");
			s_pendingLoad = name;
		}

		static void ApplyLoad(string name)
		{
			int index = s_scenes.FindIndex(s => s.Key == name);
			if (index < 0) throw new ArgumentException("Scene '" + name + "' is not registered");
			s_pendingLoad = null;
			bool first = s_scene == "";   // as Unity, the first scene gets no OnLevelWasLoaded
			foreach (GameObject g in s_all.ToArray())
				if (!g.m_destroyed && !g.m_prefab && !g.m_keep && g.transform.parent == null) DestroyGameObject(g);
			s_building = true;
			try { s_scenes[index].Value(); }
			finally { s_building = false; }
			s_scene = name;
			List<MonoBehaviour> waiting = Behaviours().FindAll(mb => !mb.m_awoken);
			waiting.Sort((a, b) => a.m_order.CompareTo(b.m_order));
			foreach (MonoBehaviour mb in waiting)
				if (!mb.m_awoken && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy) Wake(mb);
			if (first) return;
			// The index passed is the scene's position in RegisterScene order, where Unity passes
			// the build index.
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.m_awoken && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy) Send(mb, "OnLevelWasLoaded", 1, index);
		}

		internal static void DoQuit()
		{
			s_quit = true;
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.m_awoken && !mb.m_destroyed) Send(mb, "OnApplicationQuit");
			PlayerPrefs.Save();
		}

		// ---- frames ----

		static void RunFrame()
		{
			s_frame++;
			Time.s_time += Time.deltaTime;
			// Real time advances by exactly 1/60 s a frame, whatever the wall clock does, unlike
			// Unity's realtimeSinceStartup.
			Time.s_realtime += 1f / 60f;
			Action a;
			while (s_posted.TryDequeue(out a))
			{
				try { a(); } catch (Exception e) { Report(e); }
			}
			// Only Start, Update, coroutine steps and OnGUI run in a frame; FixedUpdate and
			// LateUpdate are never sent here, unlike Unity.
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.m_awoken && !mb.m_started && Runs(mb)) { mb.m_started = true; Send(mb, "Start"); }
			}
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.m_started && Runs(mb)) Send(mb, "Update");
			}
			foreach (Routine r in s_routines.ToArray())
			{
				if (r.Frame == s_frame) continue;
				// A coroutine resumes once per frame whatever it yielded, so WaitForSeconds or a
				// nested coroutine waits just one frame here, unlike Unity.
				if (r.Owner == null || !r.Owner.m_gameObject.activeInHierarchy || !Step(r.It)) s_routines.Remove(r);
			}
			RunGui();
			FlushDestroys();
			if (s_pendingLoad != null) ApplyLoad(s_pendingLoad);
			Input.Clear();
		}

		static void RunGui()
		{
			GUI.s_click = s_clickNext;
			GUI.s_press = s_pressGui; GUI.s_release = s_releaseGui;
			GUI.s_winner = -1;
			GUI.s_hits.Clear();
			s_clickNext = false;
			// OnGUI runs once a frame, or twice on a click frame, with no separate layout and
			// repaint events, unlike Unity, which calls it several times a frame.
			GuiPass();
			if (GUI.s_click && GUI.s_hits.Count > 0)
			{
				KeyValuePair<int, int> best = GUI.s_hits[0];
				foreach (KeyValuePair<int, int> h in GUI.s_hits) if (h.Value < best.Value) best = h;
				GUI.s_winner = best.Key;
				GuiPass();
			}
			GUI.s_click = false;
			GuiOwner = null;
		}

		static void GuiPass()
		{
			s_drawn.Clear();
			GUI.s_buttonIndex = 0;
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (!mb.m_started || !Runs(mb) || FindMethod(mb.GetType(), "OnGUI", 0) == null) continue;
				GUI.ResetState(DefaultSkin);
				GuiOwner = mb;
				Send(mb, "OnGUI");
			}
		}

		// ---- input ----

		static void SetTouch(TouchPhase phase, Vector2 position, Vector2 delta)
		{
			float now = Time.s_realtime + 1f / 60f;
			Touch t = new Touch();
			t.phase = phase; t.position = position; t.deltaPosition = delta;
			t.deltaTime = phase == TouchPhase.Began ? 0f : now - s_touchChange;
			if (phase == TouchPhase.Began || phase != s_touchPhase) s_touchChange = now;
			s_touchPhase = phase;
			// Only one touch ever exists here, so multi-touch input, which a device under Unity
			// can give, is never produced.
			Input.s_touches = new Touch[] { t };
		}

		static void Press(Vector2 screen)
		{
			Input.s_mouse = screen;
			Input.s_button = Input.s_buttonDown = true;
			SetTouch(TouchPhase.Began, screen, Vector2.zero);
		}

		static void Release(Vector2 screen, Vector2 pressGui, Vector2 releaseGui)
		{
			Input.s_mouse = screen;
			Input.s_buttonUp = true;
			SetTouch(TouchPhase.Ended, screen, Vector2.zero);
			s_clickNext = true;
			s_pressGui = pressGui; s_releaseGui = releaseGui;
		}

		// ---- physics ----

		// The enabled 2D collider under p on a live active object: the smallest z wins, then the latest created.
		internal static Collider2D ColliderAt(Vector2 p)
		{
			Collider2D best = null;
			float bestZ = 0;
			foreach (GameObject g in Live())
			{
				if (!g.activeInHierarchy) continue;
				foreach (Component c in g.m_components)
				{
					Collider2D col = c as Collider2D;
					if (col == null || !col.m_enabled || col.m_destroyed || !col.Contains(p)) continue;
					float z = g.transform.position.z;
					if (best == null || z < bestZ || (z == bestZ && col.m_order > best.m_order)) { best = col; bestZ = z; }
				}
			}
			return best;
		}
	}
}
