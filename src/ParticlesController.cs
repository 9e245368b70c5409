using UnityEngine;

/// <summary>
/// Reads and writes the particle positions of the ParticleSystem beside it. Positions read since the
/// last frame are written back in LateUpdate.
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class ParticlesController : MonoBehaviour
{
	private ParticleSystem _particleSystem;
	private ParticleSystem.Particle[] _particles;
	private bool _changed;

	public int Count { get; private set; }

	void Awake()
	{
		_particleSystem = GetComponent<ParticleSystem>();
	}

	/// <summary>
	/// Reads the current particles; true when there are any.
	/// </summary>
	public bool IsReadyToUse()
	{
		if (_particles == null || _particles.Length < _particleSystem.maxParticles)
			_particles = new ParticleSystem.Particle[_particleSystem.maxParticles];
		Count = _particleSystem.GetParticles(_particles);
		return Count > 0;
	}

	public Vector3 GetPosition(int index)
	{
		return _particles[index].position;
	}

	public void SetPosition(int index, Vector3 position)
	{
		_particles[index].position = position;
		_changed = true;
	}

	void LateUpdate()
	{
		if (_changed)
		{
			_particleSystem.SetParticles(_particles, Count);
			_changed = false;
		}
	}
}
