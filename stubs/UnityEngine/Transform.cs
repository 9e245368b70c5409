// Stand-in for Unity 4's Transform: local position/rotation/scale under a parent, world values derived from them,
// the point and direction conversions, LookAt/Translate/Rotate, and the children list.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		internal Transform p;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 _lp, _ls = Vector3.one;
		Quaternion _lr = Quaternion.identity;

		internal Transform() { }

		public Vector3 localPosition { get { return _lp; } set { _lp = value; } }
		public Quaternion localRotation { get { return _lr; } set { _lr = value; } }
		public Vector3 localScale { get { return _ls; } set { _ls = value; } }

		public Vector3 position
		{
			get { return p is null ? _lp : p.TransformPoint(_lp); }
			set { _lp = p is null ? value : p.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return p is null ? _lr : p.rotation * _lr; }
			set { _lr = p is null ? value : Quaternion.Inverse(p.rotation) * value; }
		}

		public Vector3 lossyScale { get { return p is null ? _ls : Vector3.Scale(p.lossyScale, _ls); } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return _lr.eulerAngles; } set { _lr = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Transform parent
		{
			get { return p; }
			set
			{
				Transform np = value == null ? null : value;
				if (ReferenceEquals(np, p)) return;
				bool was = go.activeInHierarchy;
				Vector3 wp = position, ws = lossyScale;
				Quaternion wr = rotation;
				Link(np);
				position = wp;
				rotation = wr;
				_ls = np is null ? ws : Div(ws, np.lossyScale);
				if (was != go.activeInHierarchy) Engine.SetActiveTree(go, !was);
			}
		}

		internal void Link(Transform np)
		{
			if (!(p is null)) p.children.Remove(this);
			p = np;
			if (!(np is null)) np.children.Add(this);
		}

		public Transform root { get { return p is null ? this : p.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
				if ((t = t.children.Find(c => c.go.name == part)) is null) return null;
			return t;
		}

		static float D(float a, float b) { return b == 0f ? 0f : a / b; }
		static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(D(a.x, b.x), D(a.y, b.y), D(a.z, b.z)); }

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 v = _lr * Vector3.Scale(_ls, position) + _lp;
			return p is null ? v : p.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			if (!(p is null)) position = p.InverseTransformPoint(position);
			return Div(Quaternion.Inverse(_lr) * (position - _lp), _ls);
		}

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
		public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }

		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
		}

		public void Translate(Vector3 translation, Space relativeTo = Space.Self)
		{
			position += relativeTo == Space.World ? translation : TransformDirection(translation);
		}

		public void Translate(float x, float y, float z, Space relativeTo = Space.Self) { Translate(new Vector3(x, y, z), relativeTo); }

		public void Rotate(Vector3 eulerAngles, Space relativeTo = Space.Self)
		{
			Quaternion q = Quaternion.Euler(eulerAngles);
			if (relativeTo == Space.Self) _lr = _lr * q; else rotation = q * rotation;
		}

		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }
	}
}
