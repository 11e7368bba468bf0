/*
 * Plays sound effects on a temporary object that destroys itself, and only while the static sfxOn
 * flag is set; every caller shares that flag. The public play methods check the flag and pass the
 * work to the private PlayOneShotDestroy overloads. Each overload creates an object at the given
 * position and attaches an AudioSource with linear rolloff out to 40 units. It starts playback and
 * schedules the object's destruction for when the clip ends. The looping helpers work instead on
 * an AudioSource the caller owns.
 */
using UnityEngine;

public class AudioUtils
{
	private static bool sfxOn = true;
	public static bool SfxOn
	{
		get
		{
			return sfxOn;
		}
		set
		{
			sfxOn = value;
		}
	}
	
	public static void PlayClipAtPoint(AudioClip soundClip, Vector3 position)
	{
        if (sfxOn)
        {
		    PlayOneShotDestroy(soundClip, position);
		}
	}

    public static void PlayClipAtPointWithPitchAndVolume(AudioClip soundClip, Vector3 position, float pitch, float volume)
    {
        if (sfxOn)
        {
            PlayOneShotDestroy(soundClip, position, pitch, volume);	
        }
    }

	private static void PlayOneShotDestroy(AudioClip soundClip, Vector3 position)
	{
        if (sfxOn)
        {
		    GameObject go = new GameObject("Custom One shot audio");
		    go.transform.position = position;
		    AudioSource source = (AudioSource) go.AddComponent (typeof (AudioSource));
		    source.clip = soundClip;
		    source.bypassEffects = true;
		    source.maxDistance = 40.0f;
		    source.rolloffMode = AudioRolloffMode.Linear;
		    source.Play ();
		    // The delay equals the clip length, which matches playback at the default pitch of 1.
		    // Destroying the object sooner would cut the sound off.
		    Object.Destroy (go, soundClip.length);
        }
	}
	
	private static void PlayOneShotDestroy(AudioClip soundClip, Vector3 position, float pitch, float volume)
	{
	    if (sfxOn)
	    {
		    GameObject go = new GameObject("Custom One shot audio");
		    go.transform.position = position;
		    AudioSource source = (AudioSource) go.AddComponent (typeof (AudioSource));
		    source.clip = soundClip;
		    // A negative pitch plays the clip backwards, so playback starts at the clip's end
		    // rather than at time 0.
		    if (pitch < 0)
		    	source.time = soundClip.length;
		    source.bypassEffects = true;
		    source.maxDistance = 40.0f;
		    source.pitch = pitch;
		    source.volume = volume;
		    source.rolloffMode = AudioRolloffMode.Linear;
		    source.Play ();
		    // Real playback time scales with the pitch's size. A 2 s clip lasts 4 s at pitch 0.5
		    // and 1 s at pitch -2.
		    Object.Destroy (go, soundClip.length / Mathf.Abs(pitch));
	    }
	}

	public static void PlaySoundClip(AudioSource audioSource, AudioClip soundClip)
	{
        if (sfxOn)
        {
		    // Only the source's position is used. The clip plays on a new temporary object, not on
		    // audioSource itself.
		    PlayOneShotDestroy(soundClip, audioSource.transform.position);	
        }
	}
	
	public static void PlayLoopingSound(AudioSource audioSource, AudioClip soundClip)
	{
        if (sfxOn)
        {
            // Stopping comes before a clip swap. When the clip is already assigned, the assignment
            // is left as it is.
            if (audioSource.clip != soundClip)
            {
                audioSource.Stop();
                audioSource.clip = soundClip;
            }
            audioSource.loop = true;
            audioSource.Play();
        }
	}

    public static void StopLoopingSound(AudioSource audioSource, AudioClip soundClip)
    {
        audioSource.loop = false;

        // Looping is cleared in every case, but the source stops at once only if it holds this
        // clip. Any other clip finishes its current pass.
        if (audioSource.clip == soundClip)
        {
            audioSource.Stop();
        }
    }
	
	public static void StopLoopingSounds(AudioSource audioSource)
	{
		// Clearing loop lets the current pass end on its own instead of stopping it abruptly.
		audioSource.loop = false;
	}
}
