// Stand-in for Unity 4's Physics: the fixed-step simulation (rigidbodies, sphere overlaps, trigger and collision
// messages, simple separation with elastic bounce), gravity and CheckSphere.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = -5, AllLayers = -1;
		const float ContactMargin = 0.01f;

		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		static HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

		struct Body { public Collider c; public Rigidbody rb; public Vector3 p; public float r; }

		/// <summary>Called by the engine loop after each FixedUpdate.</summary>
		internal static void Step(float dt)
		{
			Rigidbody.All.RemoveAll(r => r == null);
			Collider.All.RemoveAll(c => c == null);
			foreach (Rigidbody rb in Rigidbody.All.ToArray())
				if (rb != null && rb.gameObject.activeInHierarchy) rb.Integrate(dt);

			List<Body> bodies = new List<Body>();
			foreach (Collider c in Collider.All)
				if (c.Live) bodies.Add(new Body { c = c, rb = c.attachedRigidbody, p = c.WorldCenter, r = c.WorldRadius });
			bodies.Sort((a, b) => (a.p.x - a.r).CompareTo(b.p.x - b.r));

			var now = new HashSet<(Collider, Collider)>();
			var entered = new List<(Body, Body)>();
			for (int i = 0; i < bodies.Count; i++)
			{
				Body a = bodies[i];
				for (int j = i + 1; j < bodies.Count && bodies[j].p.x - bodies[j].r <= a.p.x + a.r + ContactMargin; j++)
				{
					Body b = bodies[j];
					if (a.rb != null && ReferenceEquals(a.rb, b.rb)) continue;
					if (a.rb == null && b.rb == null) continue;
					bool trigger = a.c.isTrigger || b.c.isTrigger;
					if (!trigger && !Dynamic(a.rb) && !Dynamic(b.rb)) continue;
					var key = a.c.GetInstanceID() < b.c.GetInstanceID() ? (a.c, b.c) : (b.c, a.c);
					bool was = _touching.Contains(key);
					float d = (a.p - b.p).magnitude;
					if (d < a.r + b.r || was && d < a.r + b.r + ContactMargin)
					{
						now.Add(key);
						if (!was) entered.Add((a, b));
					}
				}
			}
			_touching = now;

			// Only the Enter messages are sent here, unlike Unity, which also sends OnTriggerStay,
			// OnTriggerExit, OnCollisionStay and OnCollisionExit.
			foreach (var (a, b) in entered)
			{
				if (!a.c.Live || !b.c.Live) continue;
				if (a.c.isTrigger || b.c.isTrigger)
				{
					Send(a.c, "OnTriggerEnter", b.c);
					if (b.c.Live) Send(b.c, "OnTriggerEnter", a.c);
				}
				else Collide(a.c, b.c);
			}
		}

		static bool Dynamic(Rigidbody rb) { return rb != null && !rb.isKinematic; }

		static void Send(Collider to, string message, object arg)
		{
			GameObject go = to.gameObject;
			Rigidbody rb = to.attachedRigidbody;
			go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			if (rb != null && rb.gameObject != go) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>Pushes the spheres apart (by inverse mass), bounces their velocities along the normal, then tells both.</summary>
		static void Collide(Collider a, Collider b)
		{
			Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
			Vector3 pa = a.WorldCenter, pb = b.WorldCenter, n = pb - pa;
			float d = n.magnitude, ia = Dynamic(ra) ? 1f / ra.mass : 0f, ib = Dynamic(rb) ? 1f / rb.mass : 0f;
			n = d > 1e-5f ? n / d : Vector3.up;
			Vector3 va = ra != null ? ra.velocity : Vector3.zero, vb = rb != null ? rb.velocity : Vector3.zero;
			Vector3 point = pa + n * (a.WorldRadius - (a.WorldRadius + b.WorldRadius - d) * 0.5f);
			float pen = a.WorldRadius + b.WorldRadius - d, approach = Vector3.Dot(vb - va, n);
			if (ia + ib > 0f)
			{
				if (pen > 0f)
				{
					if (ia > 0f) ra.transform.position -= n * (pen * ia / (ia + ib));
					if (ib > 0f) rb.transform.position += n * (pen * ib / (ia + ib));
				}
				if (approach < 0f)
				{
					// The impulse is a fully elastic bounce, whatever the colliders are, unlike
					// Unity, whose default physic material has zero bounciness, so bodies there
					// stop instead of rebounding.
					float j = -2f * approach / (ia + ib);
					if (ia > 0f) ra.velocity -= n * (j * ia);
					if (ib > 0f) rb.velocity += n * (j * ib);
				}
			}
			Send(a, "OnCollisionEnter", Hit(a, b, rb, point, -n, vb - va));
			if (b.Live) Send(b, "OnCollisionEnter", Hit(b, a, ra, point, n, va - vb));
		}

		static Collision Hit(Collider self, Collider other, Rigidbody otherBody, Vector3 point, Vector3 normal, Vector3 rel)
		{
			return new Collision
			{
				collider = other, rigidbody = otherBody, relativeVelocity = rel,
				contacts = new[] { new ContactPoint { point = point, normal = normal, thisCollider = self, otherCollider = other } }
			};
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
		{
			foreach (Collider c in Collider.All)
			{
				if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				float r = c.WorldRadius + radius;
				if ((c.WorldCenter - position).sqrMagnitude < r * r) return true;
			}
			return false;
		}
	}
}
