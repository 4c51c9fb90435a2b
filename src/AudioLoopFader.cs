/*
 * Drives a looping AudioSource's volume and pitch from one fade value. SetFade jumps straight to a
 * value, while FadeTo runs a coroutine that steps fade toward fadeTarget each frame and rewrites
 * the source. Both paths stop playback once volume or pitch reaches zero, and the running flag
 * lets only one fade loop advance at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class AudioLoopFader : MonoBehaviour
{
    public float fadeSpeed = 1;

    public float volumeFactor = 1;
    public float baseVolume = 0;
    public float basePitch = 1;
    public float pitchSemitoneOffset = 0;
    public float pitchFactor = 0;

    float fade = 0;         // current value of the fader
    float fadeTarget = 0;   // fade value to aim for

    bool running = false;

    public float GetFade()
    {
        return fade;
    }

    public void SetFade( float val )
    {
        fadeTarget = val;
        fade = val;
        running = false;
        UpdateAudioSource();

        if (audio.volume == 0 || audio.pitch == 0)
            audio.Stop();
        else if(!audio.isPlaying)
            audio.Play();
    }

    public void FadeTo( float val )
    {
        fadeTarget = val;
        // Each call starts a coroutine, but one that finds running set ends at once, so a loop
        // already in progress simply picks up the new target.
        StartCoroutine( FadeLoop() );
    }

    void Start()
    {
        Assert.NonNull(audio);

        UpdateAudioSource();
        audio.loop = true;
        audio.Play();
    }

    IEnumerator FadeLoop()
    {
        if (!running)
        {
            running = true;

            if (!audio.isPlaying)
                audio.Play();

            while (Mathf.Abs(fadeTarget - fade) > 0.001)
            {
                // Moves at most fadeSpeed units per second; with fadeSpeed 1, fading from 0 to 1
                // takes about one second.
                fade = Mathf.MoveTowards(fade, fadeTarget, Time.deltaTime * fadeSpeed);

                UpdateAudioSource();
                yield return null;
            }

            fade = fadeTarget;
            UpdateAudioSource();

            if (audio.volume == 0 || audio.pitch == 0)
                audio.Stop();

            running = false;
        }
    }

    void UpdateAudioSource()
    {
        audio.volume = baseVolume + volumeFactor * fade;
        // Equal-temperament factor: an offset of 12 semitones doubles the pitch, and -12 halves
        // it.
        float semitonePitch = Mathf.Pow( 2f, pitchSemitoneOffset / 12 );
        audio.pitch = semitonePitch * (basePitch + pitchFactor * fade);
    }
}
