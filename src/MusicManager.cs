/*
 * Controls one gameplay music AudioSource. It can start the music at the pause-menu volume, fade
 * the volume between the pause-menu and gameplay levels, fade the pitch, or stop it. The static
 * musicOn flag can only be set and is shared by all instances. It gates starting and fading.
 * FadePitch starts its own coroutine, while the caller must run FadeGameplayMusic with
 * StartCoroutine. Volume fades measure realtimeSinceStartup, so they advance even when
 * Time.timeScale is zero. The pitch fade uses the scaled Time.deltaTime.
 */
using UnityEngine;
using System.Collections;

public class MusicManager : MonoBehaviour
{
    public AudioSource gamePlayAudioSource;
	public AudioClip gamePlayAudioClip;
	public float musicFadeOutLength;
	public float musicFadeInLength;
	public float volumeGamePlayMusic = 0f;
	public float volumePauseMenuMusic;
	
	private static bool musicOn = true;
		
	public static bool MusicOn
	{
		set
		{
			musicOn = value;
		}
	}
	public void FadePitch(float targetPitch, float fadeTime)
	{
		StartCoroutine(FadePitchCR(targetPitch,fadeTime));
	}
	
	IEnumerator FadePitchCR(float targetPitch, float fadeTime)
	{
		float currentPitch = this.gamePlayAudioSource.pitch;
		float timer = fadeTime;
		while(timer > 0)
		{
			// The lerp weight timer/fadeTime falls from 1 to 0. For a start pitch of 1, a target
			// of 0.5 and a fadeTime of 2, the pitch is 0.75 when the timer reaches 1. A fadeTime
			// of zero or less skips the loop.
			gamePlayAudioSource.pitch = Mathf.Lerp(targetPitch, currentPitch, timer/fadeTime);
			timer -= Time.deltaTime;	
			yield return null;
		}
	}	
	
	public void StopMusic()
	{
		this.gamePlayAudioSource.Stop();	
	}
	
	public void StartMusic()
	{
		if (musicOn)
		{
            AudioSource audioSource = this.gamePlayAudioSource;
            AudioClip audioClip = gamePlayAudioClip;
            if (audioSource.clip != audioClip)
                audioSource.clip = audioClip;
            // The volume resets to the pause-menu level on every call, even if the music is
            // already playing. A later fade-in raises it.
            audioSource.volume = volumePauseMenuMusic;
            if (!audioSource.isPlaying)
                audioSource.Play();                
		}
	}

	public IEnumerator FadeGameplayMusic(bool fadeIn)
	{
		AudioSource audioSource = this.gamePlayAudioSource;
		AudioClip audioClip = this.gamePlayAudioClip;
        if (audioSource.clip != audioClip)
            audioSource.clip = audioClip;
        // The clip is assigned and started before musicOn is checked. When music is off, the else
        // branch stops it again.
        if (!audioSource.isPlaying)
            audioSource.Play();
		if (musicOn)
		{
            if (!fadeIn)
            { 
                float fadeTime = musicFadeOutLength;
                float initVolume = audioSource.volume;
                float timer = fadeTime;
                float lastTime = Time.realtimeSinceStartup;
                float deltaTime = 0f;
				while (timer > 0)
                {
					// This is unscaled real time elapsed since the previous frame.
					deltaTime = Time.realtimeSinceStartup - lastTime;
					timer -= deltaTime;
					lastTime = Time.realtimeSinceStartup;
					
                    // The volume moves linearly from initVolume to volumePauseMenuMusic. For
                    // example, with an initVolume of 1, a pause level of 0.2, a fadeTime of 2 and
                    // a timer of 0.5, the volume is 0.2 + 0.8 × 0.25 = 0.4.
                    audioSource.volume = volumePauseMenuMusic + (initVolume - volumePauseMenuMusic) * timer / fadeTime;
                    yield return null;
                }
            }
            else
            {
                float fadeTime = musicFadeInLength;
                float initVolume = audioSource.volume;
                float timer = fadeTime;
                float lastTime = Time.realtimeSinceStartup;
                float deltaTime = 0f;
                while (timer > 0)
				{	
					deltaTime = Time.realtimeSinceStartup - lastTime;
					timer -= deltaTime;
					lastTime = Time.realtimeSinceStartup;
					
                    // This is the same linear fade, aimed at the gameplay volume.
                    audioSource.volume = volumeGamePlayMusic + (initVolume - volumeGamePlayMusic) * timer / fadeTime;
                    yield return null;
                }
            }
        }
        else
        {
            if ( audioSource.isPlaying )
                audioSource.Stop();
        }
    }
}
