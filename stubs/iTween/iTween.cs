// Stand-in for the iTween plug-in: Hash and AudioTo only; the tween is a component on the target that updates each frame, then removes itself.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    // Only the ease the game uses; the tween moves at a steady rate.
    public enum EaseType
    {
        linear
    }

    public enum LoopType
    {
        none, loop, pingPong
    }

    AudioSource source;
    float? volumeTo, pitchTo;
    float time = 1f, delay, percent, v0, v1, p0, p1;
    LoopType loopType;
    bool started;

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable(args.Length / 2);
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void AudioTo(GameObject target, Hashtable args)
    {
        args = new Hashtable(args, StringComparer.OrdinalIgnoreCase);
        var tw = target.AddComponent<iTween>();
        tw.source = args["audiosource"] as AudioSource ?? target.GetComponent<AudioSource>();
        if (args["volume"] != null) tw.volumeTo = Convert.ToSingle(args["volume"]);
        if (args["pitch"] != null) tw.pitchTo = Convert.ToSingle(args["pitch"]);
        if (args["time"] != null) tw.time = Convert.ToSingle(args["time"]);
        if (args["delay"] != null) tw.delay = Convert.ToSingle(args["delay"]);
        object l = args["looptype"];
        if (l != null) tw.loopType = l is string ls ? (LoopType)Enum.Parse(typeof(LoopType), ls, true) : (LoopType)l;
    }

    void Update()
    {
        float dt = Time.deltaTime;
        if (delay > 0f)
        {
            if ((delay -= dt) > 0f) return;
            dt = -delay;
            delay = 0f;
        }
        if (!started)
        {
            started = true;
            foreach (iTween other in GetComponents<iTween>())
            {
                // A newer tween that starts takes over from one already running here, as iTween's conflict check does.
                if (other != this && other.started && other.enabled)
                {
                    other.enabled = false;
                    Destroy(other);
                }
            }
            v0 = source.volume;
            p0 = source.pitch;
            v1 = volumeTo ?? v0;
            p1 = pitchTo ?? p0;
        }
        percent = time > 0f ? Mathf.Min(1f, percent + dt / time) : 1f;
        source.volume = v0 + (v1 - v0) * percent;
        source.pitch = p0 + (p1 - p0) * percent;
        if (percent < 1f) return;
        percent = 0f;
        if (loopType == LoopType.pingPong)
        {
            (v0, v1, p0, p1) = (v1, v0, p1, p0);
        }
        else if (loopType == LoopType.none)
        {
            Destroy(this);
        }
    }
}
