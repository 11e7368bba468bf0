/*
 * Plays voice clips in two ways. The static methods pick a random taunt name from one of four
 * arrays, chosen by mode and by whether the taunt is positive. They load the clip from Resources
 * using the matching path prefix and play it on the caller's AudioSource, but only while the
 * static vfxOn flag is set. The instance methods are reached through the lazily created Instance
 * and play positional clips through AudioUtils at a random pitch. They throttle playback so a new
 * clip starts only after the previous one's length has passed. The timeout variant also waits 2 s
 * longer. That throttle state lives on the instance.
 */
using UnityEngine;
using System;

public class VoiceManager
{
    private static VoiceManager instance;

	const string TAUNTS_VERSUS_PATH_POSITIVE = "VFX/Taunts/Versus/Positive/";
	const string TAUNTS_VERSUS_PATH_NEGATIVE = "VFX/Taunts/Versus/Negative/";
	
	const string TAUNTS_COOP_PATH_POSITIVE = "VFX/Taunts/COOP/Positive/";
	const string TAUNTS_COOP_PATH_NEGATIVE = "VFX/Taunts/COOP/Negative/";

    readonly static string[] TauntsVersusPositive = {"Excuisite", "Flawless", "Sweet"};
	
    readonly static string[] TauntsVersusNegative = {"BadLuck", "HadToHurt", "NastyBoy", "WhatKnightAreYou", "Woopsie"};
	
    readonly static string[] TauntsCoopPositive = {"DoingGreat", "Excellent", "GreatJob", "NiceShot", "ThatsIt", "ThatsMoreLikeIt", "ThatsMyBoy", "WellDone", "Yes"};
	
    readonly static string[] TauntsCoopNegative = {"GetAMoveOn", "MuffinsAreGood", "Noo", "TryAgain"};
	
	private static bool vfxOn = true;
	public static bool VfxOn
	{
		set
		{
			vfxOn = value;
		}
	}

    const float TIMEOUT_BETWEEN_PLAYS = 2f;

    private float currentAudioLength;
    /// <summary>
    /// A start of -1 with a length of 0 lets PlayVoice run once Time.time exceeds -1.
    /// PlayVoiceWithTimeout needs Time.time above -1 + 0 + 2 = 1.
    /// </summary>
    private float lastPlayStartTime = -1f;

    public static void PlayTaunt(AudioSource audioSource, bool versusMode, bool positiveTaunt)
    {
        if (versusMode)
        {
            if (positiveTaunt)
            {
				// Random.Range with int arguments excludes the maximum, so the index runs from 0
				// to Length - 1.
				PlayLadyVoice(audioSource, ResourceLoader.LoadAudioClip(TAUNTS_VERSUS_PATH_POSITIVE + TauntsVersusPositive[UnityEngine.Random.Range(0, TauntsVersusPositive.Length)]));
            }
            else
            {
				PlayLadyVoice(audioSource, ResourceLoader.LoadAudioClip(TAUNTS_VERSUS_PATH_NEGATIVE + TauntsVersusNegative[UnityEngine.Random.Range(0, TauntsVersusNegative.Length)]));
            }
        }
        else
        {
            if (positiveTaunt)
            {
				PlayLadyVoice(audioSource, ResourceLoader.LoadAudioClip(TAUNTS_COOP_PATH_POSITIVE + TauntsCoopPositive[UnityEngine.Random.Range(0, TauntsCoopPositive.Length)]));
            }
            else
            {
				PlayLadyVoice(audioSource, ResourceLoader.LoadAudioClip(TAUNTS_COOP_PATH_NEGATIVE + TauntsCoopNegative[UnityEngine.Random.Range(0, TauntsCoopNegative.Length)]));
            }
        }
    }

    public static VoiceManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new VoiceManager();
            }
            return instance;
        }
    }
	
	public static void StopLadyVoice(AudioSource audioSource)
	{
		if (audioSource.isPlaying)
			audioSource.Stop();
	}
	
	public static void PlayLadyVoice(AudioSource audioSource, AudioClip audioClip)
	{
        if (vfxOn)
		{
			// Stopping first makes the new clip replace whatever this source was playing.
			if (audioSource.isPlaying)
				audioSource.Stop();
	
			audioSource.clip = audioClip;
			audioSource.Play();
		}
	}
	
	public static void PlayLadyTaunt(AudioSource audioSource, AudioClip audioClip)
	{
	    if (vfxOn)
	    {
	        // PlayOneShot layers the clip over whatever the source is playing, without changing
	        // its assigned clip.
	        audioSource.PlayOneShot(audioClip);
        }
	}

    public void PlayVoiceWithTimeout(AudioClip audioClip, Vector3 position)
    {
        // For example, with a last start of 10 and a length of 1.5, the next play is allowed once
        // Time.time passes 13.5.
        if (Time.time - lastPlayStartTime - currentAudioLength - TIMEOUT_BETWEEN_PLAYS > 0)
        {
            // The pitch falls between 0.7 and 1.3. This call checks AudioUtils.SfxOn rather than
            // vfxOn, and the timestamps below update even if it plays nothing.
            AudioUtils.PlayClipAtPointWithPitchAndVolume(audioClip, position, 1 + UnityEngine.Random.Range(-0.3f, 0.3f), 1.3f);
            lastPlayStartTime = Time.time;
            // The unscaled clip length is stored, even though pitch changes the real playback
            // time.
            currentAudioLength = audioClip.length;
        }
    }
	
	public void PlayVoice(AudioClip audioClip, Vector3 position)
	{
		// Unlike the timeout variant, this check adds no gap, so a new clip may start as soon as
		// the previous length has passed.
		if (Time.time - lastPlayStartTime - currentAudioLength > 0)
		{
			AudioUtils.PlayClipAtPointWithPitchAndVolume(audioClip, position, 1 + UnityEngine.Random.Range(-0.2f, 0.2f), 1.3f);
			lastPlayStartTime = Time.time;
			currentAudioLength = audioClip.length;
		}
	}
}
