/*
 * A Poolable that, on Init, builds a 40-segment unit circle in the XZ plane. RenderVertices draws
 * any vertex list as connected lines through LineDrawer, after mapping each point through a
 * matrix.
 */
using System;
using UnityEngine;

public class CircleDrawer : Poolable
{
	Vector3[] _circleVertices;
	public bool _debugDraw;
	
	public override void Init ()
	{
		base.Init ();

		_debugDraw = true;
		
		_circleVertices = GetCircle(40, 1, 1);
	}

	void Start()
	{
	}


	protected void RenderCircle (float radius, Color32 color)
	{
	}

	static private Vector3[] GetCircle (int nVertices, float radius, float aspectRatio)
	{
		Vector3[] vertices = new Vector3[nVertices + 1];
		for (int i = 0; i < nVertices; i++) {
			float theta = (float)i / nVertices * 2.0f * (float)Math.PI;
			float x = Mathf.Cos (theta) * radius;
			float y = 0f;
			float z = Mathf.Sin (theta) * radius * aspectRatio;
			vertices [i] = new Vector3 (x, y, z);
		}
		// The first point is repeated at the end so the segment loop closes the shape: 41 points
		// give 40 segments.
		vertices [nVertices] = vertices [0];
		return vertices;
	}

	private void RenderVertices (Vector3[] vertices, Matrix4x4 tf, Color col)
	{
		Vector3 a = tf.MultiplyPoint (vertices [0]);
		for (int i = 1; i < vertices.Length; i++) {
			Vector3 b = tf.MultiplyPoint (vertices [i]);

			LineDrawer.DrawLine(a, b, col);
			a = b;
		}
	}
}
