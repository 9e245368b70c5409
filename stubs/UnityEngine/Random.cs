// Stand-in for Unity 4's Random: a seeded xorshift128 generator, so setting Random.seed repeats the sequence.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static int _seed;
		static uint _x, _y, _z, _w;

		static Random() { seed = Environment.TickCount; }

		public static int seed
		{
			get { return _seed; }
			set
			{
				_seed = value;
				_x = (uint)value;
				_y = _x * 1812433253u + 1u;
				_z = _y * 1812433253u + 1u;
				_w = _z * 1812433253u + 1u;
			}
		}

		static uint Next()
		{
			uint t = _x ^ (_x << 11);
			_x = _y; _y = _z; _z = _w;
			return _w = _w ^ (_w >> 19) ^ t ^ (t >> 8);
		}

		/// <summary>0 to 1, both ends included, as in Unity.</summary>
		public static float value { get { return (Next() & 0x7FFFFF) / 8388607f; } }

		public static float Range(float min, float max) { return min + value * (max - min); }

		/// <summary>min included, max excluded; min when the range is empty.</summary>
		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			return min + (int)(Next() % (uint)(max - min));
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				float a = value * 2f * Mathf.PI, r = Mathf.Sqrt(value);
				return new Vector2(r * Mathf.Cos(a), r * Mathf.Sin(a));
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = value * 2f - 1f, a = value * 2f * Mathf.PI, r = Mathf.Sqrt(1f - z * z);
				return new Vector3(r * Mathf.Cos(a), r * Mathf.Sin(a), z);
			}
		}

		public static Vector3 insideUnitSphere { get { return onUnitSphere * (float)Math.Pow(value, 1.0 / 3.0); } }
	}
}
