// Stand-in for the game engine's physics (UnityEngine), plain: rigidbodies fall under gravity and
// take forces; each step their sphere colliders are tested for overlap against the other colliders,
// and a beginning overlap calls OnCollisionEnter or OnTriggerEnter on both objects. No contact
// response.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force,
		Impulse
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		Vector3 _Force;
		Vector3 _Impulse;

		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (mode == ForceMode.Impulse)
				_Impulse += force;
			else
				_Force += force;
		}

		internal void Integrate(float dt)
		{
			velocity += _Force * dt + _Impulse + Physics.gravity * dt;
			_Force = _Impulse = Vector3.zero;
			transform.position += velocity * dt;
		}
	}

	public class Collider : Component
	{
		public bool isTrigger;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		internal bool Overlaps(Collider other)
		{
			Vector3 c = transform.position;
			if (other is SphereCollider s)
				return (s.transform.position - c).magnitude <= radius + s.radius;
			BoxCollider box = (BoxCollider)other;
			// Into the box's own axes, then the nearest point of the box.
			Vector3 local = Quaternion.Inverse(box.transform.rotation) * (c - box.transform.position) - box.center;
			Vector3 half = box.size / 2;
			Vector3 nearest = new Vector3(Math.Clamp(local.x, -half.x, half.x), Math.Clamp(local.y, -half.y, half.y), Math.Clamp(local.z, -half.z, half.z));
			return (local - nearest).magnitude <= radius;
		}
	}

	public class Collision
	{
		public GameObject gameObject;
		public Vector3 relativeVelocity;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static HashSet<(Collider, Collider)> _Touching = new HashSet<(Collider, Collider)>();

		internal static void Step(float dt)
		{
			List<Collider> colliders = new List<Collider>();
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach (GameObject go in Engine.SceneObjects())
				if (go.activeInHierarchy)
				{
					colliders.AddRange(go.GetComponents<Collider>());
					bodies.AddRange(go.GetComponents<Rigidbody>());
				}
			HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
			foreach (Rigidbody body in bodies)
			{
				body.Integrate(dt);
				foreach (SphereCollider mine in body.GetComponents<SphereCollider>())
					foreach (Collider other in colliders)
						if (other.gameObject != body.gameObject && mine.Overlaps(other))
						{
							touching.Add((mine, other));
							if (!_Touching.Contains((mine, other)))
								Begin(body, mine, other);
						}
			}
			_Touching = touching;
		}

		static void Begin(Rigidbody body, Collider mine, Collider other)
		{
			if (mine.isTrigger || other.isTrigger)
			{
				mine.gameObject.SendMessage("OnTriggerEnter", other);
				other.gameObject.SendMessage("OnTriggerEnter", mine);
				return;
			}
			Rigidbody otherBody = other.GetComponent<Rigidbody>();
			Vector3 relative = body.velocity - (otherBody != null ? otherBody.velocity : Vector3.zero);
			mine.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = other.gameObject, relativeVelocity = relative });
			other.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = mine.gameObject, relativeVelocity = -relative });
		}
	}
}
