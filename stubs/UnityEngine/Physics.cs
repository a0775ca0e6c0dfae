// Stand-in for the Unity engine (not available here): plain 2D physics with axis-aligned boxes, and the camera's view.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode2D { Force, Impulse }

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		/// <summary>Degrees per second about z.</summary>
		public float angularVelocity;
		public bool isKinematic;
		public float gravityScale = 1f;
		public float mass = 1f;
		public float inertia = 1f;

		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
			velocity += force / mass * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);
		public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force) =>
			angularVelocity += torque / inertia * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime) * 180f / Mathf.PI;
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		internal virtual Vector2 Size => Vector2.zero;
		public Rigidbody2D attachedRigidbody
		{
			get {
				for (Transform t = transform; t != null; t = t.parent)
					if (t.gameObject.GetComponent<Rigidbody2D>() is Rigidbody2D b) return b;
				return null;
			}
		}
		/// <summary>World centre and half size: the offset follows the object's position, z rotation and scale.</summary>
		internal (Vector2 c, Vector2 h) Box()
		{
			Vector3 s = transform.lossyScale;
			return (transform.TransformPoint(offset), new Vector2(Math.Abs(Size.x * s.x), Math.Abs(Size.y * s.y)) / 2);
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		internal override Vector2 Size => size;
	}

	/// <summary>Treated as its bounding square.</summary>
	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal override Vector2 Size => new Vector2(radius * 2, radius * 2);
	}

	public class Collision2D
	{
		public Collider2D collider { get; internal set; }
		public GameObject gameObject => collider.gameObject;
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point;
		public float distance;
	}

	public static class LayerMask
	{
		/// <summary>Unity's built-in layers; the host adds its own by index.</summary>
		public static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Terrain2D" };
		public static int NameToLayer(string name) => Array.IndexOf(Names, name);
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0, -9.81f);
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
		const float Touch = 0.01f;

		internal static void Reset() => touching.Clear();

		static List<Collider2D> Colliders() =>
			Engine.Scene().SelectMany(Engine.Tree).SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();

		/// <summary>One step: gravity, motion and turning, push-out from static solids, then contact messages.</summary>
		internal static void Step(float dt)
		{
			List<Collider2D> all = Colliders();
			var bodies = all.Select(c => c.attachedRigidbody).Where(b => b != null).Distinct().ToList();
			foreach (Rigidbody2D b in bodies) {
				if (!b.isKinematic) b.velocity += gravity * b.gravityScale * dt;
				b.transform.position += (Vector3)(b.velocity * dt);
				Vector3 e = b.transform.eulerAngles;
				b.transform.eulerAngles = new Vector3(e.x, e.y, e.z + b.angularVelocity * dt);
			}
			var statics = all.Where(c => !c.isTrigger && c.attachedRigidbody == null).ToList();
			foreach (Rigidbody2D b in bodies.Where(b => !b.isKinematic))
				foreach (Collider2D c in all.Where(c => !c.isTrigger && c.attachedRigidbody == b))
					foreach (Collider2D s in statics) PushOut(b, c, s);

			var now = new HashSet<(Collider2D, Collider2D)>();
			Rigidbody2D[] rb = all.Select(c => c.attachedRigidbody).ToArray();
			var box = all.Select(c => c.Box()).ToArray();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++) {
					Collider2D a = all[i], c = all[j];
					if ((rb[i] is null && rb[j] is null) || ReferenceEquals(rb[i], rb[j]) || !Overlap(box[i], box[j])) continue;
					now.Add((a, c));
					Contact(a, c, touching.Contains((a, c)) ? "Stay" : "Enter");
				}
			foreach (var pair in touching.Where(p => !now.Contains(p) && p.Item1 != null && p.Item2 != null))
				Contact(pair.Item1, pair.Item2, "Exit");
			touching = now;
		}

		static bool Overlap((Vector2 c, Vector2 h) a, (Vector2 c, Vector2 h) b)
		{
			var (ca, ha) = a;
			var (cb, hb) = b;
			return Math.Abs(ca.x - cb.x) < ha.x + hb.x + Touch && Math.Abs(ca.y - cb.y) < ha.y + hb.y + Touch;
		}

		static void PushOut(Rigidbody2D body, Collider2D mine, Collider2D solid)
		{
			var (cm, hm) = mine.Box();
			var (cs, hs) = solid.Box();
			float px = hm.x + hs.x - Math.Abs(cm.x - cs.x), py = hm.y + hs.y - Math.Abs(cm.y - cs.y);
			if (px <= 0 || py <= 0) return;
			if (py <= px) {
				float dir = cm.y >= cs.y ? 1 : -1;
				body.transform.position += new Vector3(0, py * dir, 0);
				if (body.velocity.y * dir < 0) body.velocity.y = 0;
				if (dir > 0) body.angularVelocity *= 0.8f;	// the ground's friction slows a spin
			} else {
				float dir = cm.x >= cs.x ? 1 : -1;
				body.transform.position += new Vector3(px * dir, 0, 0);
				if (body.velocity.x * dir < 0) body.velocity.x = 0;
			}
		}

		static void Contact(Collider2D a, Collider2D b, string phase)
		{
			if (a.isTrigger || b.isTrigger) {
				a.gameObject.SendMessage("OnTrigger" + phase + "2D", b);
				b.gameObject.SendMessage("OnTrigger" + phase + "2D", a);
			} else {
				a.gameObject.SendMessage("OnCollision" + phase + "2D", new Collision2D { collider = b });
				b.gameObject.SendMessage("OnCollision" + phase + "2D", new Collision2D { collider = a });
			}
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = -1) =>
			CircleCast(origin, 0, direction, distance, layerMask);

		/// <summary>The nearest collider on the mask's layers that the moving circle (as its square) meets.</summary>
		public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity, int layerMask = -1)
		{
			Vector2 d = direction.normalized;
			var best = new RaycastHit2D { distance = float.MaxValue };
			foreach (Collider2D c in Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0)) {
				var (cc, h) = c.Box();
				h += new Vector2(radius, radius);
				float tmin = 0, tmax = distance;
				if (!Slab(origin.x, d.x, cc.x - h.x, cc.x + h.x, ref tmin, ref tmax) || !Slab(origin.y, d.y, cc.y - h.y, cc.y + h.y, ref tmin, ref tmax)) continue;
				if (tmin < best.distance) best = new RaycastHit2D { collider = c, distance = tmin, point = origin + d * tmin - Face(origin + d * tmin, cc, h, radius) };
			}
			return best.collider == null ? new RaycastHit2D() : best;
		}

		static bool Slab(float o, float d, float min, float max, ref float tmin, ref float tmax)
		{
			if (Math.Abs(d) < 1e-8f) return o >= min && o <= max;
			float t1 = (min - o) / d, t2 = (max - o) / d;
			tmin = Math.Max(tmin, Math.Min(t1, t2));
			tmax = Math.Min(tmax, Math.Max(t1, t2));
			return tmin <= tmax;
		}

		// The circle's centre touches the grown box; the contact point lies radius further, on the box.
		static Vector2 Face(Vector2 p, Vector2 c, Vector2 h, float r)
		{
			float dx = Math.Abs(Math.Abs(p.x - c.x) - h.x), dy = Math.Abs(Math.Abs(p.y - c.y) - h.y);
			return dy <= dx ? new Vector2(0, Math.Sign(p.y - c.y) * r) : new Vector2(Math.Sign(p.x - c.x) * r, 0);
		}
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public float aspect = 16f / 9f;
		internal static readonly HashSet<GameObject> visible = new HashSet<GameObject>();

		public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / (2 * orthographicSize * aspect) + 0.5f, (p.y - c.y) / (2 * orthographicSize) + 0.5f, p.z - c.z);
		}

		/// <summary>Sends OnBecameVisible / OnBecameInvisible to objects whose position entered or left the view.</summary>
		internal static void UpdateVisibility()
		{
			Camera cam = main;
			if (cam == null) return;
			foreach (GameObject g in Engine.Scene().SelectMany(Engine.Tree).ToList()) {
				Vector3 v = cam.WorldToViewportPoint(g.transform.position);
				bool inView = v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1;
				if (inView && visible.Add(g)) g.SendMessage("OnBecameVisible");
				else if (!inView && visible.Remove(g)) g.SendMessage("OnBecameInvisible");
			}
			visible.RemoveWhere(g => g == null);
		}
	}

	/// <summary>No clips: keeps the parameters the scripts set.</summary>
	public class Animator : Behaviour
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		public float speed = 1f;
		internal void Detach() => parameters = new Dictionary<string, object>(parameters);
		public void SetBool(string name, bool v) => parameters[name] = v;
		public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
		public void SetFloat(string name, float v) => parameters[name] = v;
		public float GetFloat(string name) => parameters.TryGetValue(name, out object v) && v is float f ? f : 0f;
		/// <summary>A trigger stays set until a clip would consume it; there are no clips.</summary>
		public void SetTrigger(string name) => parameters[name] = true;
	}

	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	/// <summary>No sound device: prints the clip it is asked to play.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public void Play() { Engine.Output("[sound] " + clip?.name + (loop ? " (loop)" : "")); }
		public void PlayOneShot(AudioClip c) { Engine.Output("[sound] " + c?.name); }
	}

	public class Sprite : Object
	{
		public Sprite(string name) { this.name = name; }
	}
}
