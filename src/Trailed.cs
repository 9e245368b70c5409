/*
 * Extends Explodable to manage the object's trail renderers. Trails run with a 2-second length in
 * normal flight and are cut off on death. Across a warp they are hidden and cleared, then restored
 * five frames later.
 */
using UnityEngine;

public class Trailed : Explodable
{
    private const float _trailTime = 2.0f;
    
    [SerializeField]
    private TrailRenderer[] _trails;
    
    [SerializeField]
    private TimeTrail[] _timeTrails;
    
    private int _reActivateTrailCounter;
    
    public override void Init ()
    {
        base.Init ();
        _reActivateTrailCounter = 0;
        SetTrailTime(_trailTime);
    }

    protected override void Update()
    {
        base.Update();
        // The counter keeps falling past zero, and trails are restored only on the frame it
        // reaches exactly zero, five frames after a warp.
        _reActivateTrailCounter--;
        if (_reActivateTrailCounter == 0)
        {
            SetTrailTime(_trailTime);
        }
    }

    protected override void Die()
    {
        base.Die();
        SetTrailTime(-1.0f);
        ClearTimeTrails();
    }
    
    private void ClearTimeTrails()
    {
        if (_timeTrails != null)
        {
            foreach (var trail in _timeTrails)
            {
                trail.ClearTrail();
            }
        }
    }

    protected override void PerformWarp()
    {
        // A negative time hides the trails, and the time trails are cleared before the base warp
        // runs.
        SetTrailTime(-1.0f);
        _reActivateTrailCounter = 5;
        ClearTimeTrails();
        base.PerformWarp();
    }
    
    private void SetTrailTime(float time)
    {
        if (_trails != null)
        {
            foreach (var trail in _trails)
            {
                trail.time = time;
            }
        }
    }
}
