// Stand-in for Unity 4's ParticleSystem (Shuriken): particles in local space, emitted at emissionRate while playing,
// aged and moved by their velocity up to the current time whenever the system is used; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position, velocity;
			public float lifetime, startLifetime, size, rotation, angularVelocity;
			public Color32 color;
		}

		public bool playOnAwake = true, loop = true, enableEmission = true;
		public float duration = 5f, emissionRate = 10f, startLifetime = 5f, startSpeed = 5f, startSize = 1f, startRotation, gravityModifier, playbackSpeed = 1f;
		public Color startColor = Color.white;
		public int maxParticles = 1000;

		[NonSerialized] List<Particle> _particles = new List<Particle>();
		[NonSerialized] System.Random _rng = new System.Random(1);
		[NonSerialized] bool _started, _playing;
		[NonSerialized] float _last, _time, _pending;

		public bool isPlaying { get { Advance(); return _playing; } }
		public int particleCount { get { Advance(); return _particles.Count; } }
		public float time { get { Advance(); return _time; } }

		/// <summary>
		/// Only this system starts; Unity's Play also starts child systems by default.
		/// </summary>
		public void Play() { Advance(); if (!_playing) _time = 0f; _playing = true; }
		public void Stop() { Advance(); _playing = false; }
		public void Clear() { Advance(); _particles.Clear(); }

		public void Emit(int count) { Advance(); Spawn(count); }

		void Spawn(int count)
		{
			for (int i = 0; i < count && _particles.Count < maxParticles; i++)
			{
				// Particles start at the local origin, aimed uniformly at random; Unity places and
				// aims them by the emission shape.
				float z = (float)_rng.NextDouble() * 2f - 1f, a = (float)_rng.NextDouble() * 2f * Mathf.PI, r = Mathf.Sqrt(1f - z * z);
				_particles.Add(new Particle
				{
					velocity = new Vector3(r * Mathf.Cos(a), r * Mathf.Sin(a), z) * startSpeed, lifetime = startLifetime, startLifetime = startLifetime,
					size = startSize, rotation = startRotation, color = startColor
				});
			}
		}

		public int GetParticles(Particle[] particles)
		{
			Advance();
			int n = Math.Min(particles.Length, _particles.Count);
			_particles.CopyTo(0, particles, 0, n);
			return n;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			Advance();
			_particles = new List<Particle>(particles);
			_particles.RemoveRange(Math.Min(size, _particles.Count), _particles.Count - Math.Min(size, _particles.Count));
		}

		// Brings the particles up to Time.time: ages and moves them, drops the dead, emits new ones while playing.
		void Advance()
		{
			float now = Time.time;
			// playOnAwake takes effect at the first use and is timed from then, not at Awake as in
			// Unity.
			if (!_started) { _started = true; _playing = playOnAwake; _last = now; return; }
			float dt = (now - _last) * playbackSpeed;
			_last = now;
			if (dt <= 0f) return;
			for (int i = _particles.Count - 1; i >= 0; i--)
			{
				Particle p = _particles[i];
				p.lifetime -= dt;
				if (p.lifetime <= 0f) { _particles.RemoveAt(i); continue; }
				p.velocity += Physics.gravity * (gravityModifier * dt);
				p.position += p.velocity * dt;
				p.rotation += p.angularVelocity * dt;
				_particles[i] = p;
			}
			if (!_playing) return;
			float emitting = loop ? dt : Math.Max(0f, Math.Min(dt, duration - _time));
			_time += dt;
			if (!loop && _time >= duration) _playing = false;
			if (!enableEmission) return;
			_pending += emissionRate * emitting;
			int n = (int)_pending;
			_pending -= n;
			Spawn(n);
		}
	}
}
