// Stand-in for Unity's player loop (no engine here): the host-facing Engine API, messages by reflection, coroutines, Invoke, Destroy and Unity-style Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Engine
	{
		static string s_dataPath = Path.Combine(Path.GetTempPath(), "unity_data");
		public static string DataPath { get { return s_dataPath; } set { s_dataPath = value; PlayerPrefs.Reset(); } }
		public static string ResourcesPath = Path.Combine(Directory.GetCurrentDirectory(), "Resources");
		public static TextWriter Out = Console.Out;
		// WWW sends every request here, with the URL's path and query: no outside server is called (port 9: nothing listens)
		public static string WebServer = "http://localhost:9";
		public static bool QuitRequested;
		public static Action<int> SceneLoader;

		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static readonly List<Rigidbody> Bodies = new List<Rigidbody>();
		internal static readonly List<Collider> Colliders = new List<Collider>();
		internal static readonly List<Joint> Joints = new List<Joint>();
		internal static readonly List<ParticleSystem> Particles = new List<ParticleSystem>();
		internal static readonly List<Camera> Cameras = new List<Camera>();
		static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<Invocation> s_invokes = new List<Invocation>();
		static readonly List<(Object obj, double at)> s_destroys = new List<(Object, double)>();
		static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
		static bool s_dirty;
		static int? s_pendingScene;
		static double s_fixedAcc;

		class Invocation { public MonoBehaviour mb; public string method; public double at; public float rate; public bool dead; }

		internal static List<GameObject> Objects { get { Compact(); return s_objects; } }
		public static IEnumerable<MonoBehaviour> Behaviours { get { Compact(); return s_behaviours.ToArray(); } }

		static void Compact()
		{
			if (!s_dirty) return;
			s_dirty = false;
			s_objects.RemoveAll(o => o.m_destroyed || o.m_asset);
			s_behaviours.RemoveAll(o => o.m_destroyed || o.m_go.m_asset);
			Bodies.RemoveAll(o => o.m_destroyed || o.m_go.m_asset);
			Colliders.RemoveAll(o => o.m_destroyed || o.m_go.m_asset);
			Joints.RemoveAll(o => o.m_destroyed || o.m_go.m_asset);
			Particles.RemoveAll(o => o.m_destroyed || o.m_go.m_asset);
			Cameras.RemoveAll(o => o.m_destroyed || o.m_go.m_asset);
		}

		internal static List<Object> FindObjects(Type type)
		{
			var r = new List<Object>();
			foreach (GameObject g in Objects)
				if (g.activeInHierarchy)
				{
					if (type.IsInstanceOfType(g)) r.Add(g);
					foreach (Component c in g.m_components) if (type.IsInstanceOfType(c)) r.Add(c);
				}
			return r;
		}

		// ---- host API ----
		public static void RegisterPrefab(string path, GameObject prefab)
		{
			s_prefabs[path] = prefab;
			MakeAsset(prefab);
		}
		internal static GameObject Prefab(string path) => s_prefabs.TryGetValue(path, out GameObject g) ? g : null;

		public static void Clear()
		{
			foreach (GameObject g in s_objects.ToArray())
				if (!g.m_destroyed && g.m_transform.m_parent == null) DestroyNow(g);
			foreach (GameObject g in s_prefabs.Values) MarkDestroyed(g);
			s_objects.Clear(); s_behaviours.Clear(); Bodies.Clear(); Colliders.Clear(); Joints.Clear(); Particles.Clear(); Cameras.Clear();
			s_prefabs.Clear(); s_coroutines.Clear(); s_invokes.Clear(); s_destroys.Clear();
			Physics.Reset();
			Resources.Reset();
			Time.Reset();
			s_fixedAcc = 0;
			s_pendingScene = null;
			QuitRequested = false;
		}

		public static void Frame(float dt)
		{
			Time.BeginFrame(dt);
			RunStarts();
			s_fixedAcc += Time.deltaTime;
			float fdt = Time.fixedDeltaTime;
			// Every fixed step that the frame's time covers runs here. In Unity,
			// Time.maximumDeltaTime bounds the time one frame may add, and so it also limits the
			// number of fixed steps.
			while (s_fixedAcc >= fdt - 1e-6)
			{
				s_fixedAcc -= fdt;
				Time.BeginFixed();
				foreach (MonoBehaviour mb in Live()) if (mb.m_started) Send(mb, "FixedUpdate", null);
				Physics.Step(fdt);
				RunCoroutines(1);
				Time.EndFixed();
			}
			RunStarts();
			foreach (MonoBehaviour mb in Live()) if (mb.m_started) Send(mb, "Update", null);
			RunCoroutines(0);
			RunInvokes();
			ParticleSystem.CollisionStep();
			foreach (MonoBehaviour mb in Live()) if (mb.m_started) Send(mb, "LateUpdate", null);
			RunCoroutines(2);
			for (int i = 0; i < s_destroys.Count; i++)
			{
				var d = s_destroys[i];
				if (d.at <= Time.timeAsDouble) { s_destroys.RemoveAt(i--); DestroyNow(d.obj); }
			}
			Compact();
			if (s_pendingScene is int scene)
			{
				s_pendingScene = null;
				// With no SceneLoader set, the request is dropped and no scene loads; Unity always
				// loads the requested scene.
				SceneLoader?.Invoke(scene);
			}
		}

		static IEnumerable<MonoBehaviour> Live()
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (!mb.m_destroyed && mb.m_enabled && !mb.m_go.m_asset && mb.m_go.activeInHierarchy) yield return mb;
		}

		static void RunStarts()
		{
			bool again = true;
			while (again)
			{
				again = false;
				foreach (MonoBehaviour mb in Live())
					if (mb.m_awoken && !mb.m_started) { mb.m_started = true; again = true; Send(mb, "Start", null); }
			}
		}

		// ---- messages ----
		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (s_methods.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition) { m = mi; break; }
			s_methods[(type, name)] = m;
			return m;
		}

		internal static object Call(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null) return null;
			try { return m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}

		// Sends a message to one behaviour; a message that returns IEnumerator runs as a coroutine.
		internal static bool Send(MonoBehaviour mb, string name, object arg)
		{
			if (FindMethod(mb.GetType(), name) == null) return false;
			object r = Call(mb, name, arg);
			// Any message that returns IEnumerator runs as a coroutine here, Update included.
			// Unity runs only Start and certain event messages as coroutines, and it reports an
			// error for Update.
			if (r is IEnumerator e && !mb.m_destroyed) StartCoroutine(mb, e);
			return true;
		}

		internal static bool SendMessage(GameObject go, string name, object arg, bool includeDisabled)
		{
			bool got = false;
			foreach (Component c in go.m_components.ToArray())
				if (c is MonoBehaviour mb && !mb.m_destroyed && (includeDisabled || mb.m_enabled)) got |= Send(mb, name, arg);
			return got;
		}

		internal static void SendToAll(string name, object arg = null)
		{
			foreach (MonoBehaviour mb in Live()) Send(mb, name, arg);
		}

		// ---- components and activation ----
		internal static void AddObject(GameObject go) { s_objects.Add(go); }

		static void Register(Component c)
		{
			switch (c)
			{
				case MonoBehaviour mb: s_behaviours.Add(mb); break;
				case Rigidbody rb: Bodies.Add(rb); break;
				case Collider col: Colliders.Add(col); break;
				case Joint j: Joints.Add(j); break;
				case ParticleSystem ps: Particles.Add(ps); break;
				case Camera cam: Cameras.Add(cam); break;
			}
		}

		internal static Component AddComponent(GameObject go, Type type, bool send)
		{
			if (type == typeof(Transform)) return go.m_transform;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in rc.m_types)
					if (req != null && go.GetComponent(req) == null) AddComponent(go, req, send);
			if (type == typeof(RectTransform) || typeof(EventSystems.UIBehaviour).IsAssignableFrom(type))
			{
				if (!(go.m_transform is RectTransform)) MakeRect(go);
				if (type == typeof(RectTransform)) return go.m_transform;
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_go = go;
			go.m_components.Add(c);
			if (go.m_asset) return c;
			Register(c);
			if (send && go.activeInHierarchy)
			{
				if (c is MonoBehaviour mb)
				{
					DoAwake(mb);
					if (mb.m_enabled && go.activeInHierarchy) DoEnable(mb);
				}
				else c.OnActivated(true);
			}
			return c;
		}

		static void MakeRect(GameObject go)
		{
			Transform old = go.m_transform;
			RectTransform rt = new RectTransform { m_go = go, m_lp = old.m_lp, m_lr = old.m_lr, m_ls = old.m_ls };
			Transform p = old.m_parent;
			if (p != null) p.m_children[p.m_children.IndexOf(old)] = rt;
			rt.m_parent = p;
			foreach (Transform ch in old.m_children) { ch.m_parent = rt; rt.m_children.Add(ch); }
			go.m_components[go.m_components.IndexOf(old)] = rt;
			go.m_transform = rt;
			old.m_destroyed = true;
		}

		internal static void MakeAsset(GameObject go)
		{
			go.m_asset = true;
			s_dirty = true;
			foreach (Transform ch in go.m_transform.m_children) MakeAsset(ch.m_go);
		}

		static void DoAwake(MonoBehaviour mb) { if (mb.m_awoken) return; mb.m_awoken = true; Send(mb, "Awake", null); }
		static void DoEnable(MonoBehaviour mb) { if (mb.m_onEnabled || mb.m_destroyed) return; mb.m_onEnabled = true; Send(mb, "OnEnable", null); }
		static void DoDisable(MonoBehaviour mb) { if (!mb.m_onEnabled) return; mb.m_onEnabled = false; Send(mb, "OnDisable", null); }

		internal static void ActivationChanged(GameObject root, bool nowActive)
		{
			if (root.m_asset) return;
			Walk(root, root, nowActive);
		}
		static void Walk(GameObject g, GameObject root, bool nowActive)
		{
			if (g != root && !g.m_active) return;
			foreach (Component c in g.m_components.ToArray())
			{
				if (c.m_destroyed) continue;
				if (c is MonoBehaviour mb)
				{
					if (nowActive)
					{
						if (!g.activeInHierarchy) return;
						DoAwake(mb);
						if (mb.m_enabled && g.activeInHierarchy) DoEnable(mb);
					}
					else
					{
						DoDisable(mb);
						StopCoroutines(mb, co => true);
					}
				}
				else c.OnActivated(nowActive);
			}
			foreach (Transform ch in g.m_transform.m_children.ToArray()) Walk(ch.m_go, root, nowActive);
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (mb.m_go == null || mb.m_go.m_asset || !mb.m_go.activeInHierarchy) return;
			if (mb.m_enabled) { DoAwake(mb); DoEnable(mb); }
			else DoDisable(mb);
		}

		// ---- destroy ----
		internal static void ScheduleDestroy(Object obj, float t)
		{
			foreach (var d in s_destroys) if (ReferenceEquals(d.obj, obj) && t <= 0) return;
			s_destroys.Add((obj, Time.timeAsDouble + Math.Max(0, t)));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed) return;
			switch (obj)
			{
				case GameObject go:
					var all = new List<GameObject>();
					Collect(go, all);
					if (!go.m_asset)
					{
						foreach (GameObject g in all)
							if (g.activeInHierarchy)
								foreach (Component c in g.m_components.ToArray()) if (c is MonoBehaviour mb) DoDisable(mb);
						foreach (GameObject g in all)
							foreach (Component c in g.m_components.ToArray()) if (c is MonoBehaviour mb && mb.m_awoken && !mb.m_destroyed) Send(mb, "OnDestroy", null);
					}
					go.m_transform.Link(null);
					MarkDestroyed(go);
					break;
				case Transform t:
					Debug.LogError("Destroying the transform component of a GameObject is not allowed.");
					break;
				case Component c:
					if (c is MonoBehaviour b && !c.m_go.m_asset)
					{
						if (c.m_go.activeInHierarchy) DoDisable(b);
						if (b.m_awoken) Send(b, "OnDestroy", null);
					}
					c.m_go.m_components.Remove(c);
					c.m_destroyed = true;
					s_dirty = true;
					break;
				default:
					obj.m_destroyed = true;
					break;
			}
		}
		static void Collect(GameObject g, List<GameObject> into) { into.Add(g); foreach (Transform ch in g.m_transform.m_children) Collect(ch.m_go, into); }
		static void MarkDestroyed(GameObject g)
		{
			g.m_destroyed = true;
			foreach (Component c in g.m_components) c.m_destroyed = true;
			foreach (Transform ch in g.m_transform.m_children) MarkDestroyed(ch.m_go);
			s_dirty = true;
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			var c = new Coroutine { m_owner = mb, m_routine = routine };
			if (mb.m_destroyed || !mb.m_go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				c.m_done = true;
				return c;
			}
			s_coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			c.m_inner = null;
			c.m_wait = null;
			bool more;
			try { more = c.m_routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more || c.m_done) { c.m_done = true; return; }
			c.m_stepFrame = Time.frameCount;
			object w = c.m_routine.Current;
			c.m_wait = w;
			if (w is WaitForSeconds s) c.m_until = Time.timeAsDouble + s.m_seconds;
			else if (w is IEnumerator inner) c.m_inner = StartCoroutine(c.m_owner, inner);
			else if (w is Coroutine co) c.m_inner = co;
		}

		// phase 0: after Update, 1: after a physics step, 2: end of frame
		static bool Ready(Coroutine c, int phase)
		{
			object w = c.m_wait;
			if (w is WaitForEndOfFrame) return phase == 2;
			if (w is WaitForFixedUpdate) return phase == 1;
			if (phase != 0) return false;
			if (c.m_inner != null) return c.m_inner.m_done;
			if (w is WaitForSeconds) return Time.timeAsDouble >= c.m_until && Time.frameCount > c.m_stepFrame;
			if (w is WWW www) return www.isDone;
			return Time.frameCount > c.m_stepFrame;
		}

		static void RunCoroutines(int phase)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (c.m_done) continue;
				if (c.m_owner.m_destroyed || !c.m_owner.m_go.activeInHierarchy) { c.m_done = true; continue; }
				if (Ready(c, phase)) Step(c);
			}
			s_coroutines.RemoveAll(c => c.m_done);
		}

		internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_coroutines) if (c.m_owner == mb && match(c)) c.m_done = true;
		}

		// ---- Invoke ----
		internal static void AddInvoke(MonoBehaviour mb, string method, float time, float rate)
		{
			s_invokes.Add(new Invocation { mb = mb, method = method, at = Time.timeAsDouble + time, rate = rate });
		}
		internal static void CancelInvoke(MonoBehaviour mb, string method)
		{
			foreach (Invocation i in s_invokes) if (i.mb == mb && (method == null || i.method == method)) i.dead = true;
		}
		internal static bool IsInvoking(MonoBehaviour mb, string method) => s_invokes.Exists(i => !i.dead && i.mb == mb && (method == null || i.method == method));
		static void RunInvokes()
		{
			foreach (Invocation i in s_invokes.ToArray())
			{
				if (i.dead) continue;
				if (i.mb.m_destroyed) { i.dead = true; continue; }
				if (Time.timeAsDouble < i.at) continue;
				if (i.rate > 0) i.at += i.rate; else i.dead = true;
				// A method name that is not found is skipped silently here; Unity logs an error
				// that the method couldn't be called.
				Call(i.mb, i.method, null);
			}
			s_invokes.RemoveAll(i => i.dead);
		}

		internal static void RequestScene(int index) { s_pendingScene = index; }

		internal static void Quit()
		{
			QuitRequested = true;
			// Quit only raises QuitRequested, sends OnApplicationQuit and saves the prefs; frames
			// still run for as long as the host calls Frame. Unity shuts the player down.
			SendToAll("OnApplicationQuit");
			PlayerPrefs.Save();
		}

		// ---- Instantiate: Unity-style deep clone ----
		internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
		{
			if (ReferenceEquals(original, null) || original.m_destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.m_go;
			if (src == null) return original.CloneAsset();
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component, Component)>();
			GameObject root = CloneTree(src, null, map, pairs);
			root.m_name = src.m_name + "(Clone)";
			foreach (var (a, b) in pairs) CopyFields(a, b, map);
			Transform rt = root.m_transform, st = src.m_transform;
			if (parent != null && !worldStays) { rt.Link(parent); rt.m_lp = st.m_lp; rt.m_lr = st.m_lr; rt.m_ls = st.m_ls; }
			else
			{
				rt.m_lp = st.position; rt.m_lr = st.rotation; rt.m_ls = st.m_ls;
				if (parent != null) { rt.Link(parent); rt.rotation = st.rotation; rt.position = st.position; }
			}
			if (rot is Quaternion r) rt.rotation = r;
			if (pos is Vector3 p) rt.position = p;
			if (parent != null && parent.m_go.m_asset) MakeAsset(root);
			else if (root.activeInHierarchy) ActivationChanged(root, true);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, GameObject parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			GameObject g = new GameObject(src.m_name) { tag = src.tag, layer = src.layer };
			g.m_active = src.m_active;
			if (src.m_transform is RectTransform) MakeRect(g);
			if (parent != null) g.m_transform.Link(parent.m_transform);
			map[src] = g;
			map[src.m_transform] = g.m_transform;
			pairs.Add((src.m_transform, g.m_transform));
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_go = g;
				g.m_components.Add(n);
				Register(n);
				map[c] = n;
				pairs.Add((c, n));
			}
			foreach (Transform ch in src.m_transform.m_children) CloneTree(ch.m_go, g, map, pairs);
			return g;
		}

		static readonly Assembly s_engineAsm = typeof(Object).Assembly;
		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

		// Fields Unity would serialize (game types) or that hold engine state (engine types).
		static FieldInfo[] SerializedFields(Type type)
		{
			if (s_fields.TryGetValue(type, out FieldInfo[] fs)) return fs;
			var l = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Assembly == s_engineAsm;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly) continue;
					if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
					if (!engine && f.IsDefined(typeof(CompilerGeneratedAttribute))) continue;
					l.Add(f);
				}
			}
			fs = l.ToArray();
			s_fields[type] = fs;
			return fs;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
		{
			foreach (FieldInfo f in SerializedFields(src.GetType()))
				if (TryCopy(f.FieldType, f.GetValue(src), map, depth, f.DeclaringType.Assembly == s_engineAsm, out object v)) f.SetValue(dst, v);
		}

		static bool Plain(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal);

		static bool SerializableType(Type t, bool engine)
		{
			if (Plain(t) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsValueType) return t.Assembly == s_engineAsm || engine || t.IsDefined(typeof(SerializableAttribute), false);
			if (t.IsArray || t.IsInterface || t.IsAbstract || t.Assembly == s_engineAsm) return false;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return false;
			return !engine && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
		}

		static bool TryCopy(Type t, object v, Dictionary<Object, Object> map, int depth, bool engine, out object result)
		{
			result = v;
			if (Plain(t)) return true;
			if (typeof(Object).IsAssignableFrom(t))
			{
				if (v is Object o && map.TryGetValue(o, out Object n)) result = n;
				return true;
			}
			// Fields nested deeper than this keep the clone's default value, with no warning;
			// Unity logs a serialization depth limit warning.
			if (depth > 10) return false;
			if (t.IsArray)
			{
				Type et = t.GetElementType();
				if (t.GetArrayRank() != 1 || !SerializableType(et, engine)) return false;
				if (v == null) { if (engine) return false; result = Array.CreateInstance(et, 0); return true; }
				Array a = (Array)v, b = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++) if (TryCopy(et, a.GetValue(i), map, depth + 1, engine, out object e)) b.SetValue(e, i);
				result = b;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = t.GetGenericArguments()[0];
				if (!SerializableType(et, engine)) return false;
				IList b = (IList)Activator.CreateInstance(t);
				if (v != null) foreach (object e in (IList)v) b.Add(TryCopy(et, e, map, depth + 1, engine, out object ce) ? ce : null);
				else if (engine) return false;
				result = b;
				return true;
			}
			if (t.IsValueType)
			{
				if (t.Assembly == s_engineAsm || engine) return true;
				if (!t.IsDefined(typeof(SerializableAttribute), false)) return false;
				object boxed = v ?? Activator.CreateInstance(t);
				CopyFields(v, boxed, map, depth + 1);
				result = boxed;
				return true;
			}
			if (!SerializableType(t, engine)) return false;
			if (v == null) { result = null; return true; }
			object inst = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, inst, map, depth + 1);
			result = inst;
			return true;
		}
	}
}
