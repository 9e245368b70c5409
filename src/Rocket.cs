/*
 * Homing projectile taken from a pool. Init resets its charge, speed cap, range and arming state.
 * Each Update steers toward a predicted intercept point of the target, moves the transform by the
 * rocket's own velocity and adds up the path length. While alive with no target, or once its
 * target has gone back to the pool, it picks the nearest active asteroid. It dies and returns to
 * the pool under "Rocket" when the path length reaches its range or when it hits a live Shootable
 * on the Enemy layer.
 */
using UnityEngine;

public class Rocket : Trailed {
    private const float _accelerationConst = 10;
    private float _charge;

    private float _speed;
    private float _maxSpeed;

    private Vector3 _accelerationVec;

    private float _range;
    private float _traveled;

    private bool _armed;

    public GameObject Target {
        get;
        private set;
    }

    public override void Init() {
        base.Init();

        // The damage dealt on a hit reuses the acceleration constant, so changing 10 changes both
        // steering and damage.
        _charge = _accelerationConst;

        _maxSpeed = 6;
        _speed = 0;
        _velocity = Vector3.zero;

        _range = 30;
        _traveled = 0;

        _armed = true;

        // Kinematic, so physics never moves the rocket; only the Translate in Update does.
        rigidbody.isKinematic = true;

        _explosionScale = 2;

        _accelerationVec = Vector3.zero;
    }


    private Vector3 _velocity;
    public Vector3 Velocity {
        get { return _velocity; }
        // Setting Velocity also refreshes _speed, which drives the range count in Update.
        set {
            _velocity = value;
            _speed = value.magnitude;
        }
    }


    protected override void Update() {
        base.Update();
        if (Target != null) {
            var position = Target.transform.position - transform.position;
            var relVel = Target.rigidbody.velocity - rigidbody.velocity;
            float t = SolveInterceptionTime(position, relVel, 4);

            // update target pos
            Vector3 filteredPosition = Target.transform.position;
            // Leads the target by t seconds: a target moving 2 units per second with t = 1 is
            // aimed 2 units ahead of where it is now.
            filteredPosition += Target.rigidbody.velocity * t;

            var targetVec = (filteredPosition - transform.position).normalized;

            _accelerationVec = targetVec * _accelerationConst;

            // The rocket accelerates at 10 units per second squared toward the aim point, then its
            // speed is capped at 6. For example, a velocity of magnitude 7.5 is scaled by 6/7.5 =
            // 0.8.
            _velocity += Time.deltaTime * _accelerationVec;

            var speedMagn = _velocity.magnitude;
            if (speedMagn > _maxSpeed) {
                _velocity = _velocity * (_maxSpeed / speedMagn);
                _speed = _maxSpeed;
            }
            else
                _speed = speedMagn;
        }

        gameObject.transform.Translate(_velocity*Time.deltaTime, Space.World);

        // Range counts path length, not displacement, so at the top speed of 6 the range of 30
        // runs out after 5 seconds.
        _traveled += _speed * Time.deltaTime;

        if ((!Dead && Target == null) || Target.GetComponent<Poolable>().Pooled)
            TargetClosest();

        if (_traveled >= _range)
            Die();
    }

    protected override void Die() {
        base.Die();
        // Clearing Target before pooling means a reused rocket starts with no target and picks a
        // new one.
        Target = null;
        Pool.Return(gameObject, "Rocket");
    }

    private void TargetClosest() {
        var asteroids = MainGameController.Instance.ActiveAsteroids;
        GameObject selected = null;
        var soFar = Mathf.Infinity;
        foreach (var a in asteroids) {
            // Squared distances keep the same order without square roots. With no active
            // asteroids, Target becomes null.
            var magn = (a.transform.position - transform.position).sqrMagnitude;
            if (magn < soFar) {
                selected = a;
                soFar = magn;
            }
        }
        Target = selected;
    }

    private void OnTriggerEnter(Collider other) {
        if (other.gameObject.layer == LayerMask.NameToLayer("Enemy")) {
            // The hit collider sits on a child, so the Shootable is read from its parent. _armed
            // stops a second trigger from dealing damage again.
            var shootable = other.transform.parent.gameObject.GetComponent<Shootable>();
            if (shootable != null && !shootable.Dead && _armed) {
                shootable.CauseDamage(_charge);
                _armed = false;
                Die();
            }
        }
    }

    /// <summary>
    /// Searches t in 0..maxT. testDist is the distance 0.5·10·t² covered from rest under the
    /// rocket's acceleration. While the target's offset after t, less that distance, is still
    /// longer than testDist, t steps forward by maxT/20 (at most to the midpoint toward maxT).
    /// Otherwise maxT shrinks to t and t halves toward the lower bound. With maxT 4 the first guess
    /// is 0.2, and 19 steps run.
    /// </summary>
    private float SolveInterceptionTime(Vector3 localAsteroidPos, Vector3 localAsteroidVelocity, float maxT) {
        float lowerBound = 0;
        float upperBound = Mathf.Infinity;

        int samples = 20;
        float nextT = maxT / samples;
        for (int i = 1; i < samples; i++) {
            var acceleration = (localAsteroidPos + localAsteroidVelocity * nextT).normalized * _accelerationConst;

            var distTraveled = localAsteroidPos + localAsteroidVelocity * nextT - .5f * acceleration * nextT * nextT;
            var testDist = 5 * nextT * nextT;
            if (distTraveled.sqrMagnitude > testDist * testDist) {
                lowerBound = nextT;
                nextT = Mathf.Min(nextT + maxT / samples, (lowerBound + maxT) * .5f);
                if (upperBound != Mathf.Infinity)
                    upperBound = nextT;
            }
            else {
                maxT = nextT;
                nextT = (lowerBound + maxT) * .5f;
                upperBound = nextT;
            }
        }
        return nextT;
    }
}
