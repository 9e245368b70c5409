/*
 * Rewrites the mesh UVs from vertex positions at Start: uv gets (x, y) and uv2 gets (z, 1),
 * exposing object-space position to shaders. It writes the shared mesh, so every object using that
 * mesh sees the change.
 */
using UnityEngine;

public class WormholeSkinnedMesh : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
		Mesh mesh;
		if (GetComponent<SkinnedMeshRenderer>() != null)
		{
			mesh = GetComponent<SkinnedMeshRenderer>().sharedMesh;
		}
		else
		{
			mesh = GetComponent<MeshFilter>().sharedMesh;
		}
		
		Vector3[] vertices = mesh.vertices;
		
		Vector2[] uvs = new Vector2[ vertices.Length ];
		Vector2[] uv2s = new Vector2[ vertices.Length ];
		
		for( int i = 0; i < vertices.Length; i++)
		{
			Vector3 v = vertices[ i ];
			
			Vector2 uv = new Vector2( v.x, v.y );
			
			Vector2 uv2 = new Vector2(v.z, 1 );
			
			uvs[ i ] = uv;
			uv2s[ i ] = uv2;
		}
		
		mesh.uv = uvs;
		mesh.uv2 = uv2s;
	}
}
