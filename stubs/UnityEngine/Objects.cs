// Stand-in for the Unity engine (not available here): objects, components, the hierarchy and messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; }
		internal bool destroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => o != null;
		public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name;

		/// <summary>Removes the object (or component) at the end of the frame.</summary>
		public static void Destroy(Object obj) { if (obj != null) Engine.destroyQueue.Add(obj); }
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.persistent = true;
		}

		public static Object Instantiate(Object original) => Engine.Clone(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, position, rotation);
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool persistent, prefab;
		bool active = true;
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; internal set; }
		public GameObject gameObject => this;

		public GameObject() : this("New Game Object") { }
		/// <summary>A new object is a root of the scene; setting its parent moves it.</summary>
		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			Attach(transform);
			Engine.roots.Add(this);
		}

		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy) && !prefab;

		public void SetActive(bool value)
		{
			active = value;
			if (value && activeInHierarchy) Engine.AwakeTree(this);
		}

		internal void Attach(Component c) { c.gameObject = this; components.Add(c); }

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			if (c is Transform) return (T)(Component)transform;
			if (c is RectTransform r) { Engine.SwapTransform(this, r); return c; }
			if (c is EventSystems.UIBehaviour && !(transform is RectTransform)) Engine.SwapTransform(this, new RectTransform());
			Attach(c);
			if (activeInHierarchy && Engine.awakeDone) Engine.AwakeTree(this);
			return c;
		}

		public T GetComponent<T>() => (T)(object)components.FirstOrDefault(c => c is T && !c.destroyed);
		/// <summary>This object or its active children, depth first.</summary>
		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy) return default;
			T mine = GetComponent<T>();
			if (mine != null && !(mine is Object o && o == null)) return mine;
			foreach (Transform child in transform) {
				T found = child.gameObject.GetComponentInChildren<T>();
				if (found != null) return found;
			}
			return default;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			if (!includeInactive && !activeInHierarchy) return list.ToArray();
			list.AddRange(components.OfType<T>());
			foreach (Transform child in transform) list.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
			return list.ToArray();
		}

		public bool CompareTag(string t) => tag == t;

		/// <summary>Calls the method (private too) on every script of this object.</summary>
		public void SendMessage(string method, object value = null)
		{
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour m) Engine.Call(m, method, value);
		}
		public void BroadcastMessage(string method, object value = null)
		{
			if (!activeInHierarchy) return;
			SendMessage(method, value);
			foreach (Transform child in transform.children.ToArray()) child.gameObject.BroadcastMessage(method, value);
		}

		/// <summary>By name anywhere, or by an "A/B/C" path from a root; active objects only.</summary>
		public static GameObject Find(string name)
		{
			string[] path = name.Trim('/').Split('/');
			foreach (GameObject root in Engine.Scene()) {
				if (path.Length > 1) {
					if (root.name != path[0]) continue;
					Transform t = root.transform;
					for (int i = 1; i < path.Length && t != null; i++)
						t = t.children.FirstOrDefault(c => c.name == path[i] && c.gameObject.activeSelf);
					if (t != null) return t.gameObject;
				} else {
					GameObject found = Engine.Tree(root).FirstOrDefault(g => g.name == name);
					if (found != null) return found;
				}
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) => Engine.Scene().SelectMany(Engine.Tree).FirstOrDefault(g => g.tag == tag);
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public new string name { get => gameObject.name; set => gameObject.name = value; }
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
		public bool CompareTag(string t) => gameObject.CompareTag(t);
		public void SendMessage(string method, object value = null) => gameObject.SendMessage(method, value);
		public void BroadcastMessage(string method, object value = null) => gameObject.BroadcastMessage(method, value);
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class Coroutine
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal MonoBehaviour owner;
		internal object waiting;
		internal bool done, graceUsed;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
		public Coroutine StartCoroutine(string methodName) => Engine.StartCoroutine(this, (IEnumerator)Engine.Call(this, methodName, null));
		public void StopCoroutine(IEnumerator routine) => Engine.coroutines.Where(c => c.stack.Contains(routine)).ToList().ForEach(c => c.done = true);
		/// <summary>Calls the method after the given seconds of scaled time.</summary>
		public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
		public static void print(object message) => Debug.Log(message);
	}

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		internal Transform parentT;
		Vector3 localPos, scale = Vector3.one;
		Quaternion localRot = Quaternion.identity;

		public Transform parent
		{
			get => parentT;
			set => SetParent(value, true);
		}
		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			Vector3 world = position;
			Vector3 euler = eulerAngles;
			if (parentT != null) parentT.children.Remove(this); else Engine.roots.Remove(gameObject);
			parentT = p;
			if (p != null) p.children.Add(this); else Engine.roots.Add(gameObject);
			if (worldPositionStays) { position = world; eulerAngles = euler; }
			if (gameObject.activeInHierarchy && Engine.awakeDone) Engine.AwakeTree(gameObject);
		}
		public Transform root => parentT == null ? this : parentT.root;
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
		/// <summary>A child by name or "a/b" path, active or not.</summary>
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/')) {
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public Vector3 localPosition { get => localPos; set => localPos = value; }
		public Quaternion localRotation { get => localRot; set => localRot = value; }
		public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }
		public Vector3 localScale { get => scale; set => scale = value; }
		public Vector3 lossyScale
		{
			get {
				Vector3 p = parentT == null ? Vector3.one : parentT.lossyScale;
				return new Vector3(p.x * scale.x, p.y * scale.y, p.z * scale.z);
			}
		}
		public Quaternion rotation
		{
			get => parentT == null ? localRot : parentT.rotation * localRot;
			set => localRot = parentT == null ? value : Quaternion.Euler(value.eulerAngles - parentT.rotation.eulerAngles);
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

		/// <summary>A point of this object's space in the world: scaled, turned about z, moved.</summary>
		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale;
			float a = eulerAngles.z * Mathf.Deg2Rad, x = p.x * s.x, y = p.y * s.y;
			Vector3 o = position;
			return new Vector3(o.x + x * Mathf.Cos(a) - y * Mathf.Sin(a), o.y + x * Mathf.Sin(a) + y * Mathf.Cos(a), o.z + p.z * s.z);
		}
		public Vector3 position
		{
			get => parentT == null ? localPos : parentT.TransformPoint(localPos);
			set {
				if (parentT == null) { localPos = value; return; }
				Vector3 o = parentT.position, s = parentT.lossyScale;
				float a = -parentT.eulerAngles.z * Mathf.Deg2Rad, dx = value.x - o.x, dy = value.y - o.y;
				localPos = new Vector3((dx * Mathf.Cos(a) - dy * Mathf.Sin(a)) / s.x, (dx * Mathf.Sin(a) + dy * Mathf.Cos(a)) / s.y, (value.z - o.z) / s.z);
			}
		}

		internal void CopyFrom(Transform t)
		{
			localPos = t.localPos; localRot = t.localRot; scale = t.scale;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
		public Vector2 sizeDelta;
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)]
	public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}
}
