/*
 * A pooled projectile. Each frame it moves straight ahead at Speed, and it returns to the
 * "LaserBeam" pool after travelling Range units (0.5 s at 20 per second). It also returns on
 * hitting a living Shootable on the Enemy layer, which is looked up on the collider's parent.
 */
using UnityEngine;

public class LaserBeam : Warpable {
    public static readonly float Speed = 20f;

    public static readonly float Range = 10f;

    private float _charge;

    private float _traveled;

    private bool _armed;

    private int _enemyLayer;

    public override void Init() {
        base.Init();

        _charge = 1f;
        _traveled = 0f;
        _armed = true;
        rigidbody.isKinematic = true;
        _enemyLayer = LayerMask.NameToLayer("Enemy");
    }

    protected override void Update() {
        base.Update();

        float speed = LaserBeam.Speed * Time.deltaTime;
        gameObject.transform.Translate(Vector3.forward * speed);

        _traveled += speed;
        if (_traveled >= Range)  {
            Pool.Return(gameObject, "LaserBeam");
        }
    }

    private void OnTriggerEnter(Collider other) {

        if (other.gameObject.layer == _enemyLayer) {
            Shootable shootable = other.transform.parent.gameObject.GetComponent<Shootable>();

            if (shootable != null && !shootable.Dead && _armed) {
                shootable.CauseDamage(_charge);
                // Disarmed on the first hit, so a second trigger before the pool takes it back
                // deals no damage; Init rearms it on reuse.
                _armed = false;
                Pool.Return(this.gameObject, "LaserBeam");
            }
        }
    }

}
