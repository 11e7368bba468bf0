// Stand-in for UnityEngine's legacy Animation (named states whose time advances with scaled Time.time; no poses).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum AnimationBlendMode { Blend = 0, Additive = 1 }

	public class AnimationClip : Object
	{
		public float length = 1f;
		public float frameRate = 60f;
		public WrapMode wrapMode;
		public AnimationClip() { }
	}

	public class AnimationState
	{
		internal Animation owner;
		float _time, _speed = 1f, _weight;
		bool _enabled;
		internal List<Transform> mixing = new List<Transform>();

		public string name;
		public AnimationClip clip;
		public int layer;
		public WrapMode wrapMode;
		public AnimationBlendMode blendMode;

		internal AnimationState Copy(Animation to)
		{
			AnimationState s = (AnimationState)MemberwiseClone();
			s.owner = to;
			s.mixing = new List<Transform>(mixing);
			return s;
		}

		void Sync() { if (owner != null) owner.Advance(); }
		internal void Raw(bool enabled, float time, float weight) { _enabled = enabled; _time = time; _weight = weight; }
		internal bool RawEnabled { get { return _enabled; } }
		internal float RawTime { get { return _time; } set { _time = value; } }

		public float length { get { return clip != null ? clip.length : 0f; } }
		public float time { get { Sync(); return _time; } set { Sync(); _time = value; } }
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
		public float speed { get { return _speed; } set { Sync(); _speed = value; } }
		public float normalizedSpeed { get { return length > 0f ? _speed / length : 0f; } set { speed = value * length; } }
		public float weight { get { Sync(); return _weight; } set { Sync(); _weight = value; } }
		public bool enabled { get { Sync(); return _enabled; } set { Sync(); _enabled = value; } }

		public void AddMixingTransform(Transform mix, bool recursive = true) { if (!mixing.Contains(mix)) mixing.Add(mix); }
		public void RemoveMixingTransform(Transform mix) { mixing.Remove(mix); }

		public static implicit operator bool(AnimationState exists) { return exists != null; }
	}

	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> _states = new List<AnimationState>();
		int _tag;
		float last = -1f;
		AnimationClip _clip;

		public bool playAutomatically = true;
		public bool animatePhysics;
		public WrapMode wrapMode;

		// Per-instance states (a copied component gets its own copies).
		List<AnimationState> States
		{
			get
			{
				if (Owned.Moved(this, ref _tag))
				{
					List<AnimationState> mine = new List<AnimationState>();
					foreach (AnimationState s in _states) mine.Add(s.owner == this ? s : s.Copy(this));
					_states = mine;
				}
				return _states;
			}
		}

		public AnimationClip clip
		{
			get { return _clip != null ? _clip : States.Count > 0 ? States[0].clip : null; }
			set { _clip = value; if (value != null && Find(value.name) == null) AddClip(value, value.name); }
		}

		// Advances enabled states by the scaled time since the last look; non-looping states stop at their end.
		internal void Advance()
		{
			float now = Time.time, dt = last < 0f ? 0f : now - last;
			last = now;
			if (dt <= 0f || !enabled || !gameObject.activeInHierarchy) return;
			foreach (AnimationState s in States)
			{
				if (!s.RawEnabled) continue;
				float t = s.RawTime + dt * s.speed, len = s.length;
				WrapMode w = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode != WrapMode.Default ? wrapMode : s.clip != null ? s.clip.wrapMode : WrapMode.Default;
				if (w == WrapMode.ClampForever) t = Mathf.Clamp(t, 0f, len);
				else if (w != WrapMode.Loop && w != WrapMode.PingPong && (t >= len || t < 0f)) { s.Raw(false, 0f, 0f); continue; }
				s.RawTime = t;
			}
		}

		AnimationState Find(string name)
		{
			foreach (AnimationState s in States) if (s.name == name) return s;
			return null;
		}

		// A state the game asks for that has no clip gets a blank one of 1 s (missing art).
		AnimationState Get(string name)
		{
			AnimationState s = Find(name);
			if (s != null) return s;
			AnimationClip c = new AnimationClip();
			c.name = name;
			AddClip(c, name);
			return Find(name);
		}

		public AnimationState this[string name] { get { return Get(name); } }

		public void AddClip(AnimationClip clip, string newName)
		{
			Advance();
			AnimationState s = Find(newName);
			if (s == null) { s = new AnimationState(); s.owner = this; s.name = newName; States.Add(s); }
			s.clip = clip;
		}
		public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame, bool addLoopFrame = false) { AddClip(clip, newName); }
		public void RemoveClip(string clipName) { AnimationState s = Find(clipName); if (s != null) States.Remove(s); }
		public void RemoveClip(AnimationClip clip) { States.RemoveAll(s => s.clip == clip); }
		public AnimationClip GetClip(string name) { AnimationState s = Find(name); return s != null ? s.clip : null; }
		public int GetClipCount() { return States.Count; }

		public bool Play() { AnimationClip c = clip; return c != null && Play(c.name); }
		public bool Play(string animation)
		{
			Advance();
			AnimationState s = Get(animation);
			foreach (AnimationState o in States)
				if (o != s && o.layer == s.layer && o.RawEnabled) o.Raw(false, 0f, 0f);
			s.Raw(true, s.RawTime, 1f);
			return true;
		}
		public void CrossFade(string animation, float fadeLength = 0.3f) { Play(animation); }
		public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f)
		{
			Advance();
			AnimationState s = Get(animation);
			s.Raw(true, s.RawTime, targetWeight);
		}

		public void Stop() { Advance(); foreach (AnimationState s in States) s.Raw(false, 0f, 0f); }
		public void Stop(string name) { Advance(); AnimationState s = Find(name); if (s != null) s.Raw(false, 0f, 0f); }
		public void Rewind() { Advance(); foreach (AnimationState s in States) s.RawTime = 0f; }
		public void Rewind(string name) { Advance(); AnimationState s = Find(name); if (s != null) s.RawTime = 0f; }
		public void Sample() { }

		public bool IsPlaying(string name) { AnimationState s = Find(name); return s != null && s.enabled; }
		public bool isPlaying
		{
			get
			{
				Advance();
				foreach (AnimationState s in States) if (s.RawEnabled) return true;
				return false;
			}
		}

		public IEnumerator GetEnumerator() { return new List<AnimationState>(States).GetEnumerator(); }
	}
}
