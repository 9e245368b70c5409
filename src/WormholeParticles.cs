/*
 * Moves the particles of a ParticlesController over a torus around the Y axis, with radius
 * _majorRadius and a minor radius set per particle. Each frame only _nPerUpdate particles get a
 * freshly computed tangential velocity. The rest keep moving with their stored velocity, and every
 * particle is then snapped back onto its torus surface. The renderer stays off until the first
 * full pass over all particles has assigned velocities.
 */
using UnityEngine;
using System.Collections.Generic;

public class WormholeParticles : MonoBehaviour
{
	private ParticlesController _particlesController;
	
	private int _lastUpdateIdx = 0;
	private List<float> _minorRadiusMultipliers = null;
	private List<Vector3> _particleVelocities = null;
	[SerializeField] private float _majorRadius = 1.0f;
	[SerializeField] private float _minorRadius = 0.5f;
	[SerializeField] private float _majorTangentialVelocity = 0.1f;
	[SerializeField] private float _minorTangentialVelocity = 0.2f;
	private int _nPerUpdate = 10;

	// Use this for initialization
	void Start ()
	{
		_particlesController = GetComponent<ParticlesController>();
		GetComponent<ParticleSystem>().renderer.enabled = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (!_particlesController.IsReadyToUse())
		{
			return;
		}
		
		int particleCount = _particlesController.Count;
		// Rebuilt whenever the particle count changes; each particle gets a minor-radius factor
		// between 0.1 and 1.0 and a zero starting velocity.
		if (_minorRadiusMultipliers == null || _minorRadiusMultipliers.Count != particleCount)
		{
			_minorRadiusMultipliers = new List<float>( particleCount );
			_particleVelocities = new List<Vector3>( particleCount );
			for (int i = 0; i < _particlesController.Count; i++)
			{
				_minorRadiusMultipliers.Add( Random.value * 0.9f + 0.1f );
				_particleVelocities.Add( Vector3.zero );
			}
		}
		
		for (int i = 0; i < particleCount; i++)
		{
			Vector3 pos = _particlesController.GetPosition(i);
			
			if (i >= _lastUpdateIdx && i < _lastUpdateIdx + _nPerUpdate)
			{
				// A position at the origin would give a zero cross product, so it is replaced by a
				// random unit vector.
				if (pos == Vector3.zero)
				{
					pos = Random.onUnitSphere;
				}
				
				// Center of minor circle rolls around the center of the major circle, around the Y axis
				Vector3 tangentialDirection = Vector3.Cross(Vector3.up, pos).normalized;
				Vector3 tangentialVelocity = tangentialDirection * _majorTangentialVelocity;
				
				// Minor circle tangential direction:
				Vector3 posSameRadius = pos;
				posSameRadius.y = 0;
				posSameRadius = posSameRadius.normalized * _majorRadius;
				Vector3 dir = pos - posSameRadius;
				if (dir == Vector3.zero)
				{
					dir = Random.onUnitSphere;
				}
				
				// Crossing the outward minor-circle direction with the major tangent gives the
				// direction of travel around the tube.
				Vector3 minorTangentialDirection = Vector3.Cross(dir, tangentialDirection).normalized;
				tangentialVelocity += minorTangentialDirection * _minorTangentialVelocity;
				
				pos += tangentialVelocity * Time.deltaTime;
				_particleVelocities[ i ] = tangentialVelocity;
			}
			else
			{
				pos += _particleVelocities[ i ] * Time.deltaTime;
			}
			
			// renormalize tangential component:
			Vector3 posOnMajorCircle = pos;
			posOnMajorCircle.y = 0;
			posOnMajorCircle = posOnMajorCircle.normalized * _majorRadius;
			
			// Example: with major radius 1, minor radius 0.5 and factor 0.6, a particle at (1.5,
			// 0.2, 0) projects to (1, 0, 0) and is placed 0.3 from that point along its offset.
			Vector3 centerMinorCircleToPos = pos - posOnMajorCircle;
			pos = posOnMajorCircle + centerMinorCircleToPos.normalized * _minorRadius * _minorRadiusMultipliers[ i ];
			
			_particlesController.SetPosition(i, pos);
		}
		
		_lastUpdateIdx += _nPerUpdate;
		
		if (_lastUpdateIdx >= _particlesController.Count)
		{
			_lastUpdateIdx = 0;
			GetComponent<ParticleSystem>().renderer.enabled = true;
		}
		
		
		
	}
}
