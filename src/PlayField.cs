/*
 * Defines a ring on the object's local horizontal plane, with inner radius 10 and outer radius 14,
 * and answers position queries against it. The inside and outside tests compare squared horizontal
 * distances from the centre. WarpPosition sends an object to the opposite side. The random helpers
 * pick spawn points on the outer circle or targets inside the inner disk.
 */
using UnityEngine;

public class PlayField : CircleDrawer
{
    public float _playFieldInnerRadius;
    public float _playFieldOuterRadius;
    

    public override void Init()
    {
        base.Init();

        // Init overwrites any values set in the inspector.
        _playFieldInnerRadius = 10;
        _playFieldOuterRadius = 14;
    }

    // Use this for initialization
    public virtual void Start ()
    {
    }

    public bool IsOutsideOuterField(Vector3 globalPosition)
    {
        Vector3 pos = gameObject.transform.InverseTransformPoint(globalPosition);
        // Height is dropped so only the horizontal distance from the centre counts.
        pos.y = 0;
        if (pos.sqrMagnitude > _playFieldOuterRadius * _playFieldOuterRadius)
        {
            return true;
        }
        return false;
    }

    public bool IsInField(Vector3 globalPosition)
    {
        Vector3 pos = gameObject.transform.InverseTransformPoint(globalPosition);
        pos.y = 0;
        if (pos.sqrMagnitude < _playFieldInnerRadius * _playFieldInnerRadius)
        {
            return true;
        }
        return false;
    }

    public Vector3 WarpPosition(Vector3 globalPosition)
    {
        Vector3 pos = gameObject.transform.InverseTransformPoint(globalPosition);
        Vector3 deltaPos = pos;
        deltaPos.y = 0;
        // Reflects the position through the centre, clamps it to 99% of the inner radius and keeps
        // the original height. Local (12, 2, 0) becomes (-12, 0, 0), is clamped to (-9.9, 0, 0),
        // and ends at (-9.9, 2, 0).
        Vector3 travel = -deltaPos;

        if (travel.sqrMagnitude >= _playFieldInnerRadius * _playFieldInnerRadius )
        {
            travel = travel.normalized * 0.99f * _playFieldInnerRadius;
        }
        travel.y = pos.y;

        return gameObject.transform.TransformPoint(travel);
    }

    public Vector3 GetRandomPositionInField(float radiusMultiplier=1.0f)
    {
        Vector2 pos = UnityEngine.Random.insideUnitCircle * _playFieldInnerRadius * radiusMultiplier;
        return gameObject.transform.TransformPoint(new Vector3(pos.x, 0, pos.y));
    }

    public Vector3 GetRandomPositionInVicinity()
    {
        // Normalizing puts the point on the outer circle itself rather than inside it.
        Vector2 pos = UnityEngine.Random.insideUnitCircle.normalized * _playFieldOuterRadius;
        return gameObject.transform.TransformPoint(new Vector3(pos.x, 0, pos.y));
    }

	// Update is called once per frame
	void Update () {
	
	}
}
