/*
 * Shows the first Level preset drone objects and hides the rest; Level 2 of four shows two.
 */
using UnityEngine;

public class DroneUpgradeMenuVersion : ShipUpgrade
{
    [SerializeField]
    private GameObject[] _drones;

    protected override void ApplyLevel()
    {
        base.ApplyLevel();
        for(int i=0; i< _drones.Length; i++)
        {
            _drones[i].SetActive(i<Level);
        }
    }
}
