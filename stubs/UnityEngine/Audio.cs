// Stand-in for the engine's audio (UnityEngine): AudioClip and AudioSource, written from the game's calls; playback is a
// clock that follows the frames at the source's pitch, no sound is made.
using System;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public sealed class AudioClip : Object
    {
        AudioClip() { }

        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        [NonSerialized] float t, delay;
        [NonSerialized] bool playing;
        [NonSerialized] int lastTick = -1;
        float vol = 1f;

        public AudioClip clip { get; set; }
        public float volume { get { return vol; } set { vol = Mathf.Clamp01(value); } }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public float minDistance { get; set; } = 1f;
        public float time { get { return t; } set { t = value; } }
        public bool isPlaying { get { return playing && isActiveAndEnabled; } }

        // Like the engine, a disabled source or one without a clip does not start.
        public void Play() { PlayDelayed(0f); }
        public void PlayDelayed(float delay)
        {
            if (clip == null || !isActiveAndEnabled) return;
            playing = true;
            t = 0f;
            this.delay = delay;
        }
        public void Stop() { playing = false; t = 0f; delay = 0f; }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource s = go.AddComponent<AudioSource>();
            s.clip = clip;
            s.spatialBlend = 1f;
            s.volume = volume;
            s.Play();
            Destroy(go, clip.length);
        }

        // Called once a frame for live sources; tick numbers without a gap mean the source stayed active and enabled.
        internal void Tick(float dt, int tick)
        {
            bool woke = lastTick != tick - 1;
            if (woke && lastTick >= 0) Stop();
            lastTick = tick;
            if (woke && playOnAwake && !playing) Play();
            if (!playing) return;
            if (delay > 0f)
            {
                delay -= dt;
                if (delay > 0f) return;
                dt = -delay;
                delay = 0f;
            }
            float len = clip != null ? clip.length : 0f;
            t += dt * Mathf.Abs(pitch);
            if (t < len) return;
            if (loop && len > 0f) t %= len; else Stop();
        }
    }
}
