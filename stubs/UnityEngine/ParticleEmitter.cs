// Stand-in for Unity 4's legacy particles: ParticleEmitter (emits between minEmission and maxEmission particles a
// second while emit is on; they age and move up to the current time whenever the emitter is used), Particle and
// ParticleAnimator. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Particle
	{
		public Vector3 position, velocity;
		public float energy, startEnergy, size, rotation, angularVelocity;
		public Color color;
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true, useWorldSpace = true, enabled = true;
		public float minSize = 0.1f, maxSize = 0.1f, minEnergy = 3f, maxEnergy = 3f, minEmission = 50f, maxEmission = 50f;
		public Vector3 worldVelocity, localVelocity, rndVelocity;

		[NonSerialized] List<Particle> _particles = new List<Particle>();
		[NonSerialized] System.Random _rng = new System.Random(1);
		[NonSerialized] bool _started;
		[NonSerialized] float _last, _pending;

		public int particleCount { get { Advance(); return _particles.Count; } }
		public Particle[] particles { get { Advance(); return _particles.ToArray(); } set { Advance(); _particles = new List<Particle>(value); } }

		public void ClearParticles() { Advance(); _particles.Clear(); }
		public void Emit() { Emit((int)Math.Round(Between(minEmission, maxEmission))); }

		public void Emit(int count) { Advance(); Spawn(count); }

		void Spawn(int count)
		{
			Vector3 at = useWorldSpace ? transform.position : Vector3.zero;
			for (int i = 0; i < count; i++)
			{
				float e = Between(minEnergy, maxEnergy);
				Vector3 rnd = new Vector3(Between(-1f, 1f) * rndVelocity.x, Between(-1f, 1f) * rndVelocity.y, Between(-1f, 1f) * rndVelocity.z);
				_particles.Add(new Particle
				{
					position = at, velocity = worldVelocity + transform.rotation * localVelocity + rnd,
					energy = e, startEnergy = e, size = Between(minSize, maxSize), color = Color.white
				});
			}
		}

		float Between(float a, float b) { return a + (float)_rng.NextDouble() * (b - a); }

		void Advance()
		{
			float now = Time.time;
			// Timing starts at the first use, so nothing is emitted before it; Unity's emitter
			// emits from when it is enabled.
			if (!_started) { _started = true; _last = now; return; }
			float dt = now - _last;
			_last = now;
			if (dt <= 0f) return;
			for (int i = _particles.Count - 1; i >= 0; i--)
			{
				Particle p = _particles[i];
				p.energy -= dt;
				if (p.energy <= 0f) { _particles.RemoveAt(i); continue; }
				p.position += p.velocity * dt;
				p.rotation += p.angularVelocity * dt;
				_particles[i] = p;
			}
			if (!emit || !enabled) return;
			_pending += Between(minEmission, maxEmission) * dt;
			int n = (int)_pending;
			_pending -= n;
			Spawn(n);
		}
	}

	/// <summary>
	/// These settings are only stored: doesAnimateColor, autodestruct and the colour keys change
	/// nothing here, while in Unity they tint particles over their life and destroy the GameObject
	/// once the particles are gone.
	/// </summary>
	public class ParticleAnimator : Component
	{
		public bool doesAnimateColor = true, autodestruct;
		[SerializeField] Color[] _colorAnimation = { Color.white, Color.white, Color.white, Color.white, Color.white };

		/// <summary>A copy of the five colour keys; assign the array back to change them.</summary>
		public Color[] colorAnimation { get { return (Color[])_colorAnimation.Clone(); } set { _colorAnimation = (Color[])value.Clone(); } }
	}
}
