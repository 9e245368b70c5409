// Stand-in for Unity 4's Collider, SphereCollider and BoxCollider: every collider counts as a sphere in world space
// (a box as the sphere around it), scaled by the largest component of the transform's lossy scale.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		internal static readonly List<Collider> All = new List<Collider>();

		public bool enabled = true, isTrigger;

		internal override void OnEngineAdded() { All.Add(this); }
		internal override void OnEngineRemoved() { All.Remove(this); }

		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		internal virtual float LocalRadius { get { return 0.5f; } }

		internal Vector3 WorldCenter { get { return transform.TransformPoint(LocalCenter); } }
		internal float WorldRadius
		{
			get { Vector3 s = transform.lossyScale; return LocalRadius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
		}

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody r = t.GetComponent<Rigidbody>();
					if (r != null) return r;
				}
				return null;
			}
		}

		public Bounds bounds { get { float r = WorldRadius * 2f; return new Bounds(WorldCenter, new Vector3(r, r, r)); } }

		/// <summary>Takes part in physics: enabled, on an active object, its rigidbody detecting collisions.</summary>
		internal bool Live
		{
			get
			{
				if (this == null || !enabled || !gameObject.activeInHierarchy) return false;
				Rigidbody r = attachedRigidbody;
				return r == null || r.detectCollisions;
			}
		}
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		public Vector3 center;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override float LocalRadius { get { return radius; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one, center;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override float LocalRadius { get { return size.magnitude * 0.5f; } }
	}
}
