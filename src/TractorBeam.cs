/*
 * Builds a fan-shaped mesh with its hub at the beam's own origin. Each frame, rim vertices 1 to 18
 * ease toward random points around the target and pick a new random point once they come close,
 * which makes the beam flicker across the target. Without a target, those vertices ease back
 * toward the origin.
 */
using UnityEngine;

using Random = UnityEngine.Random;


public class TractorBeam : MonoBehaviour
{
    private const int nVertices = 20;
    private const float lerpSpeed = 20;
    private const float threshold = 0.05f;

    private Mesh _mesh;
    private Vector3[] _localTargets;
    private GameObject _target;
    private float _radius;

    public GameObject Target
    {
        get { return _target; }
        set
        {
            _target = value;
            // The radius is 80% of the length of the target renderer's bounds extents, so the
            // random points fall mostly within the visible body.
            _radius = value.GetComponentInChildren<Renderer>().bounds.extents.magnitude * 0.8f;
        }
    }
    
    private void Awake()
    {
        _mesh = new Mesh();
        _mesh.vertices = new Vector3[nVertices];
        _mesh.uv = new Vector2[nVertices];
    
        int[] tris = new int[3 * 19];
        // Each triangle shares hub vertex 0 with two consecutive rim vertices.
        for (int i = 0; i < 18; i++)
        {
            tris[i * 3] = 0;
            tris[i * 3 + 1] = i + 1;
            tris[i * 3 + 2] = i + 2;
        }
        tris[3 * 18] = 0;
        tris[3 * 18 + 1] = 18;
        tris[3 * 18 + 2] = 19;
        
        _mesh.triangles = tris;

        gameObject.AddComponent<MeshRenderer>();
        MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
        meshFilter.mesh = _mesh;
        
        _localTargets = new Vector3[nVertices-1];
        for (int i = 0; i < 18; i++)
        {
            // Offsets are drawn inside the unit sphere and scaled by _radius when used.
            _localTargets[i] = Random.insideUnitSphere;
        }
    }
    
    private void Update()
    {
        // Mesh.vertices returns a copy, so the edited array is assigned back after the loop.
        Vector3[] vertices = _mesh.vertices;
        for (int i = 1; i < 19; i++)
        {
            Vector3 tgt = Target != null ? transform.InverseTransformPoint(Target.transform.position + _localTargets[i-1] * _radius) : Vector3.zero;
            // The lerp factor 20 × deltaTime moves a vertex about a third of the remaining
            // distance per frame at 60 fps.
            vertices[i] = Vector3.Lerp(vertices[i], tgt, lerpSpeed * Time.deltaTime);

            // A new random point is picked once the squared distance drops below 0.05, which is
            // within about 0.22 units.
            if ((vertices[i] - tgt).sqrMagnitude < threshold)
            {
                _localTargets[i-1] = Random.insideUnitSphere;
            }
        }
        
        _mesh.vertices = vertices;
    }
}
