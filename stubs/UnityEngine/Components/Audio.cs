// Stand-in for UnityEngine's audio (AudioClip, AudioSource, AudioListener): play state on unscaled time, no sound.
namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioClip : Object
	{
		public float length = 1f;

		public AudioClip() { }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}

	// Plays on unscaled time (realtimeSinceStartup) scaled by pitch; stops when the clip ends unless loop.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop, mute, playOnAwake = true, bypassEffects, ignoreListenerVolume;
		public float volume = 1f, pitch = 1f, minDistance = 1f, maxDistance = 500f;
		public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;

		bool playing;
		float offset, startedAt, oneShotEnd = -1f;

		static float Now { get { return Time.realtimeSinceStartup; } }
		float Length { get { return clip != null ? clip.length : 0f; } }
		float Raw { get { return offset + Mathf.Max(0f, Now - startedAt) * Mathf.Abs(pitch); } }

		void Refresh()
		{
			if (playing && !loop && Raw >= Length) { playing = false; offset = 0f; }
		}

		public bool isPlaying
		{
			get
			{
				Refresh();
				return (playing || Now < oneShotEnd) && enabled && gameObject.activeInHierarchy;
			}
		}

		public float time
		{
			get
			{
				Refresh();
				if (!playing) return offset;
				float t = Raw;
				return loop && Length > 0f ? t % Length : t;
			}
			set
			{
				offset = value;
				startedAt = Now;
			}
		}

		public void Play()
		{
			if (clip == null) return;
			Refresh();
			if (playing || offset >= Length) offset = 0f;
			playing = true;
			startedAt = Now;
		}
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			if (clip == null) return;
			oneShotEnd = Mathf.Max(oneShotEnd, Now + clip.length / Mathf.Max(Mathf.Abs(pitch), 0.0001f));
		}
		public void Pause()
		{
			Refresh();
			if (!playing) return;
			offset = Raw;
			playing = false;
		}
		public void Stop()
		{
			playing = false;
			offset = 0f;
			oneShotEnd = -1f;
		}
	}
}
