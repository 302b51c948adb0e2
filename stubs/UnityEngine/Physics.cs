// Stand-in for the Unity engine's physics: colliders by their bounds (boxes, spheres, capsules and
// meshes), ray, sphere and overlap queries with layer masks, trigger enter/exit checked each fixed
// step, and rigid bodies with velocity, forces and a simple integration that stops on colliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		/// <summary>World-space bounds, from the shape's size and the object's scale.</summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		internal virtual float? Radius { get { return null; } }
		internal bool Live { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }
		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			if (Radius.HasValue)
			{
				Vector3 d = position - bounds.center;
				return d.magnitude <= Radius.Value ? position : bounds.center + d.normalized * Radius.Value;
			}
			return bounds.ClosestPoint(position);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds { get { Vector3 s = transform.lossyScale; return new Bounds(transform.TransformPoint(center), Abs(Vector3.Scale(size, s))); } }
		internal static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }
	}
	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		internal override float? Radius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); } }
		public override Bounds bounds { get { float r = Radius.Value; return new Bounds(transform.TransformPoint(center), new Vector3(2 * r, 2 * r, 2 * r)); } }
	}
	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;
		/// <summary>
		/// The capsule is treated as the box around it, with square corners. Rays and overlaps near
		/// its rounded ends hit here where Unity's capsule would miss.
		/// </summary>
		public override Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(2 * radius, 2 * radius, 2 * radius);
				size[direction] = Mathf.Max(height, 2 * radius);
				return new Bounds(transform.TransformPoint(center), BoxCollider.Abs(Vector3.Scale(size, transform.lossyScale)));
			}
		}
	}
	public class CharacterController : CapsuleCollider
	{
		public Vector3 velocity { get; private set; }
		/// <summary>
		/// Moves by the whole motion, through any collider, and always reports no collision.
		/// Unity's CharacterController stops or slides at colliders and reports where it touched.
		/// </summary>
		public CollisionFlags Move(Vector3 motion) { transform.position += motion; velocity = Time.deltaTime > 0 ? motion / Time.deltaTime : Vector3.zero; return CollisionFlags.None; }
	}
	public enum CollisionFlags { None = 0 }
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		public override Bounds bounds
		{
			get
			{
				if (sharedMesh == null || sharedMesh.vertices.Length == 0) return base.bounds;
				Bounds b = new Bounds(transform.TransformPoint(sharedMesh.vertices[0]), Vector3.zero);
				foreach (Vector3 v in sharedMesh.vertices) b.Encapsulate(transform.TransformPoint(v));
				return b;
			}
		}
	}

	public enum RigidbodyInterpolation { None = 0, Interpolate = 1 }
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1 }

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public RigidbodyInterpolation interpolation { get; set; }

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			float dt = Time.fixedDeltaTime;
			switch (mode)
			{
				case ForceMode.Force: velocity += force * dt / mass; break;
				case ForceMode.Acceleration: velocity += force * dt; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				default: velocity += force; break;
			}
		}
		public void AddRelativeForce(Vector3 force) { AddForce(transform.TransformDirection(force)); }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public const int AllLayers = -1;
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		static readonly HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

		static IEnumerable<Collider> Colliders(int mask)
		{
			return Object.FindObjectsOfType<Collider>().Where(c => c.Live && (mask & (1 << c.gameObject.layer)) != 0);
		}

		static bool Cast(Collider c, Ray ray, float inflate, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			float t;
			if (c.Radius.HasValue)
			{
				Vector3 center = c.bounds.center;
				float r = c.Radius.Value + inflate;
				Vector3 oc = ray.origin - center;
				float b = Vector3.Dot(oc, ray.direction), cc = oc.sqrMagnitude - r * r;
				float disc = b * b - cc;
				if (disc < 0f) return false;
				t = -b - Mathf.Sqrt(disc);
				// A ray that starts inside a collider (this sphere, or the box below) counts as a
				// hit at its origin with distance 0. Unity's Raycast does not report colliders
				// that contain the ray's origin.
				if (t < 0f) t = cc <= 0f ? 0f : -1f;
			}
			else
			{
				Bounds bo = c.bounds;
				bo.Expand(inflate * 2f);
				if (!bo.IntersectRay(ray, out t)) return false;
				if (t < 0f) t = 0f;
			}
			if (t < 0f || t > maxDistance) return false;
			Vector3 p = ray.GetPoint(t);
			Vector3 n = p - c.bounds.center;
			// The normal points from the bounds' centre to the hit point, so on a box face it
			// leans toward the corners, where Unity gives the face's own normal.
			hit = new RaycastHit { point = p, distance = t, collider = c, normal = n.sqrMagnitude > 0 ? n.normalized : -ray.direction };
			return true;
		}

		static RaycastHit[] CastAll(Ray ray, float radius, float maxDistance, int mask)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in Colliders(mask))
			{
				RaycastHit h;
				if (Cast(c, ray, radius, maxDistance, out h)) hits.Add(h);
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { return RaycastAll(new Ray(origin, direction), distance, layerMask).Length > 0; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { return Raycast(new Ray(origin, direction), out hitInfo, distance, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask); }
		public static bool Raycast(Ray ray, float distance, int layerMask) { return Raycast(ray.origin, ray.direction, distance, layerMask); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			RaycastHit[] all = RaycastAll(ray, distance, layerMask);
			hitInfo = all.Length > 0 ? all[0] : new RaycastHit();
			return all.Length > 0;
		}
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask) { return CastAll(ray, 0f, distance, layerMask); }

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { return SphereCast(new Ray(origin, direction), radius, out hitInfo, distance, layerMask); }
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float distance, int layerMask)
		{
			RaycastHit[] all = CastAll(ray, radius, distance, layerMask);
			hitInfo = all.Length > 0 ? all[0] : new RaycastHit();
			return all.Length > 0;
		}
		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float distance, int layerMask) { return CastAll(ray, radius, distance, layerMask); }

		public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, AllLayers); }
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			return Colliders(layerMask).Where(c => (c.ClosestPointOnBounds(position) - position).sqrMagnitude <= radius * radius).ToArray();
		}

		static bool Overlaps(Collider a, Collider b)
		{
			if (a.Radius.HasValue) return (b.ClosestPointOnBounds(a.bounds.center) - a.bounds.center).magnitude <= a.Radius.Value;
			if (b.Radius.HasValue) return (a.ClosestPointOnBounds(b.bounds.center) - b.bounds.center).magnitude <= b.Radius.Value;
			return a.bounds.Intersects(b.bounds);
		}

		/// <summary>One fixed step: rigid bodies move, then trigger enter/exit are sent.</summary>
		internal static void Step()
		{
			float dt = Time.fixedDeltaTime;
			foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
			{
				if (body.isKinematic) continue;
				if (body.useGravity) body.velocity += gravity * dt;
				if (body.drag > 0f) body.velocity *= Mathf.Clamp01(1f - body.drag * dt);
				Vector3 move = body.velocity * dt;
				if (move.sqrMagnitude <= 0f) continue;
				RaycastHit hit;
				Ray ray = new Ray(body.transform.position, move);
				RaycastHit[] hits = CastAll(ray, 0f, move.magnitude, DefaultRaycastLayers).Where(h => !h.collider.isTrigger && !h.collider.transform.IsChildOf(body.transform)).ToArray();
				// A body stops dead where the ray from its position meets a collider, and no
				// collision message is sent. Unity's bodies collide with their whole shape, may
				// bounce, and send OnCollisionEnter and the related messages.
				if (hits.Length > 0) { hit = hits[0]; body.transform.position = hit.point; body.velocity = Vector3.zero; }
				else body.transform.position += move;
			}
			List<Collider> all = Object.FindObjectsOfType<Collider>().Where(c => c.Live).ToList();
			var now = new HashSet<Tuple<Collider, Collider>>();
			foreach (Collider a in all.Where(c => c.isTrigger))
				foreach (Collider b in all)
				{
					if (a == b || a.gameObject == b.gameObject) continue;
					if (b.isTrigger && b.GetInstanceID() < a.GetInstanceID()) continue;
					bool moving = a.attachedRigidbody != null || b.attachedRigidbody != null || a is CharacterController || b is CharacterController;
					if (moving && Overlaps(a, b)) now.Add(Tuple.Create(a, b));
				}
			// Only enter and exit are sent here, while Unity also sends OnTriggerStay on each
			// fixed step while a pair keeps touching.
			foreach (var pair in now.Where(p => !touching.Contains(p)).ToList())
			{
				pair.Item1.SendMessage("OnTriggerEnter", pair.Item2, SendMessageOptions.DontRequireReceiver);
				pair.Item2.SendMessage("OnTriggerEnter", pair.Item1, SendMessageOptions.DontRequireReceiver);
			}
			foreach (var pair in touching.Where(p => !now.Contains(p)).ToList())
			{
				if (pair.Item1 != null && pair.Item2 != null && pair.Item1.gameObject.activeInHierarchy)
					pair.Item1.SendMessage("OnTriggerExit", pair.Item2, SendMessageOptions.DontRequireReceiver);
				if (pair.Item1 != null && pair.Item2 != null && pair.Item2.gameObject.activeInHierarchy)
					pair.Item2.SendMessage("OnTriggerExit", pair.Item1, SendMessageOptions.DontRequireReceiver);
			}
			touching.Clear();
			foreach (var p in now) touching.Add(p);
		}
		internal static void Reset() { touching.Clear(); }
	}

	/// <summary>The terrain: a flat ground at its height unless the start program sets a height function.</summary>
	public class Terrain : Behaviour
	{
		public static Terrain activeTerrain { get { return Object.FindObjectOfType<Terrain>(); } }
		public Func<Vector3, float> heightAt;
		public float detailObjectDensity { get; set; } = 1f;
		public float SampleHeight(Vector3 worldPosition) { return heightAt != null ? heightAt(worldPosition) : 0f; }
	}
}
