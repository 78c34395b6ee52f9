using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class SetPieceTests : World
{
    static void Level(Action build)
    {
        EngineHost.RegisterLevel("Set", build);
        EngineHost.LoadFirstLevel();
    }

    static GameObject Go(string name, Transform parent = null, Vector3 pos = default(Vector3))
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.localPosition = pos;
        return go;
    }

    static AudioClip Clip() { return AudioClip.Create("clip", 441000, 1, 44100, false); }

    static AudioSource Sound(GameObject go, bool loop = false)
    {
        AudioSource a = go.AddComponent<AudioSource>();
        a.clip = Clip();
        a.playOnAwake = false;
        a.loop = loop;
        return a;
    }

    // The player's head with the "Observer" camera the visibility detectors listen to.
    static Transform Head()
    {
        GameObject h = Go("Head");
        h.AddComponent<PlayerHead>();
        h.AddComponent<Camera>().tag = "Observer";
        h.tag = "Observer";
        return h.transform;
    }

    static Rigidbody Body(GameObject go, float size = 1f)
    {
        Rigidbody rb = go.AddComponent<Rigidbody>();
        rb.useGravity = false;
        go.AddComponent<Collider>().size = Vector3.one * size;
        return rb;
    }

    // A SwapObjects whose children carry the given colour keys.
    static SwapObjects Keys(Transform parent, string name, bool keyed, params string[] keys)
    {
        SwapObjects s = Go(name, parent).AddComponent<SwapObjects>();
        s.Keyed = keyed;
        foreach (string k in keys) Go(k, s.transform).AddComponent<SwappableObject>().Key = k;
        return s;
    }

    static void Hold(GravItem item)
    {
        typeof(PlayerInteraction).GetProperty("heldItem", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(PlayerInteraction.Current, item);
    }

    [Fact]
    public void SpikeLinesSpawnPulseShakeAndHide()
    {
        LineInit init = null;
        Transform head = null;
        Level(() =>
        {
            head = Head();
            GameObject pulse = Go("Pulse");
            Sound(pulse, true);
            EngineHost.MakePrefab(pulse);
            GameObject line = Go("Line");
            Go("LineMesh", line.transform);
            Go("EndA", line.transform, new Vector3(0, 0, -4));
            Go("EndB", line.transform, new Vector3(0, 0, 4));
            Body(line, 0.2f).isKinematic = true;
            line.GetComponent<Collider>().isTrigger = true;
            line.AddComponent<LineControl>().Pulse_prefab = pulse;
            EngineHost.MakePrefab(line);
            init = Go("Lines").AddComponent<LineInit>();
            init.Prefab = line;
            init.SpikerPrefab = EngineHost.MakePrefab(Go("Spiker"));
            init.Count = 12;
            init.SpikerCount = 3;
            init.ShakeMagnitude = 0.5f;
            init.MonsterShakeTime = 1f;
        });
        int fired = 0;
        init.OnTrigger += s => fired++;
        init.Trigger();
        EngineHost.RunFrames(8);
        LineControl[] lines = init.GetComponentsInChildren<LineControl>();
        Assert.Equal(1, fired);
        Assert.Equal(12, lines.Length);
        Assert.Equal(3, init.transform.Cast<Transform>().Count(t => t.name == "Spiker(Clone)"));
        Assert.All(lines, l => Assert.InRange(l.transform.localPosition.magnitude, 0.999f, 3.001f));
        Assert.True(LineInit.PulseCount > 0);

        // A "LineBlock" trigger removes a line that is still sliding in.
        Assert.NotEqual(0f, lines[0].transform.Find("LineMesh").localPosition.y);
        GameObject block = Go("LineBlock", null, lines[0].transform.position);
        block.AddComponent<Collider>().isTrigger = true;
        block.GetComponent<Collider>().size = Vector3.one * 0.01f;
        EngineHost.RunFrames(2);
        Assert.True(lines[0] == null);
        Assert.Equal(11, init.GetComponentsInChildren<LineControl>().Length);
        Object.Destroy(block);

        // Pulses sound only near the head while they run along the lines; the lines settle and drop their physics.
        int near = 0, far = 0;
        for (int i = 0; i < 100; i++)
        {
            EngineHost.RunFrames(1);
            foreach (AudioSource a in Object.FindObjectsOfType<AudioSource>())
            {
                float d = Vector3.Distance(a.transform.position, head.position);
                if (a.isPlaying && d < 3f) near++;
                if (!a.isPlaying && d > 3.1f) far++;
            }
        }
        Assert.True(near > 0 && far > 0);
        Assert.All(lines.Skip(1), l =>
        {
            Assert.Equal(Vector3.zero, l.transform.Find("LineMesh").localPosition);
            Assert.Null(l.GetComponent<Collider>());
            Assert.Null(l.GetComponent<Rigidbody>());
        });

        // The monster shake moves the whole set and ends where it began.
        init.Trigger();
        float moved = 0f;
        for (int i = 0; i < 55; i++)
        {
            EngineHost.RunFrames(1);
            moved = Mathf.Max(moved, init.transform.localPosition.magnitude);
        }
        Assert.True(moved > 0.05f);
        Assert.Equal(Vector3.zero, init.transform.localPosition);

        // Hiding waits for the pulses to drain, then every line shrinks away and OnTrigger fires.
        init.Trigger();
        EngineHost.RunSeconds(7.5f);
        Assert.Equal(1, fired);
        Assert.All(lines.Skip(1), l => Assert.Equal(Vector3.one, l.transform.localScale));
        EngineHost.RunSeconds(1.1f);
        Assert.Equal(2, fired);
        Assert.Contains(lines, l => l != null && l.transform.localScale.x < 1f && l.transform.localScale.y == 1f);
        EngineHost.RunSeconds(1.2f);
        Assert.Empty(Object.FindObjectsOfType<LineControl>());
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void BlowingAsteroidsBurnWhenLookedAtAndExplodeWhileClumping()
    {
        BlowingAsteroidControl ctl = null;
        Transform head = null;
        Level(() =>
        {
            head = Head();
            head.GetComponent<Camera>().fieldOfView = 110;
            GameObject rock = Go("Asteroid");
            rock.AddComponent<Renderer>();
            Body(rock);
            rock.AddComponent<VisibilityDetector>().AlwaysCalculateMinAngle = true;
            rock.AddComponent<SwapObjects>();
            BlowingAsteroid ba = rock.AddComponent<BlowingAsteroid>();
            ba.LavaBlubSFX = Clip();
            ba.KettleSFX = Clip();
            ba.Explosions = new List<GameObject> { EngineHost.MakePrefab(Go("Explosion")) };
            ctl = Go("Asteroids").AddComponent<BlowingAsteroidControl>();
            ctl.Prefab = EngineHost.MakePrefab(rock);
            ctl.Parent = ctl.transform;
            ctl.Count = 12;
            ctl.MinRadius = 10;
            ctl.MaxRadius = 14;
            ctl.ClumpingTarget = Go("Target").transform;
        });
        int exploded = 0;
        ctl.OnTrigger += s => exploded++;
        ctl.Trigger();
        BlowingAsteroid[] rocks = ctl.GetComponentsInChildren<BlowingAsteroid>();
        Assert.Equal(12, rocks.Length);
        Assert.All(rocks, r => Assert.InRange(r.transform.position.magnitude, 9.999f, 14.001f));
        EngineHost.RunFrames(2);
        Assert.All(rocks, r =>
        {
            Assert.False(r.GetComponent<Rigidbody>().isKinematic);
            Assert.Equal(r.GetComponent<Rigidbody>().mass * Vector3.one, r.transform.localScale);
        });

        // Clumping pulls toward the target; the nearest asteroid looked at burns, then explodes.
        BlowingAsteroid hot = rocks.OrderBy(r => r.transform.position.magnitude).First();
        Vector3 start = hot.transform.position;
        ctl.ClumpingTarget.position = start * 1.5f;
        ctl.Trigger();
        head.rotation = Quaternion.LookRotation(start);
        EngineHost.RunSeconds(1f);
        Assert.InRange(hot.GetComponent<Renderer>().material.GetFloat("_Burn"), 0.4f, 0.6f);
        Assert.True(hot.GetComponentsInChildren<AudioSource>()[0].isPlaying);
        Assert.All(rocks, r => Assert.True(r.GetComponent<Rigidbody>().drag > 0f));
        int frames = 0;
        while (hot != null && frames++ < 100) EngineHost.RunFrames(1);
        Assert.Equal(1, exploded);
        GameObject blast = GameObject.Find("Explosion(Clone)");
        Assert.True(Vector3.Distance(blast.transform.position, start) < 1f);
        Rigidbody pushed = rocks.Where(r => r != null && r.GetComponent<VisibilityDetector>().Visible
            && Vector3.Distance(r.transform.position, blast.transform.position) < 10f).Select(r => r.GetComponent<Rigidbody>()).First();
        EngineHost.RunFrames(1);
        Assert.True(Vector3.Dot(pushed.velocity, pushed.position - blast.transform.position) > 10f);

        // The respawn waits hidden at the start; unseen while clumping, it and the pushed one respawn silently.
        BlowingAsteroid again = ctl.GetComponentsInChildren<BlowingAsteroid>().Single(r => Vector3.Distance(r.transform.position, start) < 0.1f);
        EngineHost.RunFrames(3);
        Assert.True(again.GetComponent<Rigidbody>().isKinematic);
        Assert.False(again.GetComponent<Collider>().enabled);
        head.rotation = Quaternion.LookRotation(-start);
        EngineHost.RunFrames(3);
        Assert.True(again == null && pushed == null);
        Assert.Equal(1, exploded);
        Assert.Single(GameObject.FindGameObjectsWithTag("Untagged"), g => g.name == "Explosion(Clone)");
        Assert.Equal(12, ctl.GetComponentsInChildren<BlowingAsteroid>().Length);
        Assert.Contains(ctl.GetComponentsInChildren<BlowingAsteroid>(), r => Vector3.Distance(r.transform.position, start) < 0.1f);

        // Release: no clumping and no drag.
        ctl.Trigger();
        EngineHost.RunFrames(2);
        Assert.All(ctl.GetComponentsInChildren<BlowingAsteroid>(), r =>
        {
            Assert.False(r.Clumping);
            Assert.Equal(0f, r.GetComponent<Rigidbody>().drag);
        });
        Assert.Empty(EngineHost.Errors);
    }
}
