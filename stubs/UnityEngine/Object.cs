// Stand-in for Unity's Object/GameObject/Component/Behaviour/MonoBehaviour (no engine here): Unity's fake-null, the component model and the messages Engine sends.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public class Object
	{
		static int s_nextId;
		int m_id = ++s_nextId;
		internal string m_name = "";
		internal bool m_destroyed;

		public string name
		{
			get { return this is Component c && (object)c.m_go != null ? c.m_go.m_name : m_name; }
			set { if (this is Component c && (object)c.m_go != null) c.m_go.m_name = value ?? ""; else m_name = value ?? ""; }
		}
		public int GetInstanceID() => m_id;
		public override int GetHashCode() => m_id;
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override string ToString() => name + " (" + GetType().FullName + ")";

		static bool Dead(Object o) => ReferenceEquals(o, null) || o.m_destroyed;
		public static bool operator ==(Object a, Object b)
		{
			bool an = Dead(a), bn = Dead(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Dead(o);

		// Copy of a non-GameObject asset (material, mesh, texture...).
		internal virtual Object CloneAsset()
		{
			Object o = (Object)MemberwiseClone();
			o.m_id = ++s_nextId;
			o.m_name = m_name + "(Clone)";
			return o;
		}

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!Dead(obj)) Engine.ScheduleDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (!Dead(obj)) Engine.DestroyNow(obj); }
		/// <summary>
		/// The allowDestroyingAssets flag is ignored in this stub, so any object is destroyed as if
		/// it were not an asset; Unity refuses to destroy an asset unless the flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }
		/// <summary>
		/// This does nothing in this stub; in Unity the object is moved out of the current scene so
		/// that it survives later scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object obj) { }

		public static Object Instantiate(Object original) => Engine.Instantiate(original, null, false, null, null);
		public static Object Instantiate(Object original, Transform parent) => Engine.Instantiate(original, parent, false, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Instantiate(original, null, false, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Instantiate(original, null, false, null, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Instantiate(original, parent, false, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Instantiate(original, null, false, position, rotation);

		public static Object FindObjectOfType(Type type) { foreach (Object o in Engine.FindObjects(type)) return o; return null; }
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object[] FindObjectsOfType(Type type) => Engine.FindObjects(type).ToArray();
		public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindObjects(typeof(T)).ConvertAll(o => (T)o).ToArray();
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_active = true;
		internal bool m_asset;
		string m_tag = "Untagged";
		public int layer { get; set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			m_name = name ?? "";
			m_transform = new Transform();
			m_transform.m_go = this;
			m_components.Add(m_transform);
			Engine.AddObject(this);
			foreach (Type t in components) AddComponent(t);
		}

		public GameObject gameObject => this;
		public Transform transform => m_transform;
		/// <summary>
		/// Any string is accepted as a tag here, and null becomes "Untagged". Unity raises an error
		/// for a tag that is not defined in the project.
		/// </summary>
		public string tag { get { return m_tag; } set { m_tag = value ?? "Untagged"; } }
		public bool CompareTag(string t) => m_tag == t;
		public bool activeSelf => m_active;
		public bool activeInHierarchy => m_active && (m_transform.m_parent == null || m_transform.m_parent.m_go.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (m_active == value) return;
			bool before = activeInHierarchy;
			m_active = value;
			if (before != activeInHierarchy) Engine.ActivationChanged(this, !before);
		}

		public Component AddComponent(Type type) => Engine.AddComponent(this, type, true);
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component GetComponent(Type type) { foreach (Component c in m_components) if (type.IsInstanceOfType(c)) return c; return null; }
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component[] GetComponents(Type type) => m_components.FindAll(c => type.IsInstanceOfType(c)).ToArray();
		public T[] GetComponents<T>() => m_components.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();

		internal void CollectInChildren(Type type, bool includeInactive, List<Component> into, bool firstOnly)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in m_components) if (type.IsInstanceOfType(c)) { into.Add(c); if (firstOnly) return; }
			foreach (Transform ch in m_transform.m_children.ToArray())
			{
				ch.m_go.CollectInChildren(type, includeInactive, into, firstOnly);
				if (firstOnly && into.Count > 0) return;
			}
		}
		public Component GetComponentInChildren(Type type, bool includeInactive = false) { var l = new List<Component>(); CollectInChildren(type, includeInactive, l, true); return l.Count > 0 ? l[0] : null; }
		public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { var l = new List<Component>(); CollectInChildren(type, includeInactive, l, false); return l.ToArray(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { var l = new List<Component>(); CollectInChildren(typeof(T), includeInactive, l, false); return l.ConvertAll(c => (T)(object)c).ToArray(); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); result.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		public void GetComponentsInChildren<T>(List<T> result) { GetComponentsInChildren(false, result); }
		public Component GetComponentInParent(Type type) { for (Transform t = m_transform; t != null; t = t.m_parent) { Component c = t.m_go.GetComponent(type); if (c != null) return c; } return null; }
		public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool got = activeInHierarchy && Engine.SendMessage(this, methodName, value, true);
			if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				string first = path.Split('/')[0];
				foreach (GameObject g in Engine.Objects)
					if (g.m_transform.m_parent == null && g.m_name == first && g.activeInHierarchy)
					{
						Transform t = path == first ? g.m_transform : g.m_transform.Find(path.Substring(first.Length + 1));
						if (t != null && t.m_go.activeInHierarchy) return t.m_go;
					}
				return null;
			}
			foreach (GameObject g in Engine.Objects) if (g.m_name == name && g.activeInHierarchy) return g;
			return null;
		}
		public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
		public static GameObject FindGameObjectWithTag(string tag) { foreach (GameObject g in Engine.Objects) if (g.m_tag == tag && g.activeInHierarchy) return g; return null; }
		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Objects.FindAll(g => g.m_tag == tag && g.activeInHierarchy).ToArray();
	}

	public class Component : Object
	{
		internal GameObject m_go;
		public GameObject gameObject => m_go;
		public Transform transform => m_go?.m_transform;
		internal virtual void OnActivated(bool active) { }
		public string tag { get { return m_go.tag; } set { m_go.tag = value; } }
		public bool CompareTag(string t) => m_go.CompareTag(t);
		public Component GetComponent(Type type) => m_go.GetComponent(type);
		public T GetComponent<T>() => m_go.GetComponent<T>();
		public Component[] GetComponents(Type type) => m_go.GetComponents(type);
		public T[] GetComponents<T>() => m_go.GetComponents<T>();
		public Component GetComponentInChildren(Type type, bool includeInactive = false) => m_go.GetComponentInChildren(type, includeInactive);
		public T GetComponentInChildren<T>(bool includeInactive = false) => m_go.GetComponentInChildren<T>(includeInactive);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => m_go.GetComponentsInChildren(type, includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_go.GetComponentsInChildren<T>(includeInactive);
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { m_go.GetComponentsInChildren(includeInactive, result); }
		public void GetComponentsInChildren<T>(List<T> result) { m_go.GetComponentsInChildren(result); }
		public Component GetComponentInParent(Type type) => m_go.GetComponentInParent(type);
		public T GetComponentInParent<T>() => m_go.GetComponentInParent<T>();
		public void SendMessage(string methodName) { m_go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_go.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_go.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_go.SendMessage(methodName, value, options); }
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
				if (this is MonoBehaviour mb) Engine.EnabledChanged(mb);
			}
		}
		public bool isActiveAndEnabled => m_enabled && m_go != null && m_go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_awoken, m_started, m_onEnabled;

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
		public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(this, c => c == routine); }
		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c.m_routine == routine); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Engine.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
		public bool IsInvoking() => Engine.IsInvoking(this, null);
		public bool IsInvoking(string methodName) => Engine.IsInvoking(this, methodName);
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float m_seconds; public WaitForSeconds(float seconds) { m_seconds = seconds; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal bool m_done;
		internal object m_wait;
		internal double m_until;
		internal int m_stepFrame;
		internal Coroutine m_inner;
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { internal readonly Type[] m_types; public RequireComponent(params Type[] types) { m_types = types; } }
}
