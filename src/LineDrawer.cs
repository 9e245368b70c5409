using UnityEngine;

/// <summary>
/// Draws debug lines.
/// </summary>
public static class LineDrawer
{
	public static void DrawLine(Vector3 start, Vector3 end, Color color)
	{
		Debug.DrawLine(start, end, color);
	}
}
