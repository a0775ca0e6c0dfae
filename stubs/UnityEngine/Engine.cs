// Stand-in for the Unity engine (not available here): the player loop that a host drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>What the host drives: scene builders, loading, frames, and a reset to an empty world.</summary>
	public static class Engine
	{
		public const float FrameTime = 1f / 60f;
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static bool awakeDone = true;
		static string pendingLoad;
		static float fixedClock;

		/// <summary>Where logs, opened URLs, shares and sounds go; the console unless set.</summary>
		public static Action<string> Output = Console.WriteLine;
		/// <summary>Exceptions thrown by scripts, as logged.</summary>
		public static readonly List<string> Errors = new List<string>();

		public static void RegisterScene(string name, Action build) => builders[name] = build;

		/// <summary>Loads a scene at once: the old scene's objects go, the builder makes the new one.</summary>
		public static void LoadScene(string name)
		{
			pendingLoad = null;
			foreach (GameObject g in roots.ToArray())
				if (!g.persistent) Remove(g);
			if (!builders.TryGetValue(name, out Action build)) {
				Debug.LogError("Scene '" + name + "' is not in the build");
				return;
			}
			Output("[scene] " + name);
			Application.loadedLevelName = name;
			awakeDone = false;
			build();
			awakeDone = true;
			foreach (GameObject g in roots.ToArray()) if (g.activeInHierarchy) AwakeTree(g);
		}
		internal static void RequestLoad(string name) => pendingLoad = name;

		/// <summary>Empties the world: no objects, timers, input, contacts; prefs read again.</summary>
		public static void Reset()
		{
			foreach (GameObject g in roots.ToArray()) Remove(g);
			roots.Clear(); destroyQueue.Clear(); coroutines.Clear(); invokes.Clear(); Errors.Clear();
			pendingLoad = null; fixedClock = 0; awakeDone = true;
			Time.Reset(); Input.Reset(); PlayerPrefs.Reload(); Physics2D.Reset(); Camera.visible.Clear();
			Application.Reset();
		}

		/// <summary>One frame of 1/60 s: Start, physics steps, Update, Invoke, coroutines, visibility, end of frame.</summary>
		public static void Frame()
		{
			Time.frameCount++;
			// Real time here moves on by exactly one frame length per call. In Unity,
			// realtimeSinceStartup follows the wall clock, however long the frame took.
			Time.realtimeSinceStartup += FrameTime;
			// Every frame lasts 1/60 s scaled by timeScale. Unity's deltaTime is instead the
			// measured length of the last frame.
			float dt = FrameTime * Time.timeScale;
			Time.deltaTime = dt;
			Time.time += dt;
			foreach (MonoBehaviour m in Live()) if (!m.started) { m.started = true; Start(m); }
			fixedClock += dt;
			while (Time.timeScale > 0 && fixedClock >= Time.fixedDeltaTime - 1e-5f) {
				fixedClock -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Time.fixedTime += Time.fixedDeltaTime;
				foreach (MonoBehaviour m in Live()) if (m.started) Call(m, "FixedUpdate", null);
				Physics2D.Step(Time.fixedDeltaTime);
				Time.deltaTime = dt;
			}
			foreach (MonoBehaviour m in Live()) if (m.started) Call(m, "Update", null);
			foreach (var inv in invokes.Where(i => i.at <= Time.time).ToList()) {
				invokes.Remove(inv);
				if (inv.owner != null) Call(inv.owner, inv.method, null);
			}
			Resume(false);
			Camera.UpdateVisibility();
			Resume(true);
			Input.EndFrame();
			FlushDestroy();
			if (pendingLoad != null) LoadScene(pendingLoad);
		}

		public static void Frames(int n) { for (int i = 0; i < n && !Application.quit; i++) Frame(); }

		/// <summary>Sends a message to every live script, as the engine does for OnApplicationPause.</summary>
		public static void SendToAll(string method, object value)
		{
			foreach (MonoBehaviour m in Live()) Call(m, method, value);
		}

		/// <summary>Every object of the scene, active or not.</summary>
		public static IEnumerable<GameObject> AllObjects() => roots.ToList().SelectMany(r => All(r));
		static IEnumerable<GameObject> All(GameObject g) => new[] { g }.Concat(g.transform.children.ToList().SelectMany(c => All(c.gameObject)));

		/// <summary>Marks an object as a prefab: kept out of the scene, copied by Instantiate.</summary>
		public static GameObject Prefab(GameObject g) { g.prefab = true; return g; }

		internal static IEnumerable<GameObject> Scene() => roots.Where(r => r.activeInHierarchy).ToList();
		internal static IEnumerable<GameObject> Tree(GameObject g) =>
			g.activeSelf ? new[] { g }.Concat(g.transform.children.ToList().SelectMany(c => Tree(c.gameObject))) : Enumerable.Empty<GameObject>();

		internal static List<MonoBehaviour> Live() =>
			Scene().SelectMany(Tree).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(m => m.enabled && m.awoken && !m.destroyed).ToList();

		static void Start(MonoBehaviour m)
		{
			if (Call(m, "Start", null) is IEnumerator routine) StartCoroutine(m, routine);
		}

		internal static void AwakeTree(GameObject g)
		{
			if (!awakeDone) return;
			foreach (GameObject o in Tree(g).ToList())
				foreach (MonoBehaviour m in o.components.OfType<MonoBehaviour>().ToList())
					if (!m.awoken && !m.destroyed) { m.awoken = true; Call(m, "Awake", null); }
		}

		/// <summary>Calls a script's method by name, private too; an exception is logged and ends that call only.</summary>
		internal static object Call(MonoBehaviour m, string name, object value)
		{
			Type t = m.GetType();
			if (!methods.TryGetValue((t, name), out MethodInfo mi)) {
				for (Type k = t; k != null && mi == null; k = k.BaseType)
					mi = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
				methods[(t, name)] = mi;
			}
			if (mi == null || m.destroyed) return null;
			try {
				ParameterInfo[] ps = mi.GetParameters();
				object arg = ps.Length == 1 && value == null && ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : value;
				if (ps.Length == 1 && ps[0].HasDefaultValue && value == null) arg = ps[0].DefaultValue;
				return mi.Invoke(m, ps.Length == 0 ? null : new[] { arg });
			} catch (TargetInvocationException e) {
				string msg = t.Name + "." + name + ": " + e.InnerException;
				Errors.Add(msg);
				Output("[exception] " + msg);
				return null;
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner };
			if (routine == null) { co.done = true; return co; }
			co.stack.Push(routine);
			Advance(co);
			if (!co.done) coroutines.Add(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			while (true) {
				if (co.stack.Count == 0) { co.done = true; return; }
				IEnumerator e = co.stack.Peek();
				bool moved;
				try { moved = e.MoveNext(); } catch (Exception ex) {
					string msg = co.owner.GetType().Name + " coroutine: " + ex;
					Errors.Add(msg);
					Output("[exception] " + msg);
					co.done = true;
					return;
				}
				if (!moved) { co.stack.Pop(); continue; }
				if (e.Current is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.waiting = e.Current;
				co.graceUsed = false;
				return;
			}
		}

		static void Resume(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToList()) {
				if (co.done || co.owner == null || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
				bool ready = co.waiting switch {
					WaitForEndOfFrame _ => endOfFrame,
					WWW w => !endOfFrame && w.Wait(ref co.graceUsed),
					Coroutine c => !endOfFrame && c.done,
					_ => !endOfFrame,
				};
				if (ready) Advance(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		static void FlushDestroy()
		{
			foreach (Object o in destroyQueue.ToList()) {
				if (o is GameObject g) Remove(g);
				else if (o is Component c && !(c is Transform)) { c.gameObject.components.Remove(c); c.destroyed = true; }
			}
			destroyQueue.Clear();
		}

		static void Remove(GameObject g)
		{
			if (g.transform.parentT != null) g.transform.parentT.children.Remove(g.transform); else roots.Remove(g);
			foreach (GameObject o in All(g).ToList()) {
				o.destroyed = true;
				foreach (Component c in o.components) c.destroyed = true;
			}
		}

		internal static void SwapTransform(GameObject g, RectTransform r)
		{
			Transform old = g.transform;
			r.CopyFrom(old);
			r.parentT = old.parentT;
			if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = r;
			foreach (Transform c in old.children) { c.parentT = r; r.children.Add(c); }
			g.components[g.components.IndexOf(old)] = r;
			r.gameObject = g;
			g.transform = r;
		}

		/// <summary>Copies an object with its children and components; references inside the copy point into it.</summary>
		internal static Object Clone(Object original, Vector3? pos, Quaternion? rot)
		{
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			bool wasDone = awakeDone;
			awakeDone = false;
			GameObject copy = CloneTree(src, map);
			copy.transform.position = pos ?? src.transform.position;
			copy.transform.rotation = rot ?? src.transform.rotation;
			foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
				Remap(pair.Value, map);
			awakeDone = wasDone;
			if (copy.activeInHierarchy) AwakeTree(copy);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var g = new GameObject(src.name) { tag = src.tag, layer = src.layer };
			g.SetActive(src.activeSelf);
			if (src.transform is RectTransform sr) { SwapTransform(g, new RectTransform()); ((RectTransform)g.transform).sizeDelta = sr.sizeDelta; }
			g.transform.CopyFrom(src.transform);
			map[src] = g;
			map[src.transform] = g.transform;
			foreach (Component c in src.components.Where(c => !(c is Transform))) {
				Component n;
				if (c is MonoBehaviour && c.GetType().Assembly != typeof(Engine).Assembly) {
					n = (Component)Activator.CreateInstance(c.GetType(), true);
					// Only public fields are copied into the new script. Unity's Instantiate also
					// copies private fields marked SerializeField and leaves out public fields of
					// types it cannot serialize.
					foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
						f.SetValue(n, f.GetValue(c));
					((Behaviour)n).enabled = ((Behaviour)c).enabled;
				} else {
					n = (Component)c.GetType().GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, null);
					n.destroyed = false;
					(n as Animator)?.Detach();
				}
				g.Attach(n);
				map[c] = n;
			}
			foreach (Transform child in src.transform.children) CloneTree(child.gameObject, map).transform.SetParent(g.transform, false);
			return g;
		}

		static void Remap(Object o, Dictionary<Object, Object> map)
		{
			for (Type t = o.GetType(); t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.GetValue(o) is Object v && map.TryGetValue(v, out Object n)) f.SetValue(o, n);
					else if (f.GetValue(o) is Object[] arr && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType())) {
						var copy = (Object[])arr.Clone();
						for (int i = 0; i < copy.Length; i++) if (copy[i] != null && map.TryGetValue(copy[i], out Object e)) copy[i] = e;
						f.SetValue(o, copy);
					}
				}
		}
	}

	public sealed class WaitForEndOfFrame { }
}
