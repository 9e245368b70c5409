// Stand-in for Unity 4's Rigidbody: velocity, drag, mass and forces, integrated by Physics.Step in the fixed step.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public class Rigidbody : Component
	{
		internal static readonly List<Rigidbody> All = new List<Rigidbody>();

		public Vector3 velocity, angularVelocity;
		public float mass = 1f, drag, angularDrag = 0.05f, maxAngularVelocity = 7f;
		public bool useGravity = true, isKinematic, detectCollisions = true;

		[NonSerialized] Vector3 _acc, _dv, _angAcc, _dw;
		[NonSerialized] Vector3? _movePos;
		[NonSerialized] Quaternion? _moveRot;

		internal override void OnEngineAdded() { All.Add(this); }
		internal override void OnEngineRemoved() { All.Remove(this); }

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void MovePosition(Vector3 p) { _movePos = p; }
		public void MoveRotation(Quaternion r) { _moveRot = r; }

		public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force) { Add(ref _acc, ref _dv, f, mode); }
		public void AddRelativeForce(Vector3 f, ForceMode mode = ForceMode.Force) { AddForce(transform.rotation * f, mode); }
		public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force) { Add(ref _angAcc, ref _dw, t, mode); }

		// The inertia of every body is taken as its mass.
		void Add(ref Vector3 acc, ref Vector3 dv, Vector3 v, ForceMode mode)
		{
			if (isKinematic) return;
			switch (mode)
			{
				case ForceMode.Force: acc += v / mass; break;
				case ForceMode.Acceleration: acc += v; break;
				case ForceMode.Impulse: dv += v / mass; break;
				default: dv += v; break;
			}
		}

		internal void Integrate(float dt)
		{
			if (_movePos.HasValue) { transform.position = _movePos.Value; _movePos = null; }
			if (_moveRot.HasValue) { transform.rotation = _moveRot.Value; _moveRot = null; }
			if (isKinematic) { _acc = _dv = _angAcc = _dw = Vector3.zero; return; }
			velocity += (_acc + (useGravity ? Physics.gravity : Vector3.zero)) * dt + _dv;
			velocity *= Math.Max(0f, 1f - dt * drag);
			angularVelocity += _angAcc * dt + _dw;
			angularVelocity *= Math.Max(0f, 1f - dt * angularDrag);
			angularVelocity = Vector3.ClampMagnitude(angularVelocity, maxAngularVelocity);
			_acc = _dv = _angAcc = _dw = Vector3.zero;
			if (velocity != Vector3.zero) transform.position += velocity * dt;
			float w = angularVelocity.magnitude;
			if (w > 0f) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
		}
	}
}
