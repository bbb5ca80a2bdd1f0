// Stand-in for the Unity engine's physics (UnityEngine), which no registry serves: plain rigid
// bodies, box colliders (each collider is its transform's unit cube), rays, overlaps and the
// trigger and collision messages, with only the members the project's scripts call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public float mass = 1;
		public Vector3 velocity, angularVelocity;
		public bool useGravity = true;
		Vector3 dv, dw;

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			AddForceAtPosition(force, transform.position, mode);
		}

		/// <summary>Kept until the physics step; a force off the centre turns the body too.</summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			Vector3 change = mode == ForceMode.Force ? force * Time.fixedDeltaTime / mass
				: mode == ForceMode.Acceleration ? force * Time.fixedDeltaTime
				: mode == ForceMode.Impulse ? force / mass : force;
			dv += change;
			// a unit cube's inertia, mass / 6 about each axis
			dw += Vector3.Cross(position - transform.position, change) * 6;
		}

		/// <summary>Pushes away from the explosion, falling off to zero at radius; straight up from the centre.</summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
		{
			Vector3 away = transform.position - explosionPosition;
			if (away.magnitude > explosionRadius) return;
			Vector3 dir = away.magnitude > 0 ? away.normalized : Vector3.up;
			AddForce(dir * explosionForce * (1 - away.magnitude / explosionRadius));
		}

		public Vector3 GetPointVelocity(Vector3 worldPoint)
		{
			return velocity + Vector3.Cross(angularVelocity, worldPoint - transform.position);
		}

		internal void Step()
		{
			velocity += dv + (useGravity ? Physics.gravity * Time.fixedDeltaTime : Vector3.zero);
			angularVelocity += dw;
			dv = dw = Vector3.zero;
			transform.position += velocity * Time.fixedDeltaTime;
			float angle = angularVelocity.magnitude * Time.fixedDeltaTime * Mathf.Rad2Deg;
			if (angle > 0) transform.rotation = Quaternion.AngleAxis(angle, angularVelocity) * transform.rotation;
		}
	}

	public class Collider : Component
	{
		public bool isTrigger;

		/// <summary>The world box around the transform's unit cube.</summary>
		public Bounds bounds
		{
			get
			{
				Vector3 min = Vector3.one * Mathf.Infinity, max = -min;
				for (int i = 0; i < 8; i++)
				{
					Vector3 p = transform.TransformPoint(new Vector3((i & 1) - 0.5f, (i >> 1 & 1) - 0.5f, (i >> 2) - 0.5f));
					for (int k = 0; k < 3; k++)
					{
						min[k] = Math.Min(min[k], p[k]);
						max[k] = Math.Max(max[k], p[k]);
					}
				}
				return new Bounds((min + max) / 2, max - min);
			}
		}

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (t.rigidbody != null) return t.rigidbody;
				return null;
			}
		}
	}

	/// <summary>
	/// A mesh collider here is the same unit box as every other collider; Unity tests collisions
	/// against the mesh itself.
	/// </summary>
	public class MeshCollider : Collider { }

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Vector2 textureCoord;
	}

	public class Collision
	{
		public GameObject gameObject;
		public Vector3 impactForceSum;
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0, -9.81f);
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		internal static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

		static Collider[] Colliders(int layerMask)
		{
			return PlayerLoop.Live().OfType<Collider>().Where(c => (layerMask & 1 << c.gameObject.layer) != 0).ToArray();
		}

		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, Mathf.Infinity, ~4); }

		/// <summary>The nearest box that the ray enters within distance; rays starting inside a box miss it.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
		{
			hit = new RaycastHit { distance = Mathf.Infinity };
			foreach (Collider c in Colliders(layerMask))
			{
				Transform t = c.transform;
				Vector3 o = t.InverseTransformPoint(ray.origin), d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
				float near = -Mathf.Infinity, far = Mathf.Infinity;
				Vector3 normal = Vector3.zero;
				for (int k = 0; k < 3 && near <= far; k++)
				{
					if (d[k] == 0)
					{
						if (Math.Abs(o[k]) > 0.5f) near = Mathf.Infinity;
						continue;
					}
					float t1 = (-0.5f - o[k]) / d[k], t2 = (0.5f - o[k]) / d[k];
					far = Math.Min(far, Math.Max(t1, t2));
					if (Math.Min(t1, t2) > near)
					{
						near = Math.Min(t1, t2);
						normal = Vector3.zero;
						normal[k] = -Math.Sign(d[k]);
					}
				}
				if (near > far || near < 0 || near > distance || near >= hit.distance) continue;
				Vector3 local = o + d * near;
				// textureCoord is taken from the box's local x and z for any collider here; Unity
				// fills it only for a hit on a MeshCollider and gives zero otherwise.
				hit = new RaycastHit
				{
					point = ray.GetPoint(near), normal = t.TransformDirection(normal), distance = near, collider = c,
					textureCoord = new Vector2(local.x + 0.5f, local.z + 0.5f)
				};
			}
			return hit.collider != null;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			return Colliders(layerMask).Where(c =>
			{
				Bounds b = c.bounds;
				Vector3 nearest = new Vector3(Mathf.Clamp(position.x, b.min.x, b.max.x), Mathf.Clamp(position.y, b.min.y, b.max.y), Mathf.Clamp(position.z, b.min.z, b.max.z));
				return Vector3.Distance(nearest, position) <= radius;
			}).ToArray();
		}

		/// <summary>Moves the bodies, then sends the trigger and collision messages of overlapping boxes.</summary>
		internal static void Step()
		{
			foreach (Rigidbody body in PlayerLoop.Live().OfType<Rigidbody>()) body.Step();
			Collider[] all = Colliders(~0);
			Bounds[] boxes = all.Select(c => c.bounds).ToArray();
			Rigidbody[] bodies = all.Select(c => c.attachedRigidbody).ToArray();
			var now = new HashSet<Tuple<Collider, Collider>>();
			for (int i = 0; i < all.Length; i++)
				for (int j = i + 1; j < all.Length; j++)
				{
					Collider a = all[i], b = all[j];
					Rigidbody ra = bodies[i], rb = bodies[j];
					if (ra == rb || !boxes[i].Intersects(boxes[j])) continue;
					var pair = Tuple.Create(a, b);
					now.Add(pair);
					bool fresh = !touching.Contains(pair);
					if (a.isTrigger || b.isTrigger)
					{
						if (fresh) Both(a, b, "OnTriggerEnter");
						Both(a, b, "OnTriggerStay");
					}
					else if (fresh)
					{
						Vector3 relative = (rb == null ? Vector3.zero : rb.velocity) - (ra == null ? Vector3.zero : ra.velocity);
						Tell(a, "OnCollisionEnter", new Collision { gameObject = rb != null ? rb.gameObject : b.gameObject, impactForceSum = relative });
						Tell(b, "OnCollisionEnter", new Collision { gameObject = ra != null ? ra.gameObject : a.gameObject, impactForceSum = -relative });
					}
				}
			foreach (var gone in touching.Where(p => !now.Contains(p) && p.Item1 != null && p.Item2 != null))
				if (gone.Item1.isTrigger || gone.Item2.isTrigger) Both(gone.Item1, gone.Item2, "OnTriggerExit");
			touching = now;
		}

		static void Both(Collider a, Collider b, string message)
		{
			Tell(a, message, b);
			Tell(b, message, a);
		}

		/// <summary>To the collider's object and to its rigidbody's object.</summary>
		static void Tell(Collider c, string message, object value)
		{
			c.gameObject.SendMessage(message, value);
			Rigidbody body = c.attachedRigidbody;
			if (body != null && body.gameObject != c.gameObject) body.gameObject.SendMessage(message, value);
		}
	}
}
