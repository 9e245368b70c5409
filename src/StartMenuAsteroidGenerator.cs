/*
 * Menu backdrop that launches decorative asteroids toward _ship at random intervals between
 * minTime and maxTime seconds. Each asteroid starts from a random point in a disc of
 * _generationRadius around this object. New ones come from a random prefab with their Asteroid
 * component and collider stripped and a SphereCollider added. Asteroids farther away than twice
 * the ship's distance go onto a stack and are reused first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StartMenuAsteroidGenerator : MonoBehaviour
{

	private float timer;
	
	public GameObject[] _asteroidPrefabs;

	public float _generationRadius = 1f;
	
	public float minTime = 0.5f;
	public float maxTime = 5f;
	
	public GameObject _ship;
	
	List<GameObject> _flyingAsteroids = new List<GameObject>();
	Stack<GameObject> _recyclingAsteroids = new Stack<GameObject>();

	// Use this for initialization
	void Start ()
	{
		SetTimer();
	}
	
	// Update is called once per frame
	void Update ()
	{
		timer -= Time.deltaTime;
		if (timer < 0)
		{
			SetTimer();
			PutAsteroid();
		}
		
		float dist = 2 * 
			(_ship.transform.position - gameObject.transform.position).magnitude;
		// Squared so it can be compared with sqrMagnitude; for example, a ship 5 units away gives
		// a limit of 10 units, compared as 100.
		dist *= dist;
		
		// recycle too far away asteroids
		for (int i = _flyingAsteroids.Count - 1; i >= 0; i--)
		{
			GameObject asteroid = _flyingAsteroids[i];
			
			if ((asteroid.transform.position - gameObject.transform.position).sqrMagnitude > dist)
			{
				_flyingAsteroids.RemoveAt(i);
				_recyclingAsteroids.Push(asteroid);
			}
		}
	}
	
	void SetTimer()
	{
		timer = minTime + Random.value * (maxTime - minTime);
	}
	
	void PutAsteroid()
	{
		GameObject asteroid = null;
		
		if (_recyclingAsteroids.Count > 0)
		{
			asteroid = _recyclingAsteroids.Pop();
		}
		else
		{
			// Subtracting 0.0001 keeps the index below Length when Random.value is 1, so with 3
			// prefabs the index runs from 0 to 2.
			asteroid = (GameObject) Instantiate (_asteroidPrefabs[(int)(Random.value * _asteroidPrefabs.Length - 0.0001f)]);
			DestroyImmediate(asteroid.GetComponent<Asteroid>());
			DestroyImmediate(asteroid.GetComponentInChildren<Collider>());
			
			// Uniform scale between 0.025 and 0.275.
			float size = (Random.value + 0.1f) * 0.25f;
			asteroid.transform.localScale = new Vector3(size, size, size);
			asteroid.transform.GetChild(0).gameObject.AddComponent<SphereCollider>();
		}
		
		_flyingAsteroids.Add(asteroid);
		asteroid.transform.position = GetInstantiationLocation();
		
		// Moves along the generator-to-ship vector at 0.05 to 0.15 of its length per second, and
		// reused asteroids get a fresh speed and spin too.
		asteroid.rigidbody.velocity = (_ship.transform.position - gameObject.transform.position) * 0.1f * (0.5f + Random.value);
		asteroid.rigidbody.angularVelocity = Random.insideUnitSphere;
	}
	
	Vector3 GetInstantiationLocation()
	{
		// get a random direction:
		Vector2 randLoc = UnityEngine.Random.insideUnitCircle * _generationRadius;
		
		return gameObject.transform.TransformPoint(new Vector3(randLoc.x, randLoc.y, 0));
	}
}
