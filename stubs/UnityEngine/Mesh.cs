// Stand-in for Unity 4's Mesh and MeshFilter: vertex data kept as given (arrays copied in and out as Unity does),
// bounds and normals computed from it.
using System;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0], _normals = new Vector3[0];
		Vector2[] _uv = new Vector2[0], _uv2 = new Vector2[0];
		Color[] _colors = new Color[0];
		int[] _triangles = new int[0];

		public Vector3[] vertices { get { return Copy(_vertices); } set { _vertices = Copy(value); } }
		public Vector3[] normals { get { return Copy(_normals); } set { _normals = Copy(value); } }
		public Vector2[] uv { get { return Copy(_uv); } set { _uv = Copy(value); } }
		public Vector2[] uv2 { get { return Copy(_uv2); } set { _uv2 = Copy(value); } }
		public Color[] colors { get { return Copy(_colors); } set { _colors = Copy(value); } }
		/// <summary>Setting the triangles recalculates the bounds, as in Unity.</summary>
		public int[] triangles { get { return Copy(_triangles); } set { _triangles = Copy(value); RecalculateBounds(); } }
		public int vertexCount { get { return _vertices.Length; } }
		public Bounds bounds { get; set; }

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

		public void Clear()
		{
			_vertices = new Vector3[0]; _normals = new Vector3[0]; _uv = new Vector2[0]; _uv2 = new Vector2[0];
			_colors = new Color[0]; _triangles = new int[0]; bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (_vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(_vertices[0], Vector3.zero);
			foreach (Vector3 v in _vertices) b.Encapsulate(v);
			bounds = b;
		}

		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[_vertices.Length];
			for (int i = 0; i + 2 < _triangles.Length; i += 3)
			{
				int a = _triangles[i], b = _triangles[i + 1], c = _triangles[i + 2];
				Vector3 f = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
				n[a] += f; n[b] += f; n[c] += f;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			_normals = n;
		}

		public void MarkDynamic() { }

		internal Mesh Clone()
		{
			return new Mesh
			{
				name = name, _vertices = Copy(_vertices), _normals = Copy(_normals), _uv = Copy(_uv), _uv2 = Copy(_uv2),
				_colors = Copy(_colors), _triangles = Copy(_triangles), bounds = bounds
			};
		}
	}

	public class MeshFilter : Component
	{
		[SerializeField] Mesh _shared;
		[NonSerialized] Mesh _own;

		public Mesh sharedMesh { get { return _shared; } set { _shared = value; } }

		/// <summary>This filter's own mesh: a copy of the shared one made on first use, or a new empty mesh.</summary>
		public Mesh mesh
		{
			get
			{
				if (_own == null || !ReferenceEquals(_own, _shared))
					_shared = _own = _shared != null ? _shared.Clone() : new Mesh();
				return _own;
			}
			set { _shared = _own = value; }
		}
	}
}
