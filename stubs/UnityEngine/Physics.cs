/*** Stand-in for Unity (UnityEngine): bodies, colliders as axis-aligned boxes, contacts and queries; no gravity, no pushing apart ***/
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float drag;
		public bool isKinematic;
		public RigidbodyConstraints constraints;
		internal Vector3 force;

		public void AddForce(Vector3 force) { this.force += force; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		internal bool Live { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		/*** the box around the turned box ***/
		public override Bounds bounds
		{
			get
			{
				Quaternion r = transform.rotation;
				// Scale is left out here, unlike Unity, whose collider bounds grow with the
				// transform's scale.
				Vector3 ax = r * new Vector3(size.x / 2, 0, 0), ay = r * new Vector3(0, size.y / 2, 0), az = r * new Vector3(0, 0, size.z / 2);
				Vector3 extents = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
				return new Bounds(transform.TransformPoint(center), extents * 2);
			}
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		/// <summary>
		/// The radius is not scaled here either, unlike Unity.
		/// </summary>
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.one * radius * 2); } }
	}

	public struct LayerMask
	{
		public int value;
	}

	public struct RaycastHit
	{
		public Transform transform;
		public Vector3 point, normal;
	}

	public class Collision
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);	// all but "Ignore Raycast"
		const float contactOffset = 0.01f;
		static HashSet<Tuple<Collider, Collider>> contacts = new HashSet<Tuple<Collider, Collider>>();

		static List<Collider> Colliders(int layerMask)
		{
			return Engine.All<Collider>().Where(c => c.Live && (layerMask & (1 << c.gameObject.layer)) != 0).ToList();
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance); }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) { return Raycast(start, end - start, out hitInfo, Vector3.Distance(start, end)); }

		/*** the nearest box that the ray enters; a box that holds the origin is not hit ***/
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			// Every collider is tested as its axis-aligned bounds box, so spheres and turned boxes
			// are hit at that box and not at their true shape as in Unity.
			hitInfo = new RaycastHit();
			Vector3 d = direction.normalized;
			float nearest = maxDistance;
			bool found = false;
			foreach (Collider c in Colliders(layerMask))
			{
				Bounds b = c.bounds;
				float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
				Vector3 normal = Vector3.zero;
				for (int k = 0; k < 3 && enter <= exit; k++)
				{
					if (Math.Abs(d[k]) < 1e-7f)
					{
						if (origin[k] < b.min[k] || origin[k] > b.max[k])
							exit = float.NegativeInfinity;
						continue;
					}
					float t1 = (b.min[k] - origin[k]) / d[k], t2 = (b.max[k] - origin[k]) / d[k];
					if (Math.Min(t1, t2) > enter)
					{
						enter = Math.Min(t1, t2);
						normal = Vector3.zero;
						normal[k] = -Math.Sign(d[k]);
					}
					exit = Math.Min(exit, Math.Max(t1, t2));
				}
				if (enter <= exit && enter > 0 && enter <= nearest)
				{
					nearest = enter;
					found = true;
					hitInfo.transform = c.transform;
					hitInfo.point = origin + d * enter;
					hitInfo.normal = normal;
				}
			}
			return found;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			// Distance is measured to the bounds box here, not to the real shape as in Unity.
			return Colliders(layerMask).Where(c =>
			{
				Bounds b = c.bounds;
				Vector3 closest = new Vector3(Math.Max(b.min.x, Math.Min(position.x, b.max.x)), Math.Max(b.min.y, Math.Min(position.y, b.max.y)), Math.Max(b.min.z, Math.Min(position.z, b.max.z)));
				return Vector3.Distance(closest, position) <= radius;
			}).ToArray();
		}

		static bool Touching(Bounds a, Bounds b)
		{
			for (int k = 0; k < 3; k++)
				if (Math.Abs(a.center[k] - b.center[k]) > a.extents[k] + b.extents[k] + contactOffset)
					return false;
			return true;
		}

		/*** moves the bodies by their velocity, then tells the colliders that start or stop touching ***/
		internal static void Step()
		{
			float dt = Time.fixedDeltaTime;
			foreach (Rigidbody body in Engine.All<Rigidbody>().Where(b => b.gameObject.activeInHierarchy))
			{
				if (body.isKinematic)
					continue;
				// Force adds as if the mass were 1, since no mass is kept, while Unity divides it
				// by the body's mass.
				body.velocity = (body.velocity + body.force * dt) * Math.Max(0f, 1f - body.drag * dt);
				body.force = Vector3.zero;
				for (int k = 0; k < 3; k++)
					if (((int)body.constraints & (2 << k)) != 0)
						body.velocity[k] = 0;
				body.transform.position += body.velocity * dt;
			}

			List<Collider> all = Colliders(-1);
			List<Bounds> bounds = all.Select(c => c.bounds).ToList();
			var touching = new HashSet<Tuple<Collider, Collider>>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
					if (all[i].gameObject != all[j].gameObject && (all[i].rigidbody || all[j].rigidbody) && Touching(bounds[i], bounds[j]))
						touching.Add(all[i].id < all[j].id ? Tuple.Create(all[i], all[j]) : Tuple.Create(all[j], all[i]));

			foreach (var pair in touching.Where(p => !contacts.Contains(p)).ToList())
				Tell(pair, "Enter");
			foreach (var pair in contacts.Where(p => !touching.Contains(p) && p.Item1.Live && p.Item2.Live).ToList())
				Tell(pair, "Exit");
			contacts = touching;
		}

		static void Tell(Tuple<Collider, Collider> pair, string phase)
		{
			bool trigger = pair.Item1.isTrigger || pair.Item2.isTrigger;
			// No OnTriggerExit is sent here and no Stay message at all, while Unity sends both.
			if (trigger && phase == "Exit")
				return;
			Engine.Broadcast(pair.Item1.gameObject, "On" + (trigger ? "Trigger" : "Collision") + phase, trigger ? (object)pair.Item2 : new Collision { gameObject = pair.Item2.gameObject });
			Engine.Broadcast(pair.Item2.gameObject, "On" + (trigger ? "Trigger" : "Collision") + phase, trigger ? (object)pair.Item1 : new Collision { gameObject = pair.Item1.gameObject });
		}

		internal static void Clear() { contacts.Clear(); }
	}
}
