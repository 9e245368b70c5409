/*
 * Turns the turret toward a stick direction on the horizontal plane. Once the recharge counter has
 * run down, it spawns a fan of pooled laser beams centred on that direction plus RelativeAngle.
 * Update counts the recharge down by frame time.
 */
using UnityEngine;

public class GunTurret : MonoBehaviour
{
    public GameObject _laserPrefab;

    private float _rechargeTime;
    private float _charging;
    private float _angle;

    private float _forwardOfst = 0.25f;

    public int NumBeams { get; set; }
    
    public float RelativeAngle { get; set; }

    private void Awake()
    {
        _rechargeTime = 0.1f;
        _charging = 0.0f;
        _angle = 20.0f;
    }

    public void Fire(Vector2 direction, float rechargeTimeMultiplier = 1.0f)
    {
        Vector3 dir = new Vector3(direction.x, 0, direction.y);
        
        gameObject.transform.LookAt(gameObject.transform.position + dir, gameObject.transform.up);

        // The loop, rather than a single check, lets a long frame fire several volleys to catch
        // up, since each volley adds only one recharge period.
        while (_charging <= 0.0f)
        {
            float deltaA = 0.0f;
            if (NumBeams > 1)
            {
                deltaA = _angle / (NumBeams - 1);
            }

            for(int i=0; i<NumBeams; i++)
            {
                // Spreads the beams evenly over 20 degrees. With 3 beams, deltaA is 10 and the
                // offsets are −10, 0 and 10. With 2 beams, deltaA is 20 and i − 1 + 0.5 gives −10
                // and +10.
                Vector3 d = Quaternion.Euler(new Vector3(0, RelativeAngle + deltaA*(i-NumBeams/2+0.5f*((NumBeams+1)%2)), 0)) * dir;
                GameObject go = Pool.Get(_laserPrefab, "LaserBeam");
                go.transform.parent = MainGameController.Instance.PlayField.transform;
                go.transform.position = gameObject.transform.position;
                go.transform.LookAt(go.transform.parent.TransformPoint(go.transform.localPosition + d));
                // Pushes the beam 0.25 units along its own forward axis so it starts in front of
                // the turret.
                go.transform.Translate(new Vector3(0.0f, 0.0f, _forwardOfst));
            }
            _charging += _rechargeTime * rechargeTimeMultiplier;
        }
    }

    protected void Update()
    {
        if (_charging > 0)
        {
            _charging -= Time.deltaTime;
        }
    }
}
