// Stand-in for the iTween plug-in: Hash and AudioTo only; the tween is a component on the target that updates each frame, then removes itself.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
        easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
        easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
        easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, easeInBounce, easeOutBounce, easeInOutBounce,
        easeInBack, easeOutBack, easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic, punch
    }

    public enum LoopType
    {
        none, loop, pingPong
    }

    AudioSource source;
    float? volumeTo, pitchTo;
    float time = 1f, delay, percent, v0, v1, p0, p1;
    EaseType easeType = EaseType.easeOutExpo;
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
        object e = args["easetype"], l = args["looptype"];
        if (e != null) tw.easeType = e is string es ? (EaseType)Enum.Parse(typeof(EaseType), es, true) : (EaseType)e;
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
        percent = time > 0f ? percent + dt / time : 1f;
        if (percent > 0.9999f) percent = 1f;
        float k = percent >= 1f ? 1f : Ease(easeType, percent);
        source.volume = v0 + (v1 - v0) * k;
        source.pitch = p0 + (p1 - p0) * k;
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

    static float Ease(EaseType e, float t)
    {
        if (e == EaseType.linear || e == EaseType.punch) return t;
        if (e == EaseType.spring) return (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
        int i = (int)e, family = i < 21 ? i / 3 : 7 + (i - 23) / 3, mode = i < 21 ? i % 3 : (i - 23) % 3;
        if (mode == 0) return EaseIn(family, t);
        if (mode == 1) return 1f - EaseIn(family, 1f - t);
        return t < 0.5f ? EaseIn(family, 2f * t) / 2f : 1f - EaseIn(family, 2f - 2f * t) / 2f;
    }

    static float EaseIn(int family, float t)
    {
        switch (family)
        {
            case 0: case 1: case 2: case 3: return Mathf.Pow(t, family + 2);
            case 4: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case 5: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
            case 6: return 1f - Mathf.Sqrt(1f - t * t);
            case 7: return 1f - BounceOut(1f - t);
            case 8: return t * t * (2.70158f * t - 1.70158f);
            default: return t <= 0f || t >= 1f ? t : -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * 2f * Mathf.PI / 0.3f);
        }
    }

    static float BounceOut(float u)
    {
        if (u < 1f / 2.75f) return 7.5625f * u * u;
        if (u < 2f / 2.75f) return 7.5625f * (u -= 1.5f / 2.75f) * u + 0.75f;
        if (u < 2.5f / 2.75f) return 7.5625f * (u -= 2.25f / 2.75f) * u + 0.9375f;
        return 7.5625f * (u -= 2.625f / 2.75f) * u + 0.984375f;
    }
}
