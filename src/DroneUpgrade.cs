/*
 * Keeps a static list of pooled drone objects, shared by all instances, whose length matches the
 * upgrade level. Each time the level is applied, drones are trimmed from the end of the list or
 * spawned near the ship.
 */
using UnityEngine;
using System.Collections.Generic;

public class DroneUpgrade : ShipUpgrade
{
    [SerializeField]
    private GameObject _dronePrefab;

    private static LinkedList<GameObject> _drones;
    
    public static LinkedList<GameObject> Drones
    {
        get
        {
            return _drones;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Each Awake starts the shared list empty, and the list stays readable from outside
        // through Drones.
        _drones = new LinkedList<GameObject>();
    }
    
    protected override void ApplyLevel()
    {
        base.ApplyLevel();
        while (_drones.Count > Level)
        {
            _drones.Last.Value.GetComponent<Poolable>().ReturnToPool();
            _drones.RemoveLast();
        }
        
        for(int i=_drones.Count; i<Level; i++)
        {
            var go = Pool.Get(_dronePrefab, "Drone");
            // A random offset of 0.1 units keeps new drones from appearing exactly on the ship's
            // position.
            go.transform.position = MainGameController.Instance.SpaceShip.transform.position + Random.onUnitSphere * 0.1f;
            _drones.AddLast(go);
        }
    }
}
