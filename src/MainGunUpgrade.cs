/*
 * Rebuilds the ship's gun turrets from prefabs whenever the level changes, and passes fire
 * requests on to every turret. The level's beam total, level + 1, is split between a middle turret
 * and a matching left and right pair, each built from the prefab for its beam count.
 * RechargeTimeMultiplier slows every turret's refire; the shield sets it to 3 while active.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainGunUpgrade : ShipUpgrade
{
    [SerializeField]
    private List<GameObject> _turretPrefabs;

    [SerializeField]
    private GameObject _leftTurretSocket;
    [SerializeField]
    private GameObject _rightTurretSocket;
    [SerializeField]
    private GameObject _middleTurretSocket;

    [SerializeField]
    private AudioClip _laserAudioClip;

    private List<GunTurret> _turrets = new List<GunTurret>();

    private AudioSource _audioSource;

    public float RechargeTimeMultiplier { get; set; }
    
    protected override void Awake()
    {
        base.Awake();
        
        _audioSource = gameObject.AddComponent<AudioSource>();
        
        // A multiplier of 1 leaves the turrets at their base recharge time.
        RechargeTimeMultiplier = 1.0f;
    }

    public void Fire(Vector2 direction)
    {
        foreach (var t in _turrets) 
        {
            t.Fire(direction, RechargeTimeMultiplier);
        }
    }
    
    protected override void ApplyLevel()
    {
        // Turrets from the previous level are destroyed first, so repeated level changes don't
        // stack turrets.
        foreach (var turret in _turrets)
        {
            Destroy(turret.gameObject);
        }
        
        _turrets.Clear();
        
        // Traced cases: level 0 gives one middle single-beam turret. Level 1 gives outer 1 and
        // inner 0, so only the side pair. Level 2 gives outer 1 and inner 1. Level 3 gives outer 2
        // and inner 0. Level 5 gives outer 2 and inner 2.
        int nOuterTurrets = Level / 3 + 1;
        if (Level == 0)
        {
            nOuterTurrets = 0;
        }

        int nInnerTurrets = Level + 1 - 2 * nOuterTurrets;
        if (nInnerTurrets > 0)
        {
            // The prefab list is indexed by beam count minus one, so it needs an entry for the
            // largest count any level reaches.
            GameObject goTurret = (GameObject)Instantiate(_turretPrefabs[nInnerTurrets-1]);
            goTurret.name = "middleTurret";
            goTurret.transform.parent = _middleTurretSocket.transform;
            goTurret.transform.localPosition = Vector3.zero;
            goTurret.transform.localRotation = Quaternion.identity;
            GunTurret turret = goTurret.GetComponent<GunTurret>();
            turret.NumBeams = nInnerTurrets;
            _turrets.Add(turret);
        }
        
        if (nOuterTurrets > 0)
        {
            GameObject goTurret = (GameObject)Instantiate(_turretPrefabs[nOuterTurrets-1]);
            goTurret.name = "LeftTurret";
            goTurret.transform.parent = _leftTurretSocket.transform;
            goTurret.transform.localPosition = Vector3.zero;
            goTurret.transform.localRotation = Quaternion.identity;
            GunTurret turret = goTurret.GetComponent<GunTurret>();
            turret.NumBeams = nOuterTurrets;
            // At level 1 the two outer single beams fire straight ahead. From level 2 on, the left
            // and right turrets are turned 10 degrees in opposite directions.
            turret.RelativeAngle = Level==1?0:-10;
            _turrets.Add(turret);
            
            goTurret = (GameObject)Instantiate(_turretPrefabs[nOuterTurrets-1]);
            goTurret.name = "rightTurret";
            goTurret.transform.parent = _rightTurretSocket.transform;
            goTurret.transform.localPosition = Vector3.zero;
            goTurret.transform.localRotation = Quaternion.identity;
            turret = goTurret.GetComponent<GunTurret>();
            turret.NumBeams = nOuterTurrets;
            turret.RelativeAngle = Level==1?0:10;
            _turrets.Add(turret);
        }
    }
}
