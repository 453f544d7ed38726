// Stand-in of the Unity engine (plain, for running the game without Unity): rigid bodies as spheres moved by gravity, forces and drag, pushed out of boxes; triggers.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		public static bool CheckSphere(Vector3 position, float radius, int layerMask = -1) =>
			Colliders(Components()).Any(c => (layerMask & (1 << c.gameObject.layer)) != 0 && Vector3.Distance(c.ClosestPoint(position), position) <= radius);

		static List<Component> Components() => Host.LiveObjects().SelectMany(g => g.components).ToList();
		static List<Collider> Colliders(List<Component> components) => components.OfType<Collider>().Where(c => c.enabled).ToList();

		internal static void Step(float dt)
		{
			var components = Components();
			var colliders = Colliders(components);
			foreach (var body in components.OfType<Rigidbody>())
				if (body) body.Step(dt, colliders);
		}
	}

	public class Rigidbody : Component
	{
		public float mass = 1f;
		public float drag;
		public bool useGravity = true;
		public bool isKinematic;
		public Vector3 velocity;
		public Vector3 angularVelocity;
		Vector3 acceleration;
		readonly HashSet<Collider> inside = new HashSet<Collider>();

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			switch (mode)
			{
				case ForceMode.Force: acceleration += force / mass; break;
				case ForceMode.Acceleration: acceleration += force; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				default: velocity += force; break;
			}
		}

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
		{
			var d = transform.position - (explosionPosition - Vector3.up * upwardsModifier);
			float distance = d.magnitude;
			if (distance > explosionRadius) return;
			AddForce((distance < 1e-4f ? Vector3.up : d / distance) * explosionForce * (1f - distance / explosionRadius), mode);
		}

		internal void Step(float dt, List<Collider> colliders)
		{
			if (!isKinematic)
			{
				if (useGravity) velocity += Physics.gravity * dt;
				velocity += acceleration * dt;
				velocity *= 1f / (1f + drag * dt);
				transform.position += velocity * dt;
			}
			acceleration = Vector3.zero;

			var own = GetComponent<Collider>();
			var sphere = own as SphereCollider;
			var box = own as BoxCollider;
			float radius = sphere != null ? sphere.radius * transform.lossyScale.x : box != null ? 0.5f * Mathf.Min(box.size.x, Mathf.Min(box.size.y, box.size.z)) : 0f;
			var mine = gameObject.Tree().ToList();
			foreach (var c in colliders)
			{
				if (!c || mine.Contains(c.gameObject)) continue;
				var center = sphere != null ? transform.TransformPoint(sphere.center) : box != null ? transform.TransformPoint(box.center) : transform.position;
				var closest = c.ClosestPoint(center);
				var d = center - closest;
				float distance = d.magnitude;
				if (c.isTrigger)
				{
					if (distance > radius) inside.Remove(c);
					else if (inside.Add(c))
						foreach (var mb in gameObject.components.OfType<MonoBehaviour>().ToList()) Host.Send(mb, "OnTriggerEnter", c);
				}
				else if (!isKinematic && c is BoxCollider solid && distance < radius)
				{
					Vector3 normal;
					float push;
					if (distance > 1e-5f)
					{
						normal = d / distance;
						push = radius - distance;
					}
					else
					{
						solid.Exit(center, out normal, out float depth);
						push = depth + radius;
					}
					transform.position += normal * push;
					float into = Vector3.Dot(velocity, normal);
					if (into < 0f) velocity -= normal * into;
				}
			}
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public virtual Vector3 ClosestPoint(Vector3 position) => transform.position;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Vector3 ClosestPoint(Vector3 position)
		{
			var l = transform.InverseTransformPoint(position) - center;
			var c = new Vector3(Mathf.Clamp(l.x, -size.x / 2f, size.x / 2f), Mathf.Clamp(l.y, -size.y / 2f, size.y / 2f), Mathf.Clamp(l.z, -size.z / 2f, size.z / 2f));
			return c == l ? position : transform.TransformPoint(center + c);
		}

		// The nearest face's way out of the box for a point inside it, and how deep the point is.
		internal void Exit(Vector3 position, out Vector3 normal, out float depth)
		{
			var l = transform.InverseTransformPoint(position) - center;
			var s = transform.lossyScale;
			float[] pen = { (size.x / 2f - Mathf.Abs(l.x)) * s.x, (size.y / 2f - Mathf.Abs(l.y)) * s.y, (size.z / 2f - Mathf.Abs(l.z)) * s.z };
			int axis = pen[0] < pen[1] ? (pen[0] < pen[2] ? 0 : 2) : (pen[1] < pen[2] ? 1 : 2);
			var local = axis == 0 ? new Vector3(Mathf.Sign(l.x), 0f, 0f) : axis == 1 ? new Vector3(0f, Mathf.Sign(l.y), 0f) : new Vector3(0f, 0f, Mathf.Sign(l.z));
			normal = transform.rotation * local;
			depth = pen[axis];
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		public override Vector3 ClosestPoint(Vector3 position)
		{
			var c = transform.TransformPoint(center);
			var d = position - c;
			float r = radius * transform.lossyScale.x;
			return d.magnitude <= r ? position : c + d.normalized * r;
		}
	}
}
