// Stand-in for Unity 4's legacy Animation, AnimationState and AnimationClip: a played state runs on Time.time for
// its clip's length (at its speed) and then stops, unless it loops; no curves are applied.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class AnimationClip : Object
	{
		public float length = 1f, frameRate = 60f;
		public WrapMode wrapMode;
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public WrapMode wrapMode;
		public float weight = 1f;
		bool _on;
		float _t, _at, _speed = 1f;

		public float length { get { return clip != null ? clip.length : 0f; } }
		public bool enabled { get { Tick(); return _on; } set { Tick(); _on = value; } }
		public float time { get { Tick(); return _t; } set { Tick(); _t = value; } }
		public float speed { get { return _speed; } set { Tick(); _speed = value; } }
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }

		void Tick()
		{
			float now = Time.time;
			if (_on)
			{
				_t += (now - _at) * _speed;
				WrapMode w = wrapMode != WrapMode.Default ? wrapMode : clip != null ? clip.wrapMode : WrapMode.Default;
				if ((w == WrapMode.Default || w == WrapMode.Once) && (_speed >= 0f ? _t >= length : _t <= 0f)) { _on = false; _t = 0f; }
			}
			_at = now;
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		[System.NonSerialized] Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();

		public AnimationState this[string name]
		{
			get
			{
				if (clip != null && !_states.ContainsKey(clip.name)) AddClip(clip, clip.name);
				AnimationState s;
				return name != null && _states.TryGetValue(name, out s) ? s : null;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			_states[newName] = new AnimationState { name = newName, clip = clip, wrapMode = wrapMode };
		}

		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string name)
		{
			AnimationState s = this[name];
			if (s == null) return false;
			// Every other state is disabled because the stub has no layers; Unity's Play, in its
			// default StopSameLayer mode, stops only the states in the same layer.
			foreach (AnimationState o in _states.Values) o.enabled = false;
			s.time = 0f;
			s.enabled = true;
			return true;
		}

		public void Stop() { foreach (AnimationState s in _states.Values) { s.enabled = false; s.time = 0f; } }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.enabled = false; s.time = 0f; } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }
		public bool isPlaying { get { foreach (AnimationState s in _states.Values) if (s.enabled) return true; return false; } }

		public IEnumerator GetEnumerator() { return new List<AnimationState>(_states.Values).GetEnumerator(); }
	}
}
