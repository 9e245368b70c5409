// Stand-in for Unity 4's Renderer and its kinds (MeshRenderer, SkinnedMeshRenderer, TrailRenderer,
// ParticleSystemRenderer, ParticleRenderer): they keep their settings and draw nothing; bounds come from the
// transform and, when there is one, the mesh.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		[SerializeField] Material _shared;
		[System.NonSerialized] Material _instance;

		public Material sharedMaterial { get { return _shared; } set { _shared = value; } }

		/// <summary>This renderer's own copy of its shared material, made on first use.</summary>
		public Material material
		{
			get
			{
				if (_shared != null && (_instance == null || !ReferenceEquals(_instance, _shared)))
					_shared = _instance = new Material(_shared) { name = _shared.name + " (Instance)" };
				return _shared;
			}
			set { _shared = value; }
		}

		internal virtual Mesh LocalMesh
		{
			get { MeshFilter f = GetComponent<MeshFilter>(); return f != null ? f.sharedMesh : null; }
		}

		public Bounds bounds
		{
			get
			{
				Mesh m = LocalMesh;
				Bounds local = m != null ? m.bounds : new Bounds(Vector3.zero, Vector3.one);
				Vector3 c = local.center, e = local.extents;
				Bounds b = new Bounds(transform.TransformPoint(c), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return b;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		internal override Mesh LocalMesh { get { return sharedMesh; } }
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5f, startWidth = 1f, endWidth = 1f;
		public bool autodestruct;
	}

	public class ParticleSystemRenderer : Renderer { }

	public class ParticleRenderer : Renderer { }
}
