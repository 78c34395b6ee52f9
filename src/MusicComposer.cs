/*
 * Keeps one persistent instance whose GameObject hosts an AudioSource per music clip, mapped in a
 * static dictionary. SetupTracks fades out and removes the current sources and starts the new
 * clips looping together at zero volume. FadeTrack fades one of them in or out, and GlitchMusic
 * warbles and drops them. The coroutines run on the stored instance, so its Awake must have run
 * first.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class MusicComposer : MonoBehaviour {

    /// <summary>
    /// Keyed by clip, so a track list holding the same clip twice throws at Add.
    /// </summary>
    static Dictionary<AudioClip, AudioSource> playingTracks = new Dictionary<AudioClip, AudioSource>();

    static MusicComposer thisobj;

    void Awake() {
        if (GameInit.GameInitialized) {
            return;
        }
        thisobj = this;
        DontDestroyOnLoad(this.gameObject);
    }

    public static void SetupTracks(List<AudioClip> tracks, float fadeoutTime) {
        foreach (var e in playingTracks) {
            thisobj.StartCoroutine(thisobj.FadeTackCo(e.Value, fadeoutTime, true,false, true));
        }
        // Each fade coroutine holds its own source, so clearing the map does not stop the fades.
        playingTracks.Clear();

        foreach (AudioClip c in tracks) {
            AudioSource newSource = thisobj.gameObject.AddComponent<AudioSource>();
            newSource.playOnAwake = false;
            newSource.loop = true;
            newSource.clip = c;
            newSource.volume = 0;
            playingTracks.Add(c, newSource);
            newSource.Play();
        }
    }

    public static void FadeTrack(AudioClip track, float time, bool fadeOut,bool resetTime) {
        if (playingTracks.ContainsKey(track)) {
            thisobj.StartCoroutine(thisobj.FadeTackCo(playingTracks[track], time, fadeOut, resetTime));
        }else {
            Debug.LogWarning("Requesting to Fade unregistered track. " + track);
        }
    }

    IEnumerator FadeTackCo(AudioSource source, float time, bool fadeOut, bool resetTime, bool destroy = false) {
        if (resetTime) {
            source.time = 0;
        }
        float s = source.volume;
        // A fade-in targets an equal share of 0.8, taken when the fade starts: with four tracks
        // each reaches 0.2.
        float t = fadeOut ? 0 : 0.8f / playingTracks.Count;

        float lerp = 0;
        while (lerp < 1) {
            // SetupTracks or GlitchMusic may destroy the source mid-fade.
            if (source == null) {
                break;
            }

            source.volume = Mathf.Lerp(s, t, lerp);

            yield return new WaitForFixedUpdate();
            // Advances by one physics step per fixed update: a time of 2 with 0.02 steps takes 100
            // steps, and a time of zero ends after one step.
            lerp += Time.fixedDeltaTime / time;
        }
        if (source != null) {
            // Snaps to the exact target, since lerp overshoots 1.
            source.volume = t;
            if (destroy) {
                Destroy(source);
            }
        }

    }

    /// <summary>
    /// Silent tracks are dropped at once, and audible ones warble in pitch and fade from their
    /// volume over 3 to 6 seconds, then are dropped too.
    /// </summary>
    public static void GlitchMusic() {
        foreach (var e in playingTracks) {
            if (e.Value.volume > 0) {
                thisobj.StartCoroutine(thisobj.GlitchTrack(e.Value, UnityEngine.Random.Range(3f, 6f)));
            }else {
                e.Value.Stop();
                Destroy(e.Value);
            }
        }
        playingTracks.Clear();
    }

    IEnumerator GlitchTrack(AudioSource source, float time) {
        float lerp = 0;
        float volume = source.volume;
        float seed = UnityEngine.Random.Range(0f,1024f);

        float point = UnityEngine.Random.Range(0f,1024f);
        while (lerp < 1) {
            point += UnityEngine.Random.Range(1f, 10f)*Time.fixedDeltaTime;
            // Pitch swings between 0.5 and 2 by Perlin noise and sinks toward 0 as the fade ends:
            // noise of 0.5 at the halfway point gives 1.25 × 0.5 = 0.625.
            source.pitch = Mathf.Lerp(0.5f, 2f, Mathf.PerlinNoise (point, seed)) * (1-lerp);
            source.volume = volume * Mathf.Clamp01(1 - lerp);

            yield return new WaitForFixedUpdate();
            lerp += Time.fixedDeltaTime / time;
        }
        source.Stop();
        Destroy(source);
    }
}
