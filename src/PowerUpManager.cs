/*
 * Singleton that randomly drops power-ups at given positions and tracks them.
 * GetActivePowerUpObjects prunes entries that were destroyed or returned to the pool before
 * handing out the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class PowerUpManager : MonoBehaviour
{
    [SerializeField]
    private GameObject[] _powerUpPrefabs;

	private static PowerUpManager _instance;

    private float _generationProbability = 0.1f;

    private List<GameObject> _generatedPowerUps = new List<GameObject>();


    public static PowerUpManager Instance { get { return _instance; } }


	// Use this for initialization
	void Awake ()
	{
	    _instance = this;
	}
	
    public List<GameObject> GetActivePowerUpObjects()
    {
        // Iterating backward keeps the indices of unvisited entries valid during removal. The
        // internal list itself is returned, so callers share the same object.
        for (int i = _generatedPowerUps.Count - 1; i >= 0; i--)
        {
            if (_generatedPowerUps[i] == null || _generatedPowerUps[i].GetComponent<Poolable>().Pooled)
            {
                _generatedPowerUps.RemoveAt(i);
            }
        }

        return _generatedPowerUps;
    }

    public void GeneratePowerUp(Vector3 worldPosition)
    {
        // A 10% chance per call.
        if (UnityEngine.Random.value < _generationProbability)
        {
            // Unity's Random.value can return 1.0, and subtracting a tiny amount keeps the index
            // below the array length. A value of 0 truncates to index 0.
            GameObject prefab = _powerUpPrefabs[(int) ((UnityEngine.Random.value - 0.000001f)*_powerUpPrefabs.Length)];
            // Each prefab has its own pool, keyed by the prefab's name.
            GameObject go = Pool.Get(prefab, prefab.name);
            _generatedPowerUps.Add(go);
            go.transform.parent = MainGameController.Instance.PlayField.transform;
            go.transform.position = worldPosition;

            PowerUp powerUp = go.GetComponent<PowerUp>();
            // Lives for 8 seconds, blinking during the last three.
            powerUp.TimeToLive = 8;
        }
    }
}
