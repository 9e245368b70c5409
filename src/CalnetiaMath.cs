using UnityEngine;

public class CalnetiaMath
{
	// Returns intersection point of ray and plane
	// ray dir needs to be normalized
	// plane normal needs to be normalized
	public static Vector3 RayPlaneIntersection(Ray ray, Vector3 pointOnPlane, Vector3 normalizedPlaneNormal)
	{		
		// If the ray is parallel to the plane the divisor is zero and scalar becomes infinite or
		// NaN.
		float scalar = Vector3.Dot(pointOnPlane - ray.origin, normalizedPlaneNormal) / Vector3.Dot(ray.direction, normalizedPlaneNormal);
		Vector3 intersection = ray.GetPoint(scalar);

		return intersection;
	}
}
