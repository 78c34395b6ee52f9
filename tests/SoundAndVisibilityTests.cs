/*
 * Tests independent sounds, collision sounds, PlayMaker audio actions, visibility detectors and
 * invisibility switches. Most tests build their objects inside a registered scene; the first
 * builds them directly. Frames advances time and asserts no engine errors after every step, so a
 * failure surfaces at the frame that caused it. FSMs are put together in code from states, actions
 * and named transitions, and the tests watch ActiveStateName. Visibility is driven by moving
 * detectors in front of or behind the single camera tagged Observer.
 */
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;
using Mode = MultipleInvisibleSwitchControl.ChangeMode;

public class SoundAndVisibilityTests : World
{
    static void Scene(Action build) { EngineHost.RegisterLevel("t", build); EngineHost.LoadFirstLevel(); }
    /// <summary>
    /// Shorthand for the named FsmEvent used in transitions and action fields.
    /// </summary>
    static FsmEvent E(string n) => FsmEvent.GetFsmEvent(n);
    /// <summary>
    /// Clips run at 1000 samples a second, so s seconds is s*1000 samples, e.g. 0.5 s is 500.
    /// </summary>
    static AudioClip Clip(string n, float s) => AudioClip.Create(n, (int)(s * 1000), 1, 1000, false);
    static Fsm Machine(GameObject go) => go.AddComponent<PlayMakerFSM>().Fsm;
    static void Frames(int n) { EngineHost.RunFrames(n); Assert.Empty(EngineHost.Errors); }

    static Camera Observer() => new GameObject("Observer") { tag = "Observer" }.AddComponent<Camera>();

    static VisibilityDetector Detector(string name, Vector3 at, int skip = 0, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.position = at;
        // Each detector gets a renderer with its own Standard material, so material swaps can be
        // compared per object.
        go.AddComponent<Renderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        VisibilityDetector d = go.AddComponent<VisibilityDetector>();
        d.UpdateSkip = skip;
        return d;
    }

    [Fact]
    public void SoundsRemoveThemselvesAndCollisionsPickPitchAndClip()
    {
        AudioClip clip = Clip("beep", 0.5f);
        // Every sound goes in category p5b, limited to two at once, and one frame runs after each.
        IndependentSound Play(float pitch) { var s = IndependentSound.PlayAt(clip, Vector3.one, 1f, pitch, category: "p5b", maxPerCategory: 2); Frames(1); return s; }
        IndependentSound first = Play(1f), second = Play(1f);
        Assert.True(first.GetComponent<AudioSource>().isPlaying);
        // A third sound in the full category pushes out the oldest, first.
        IndependentSound third = Play(2f);
        Frames(1);
        Assert.True(first == null);
        Assert.True(second.GetComponent<AudioSource>().isPlaying && third.GetComponent<AudioSource>().isPlaying);
        // At pitch 2 the 0.5 s clip ends in half the time, so the third is removed before the
        // second, which started earlier at pitch 1.
        Frames(15);
        Assert.True(third == null && second != null);
        Frames(15);
        Assert.True(second == null);
        // Sounds trimmed in the frame they are made never play.
        IndependentSound Make() => IndependentSound.PlayAt(clip, Vector3.one, category: "p5b", maxPerCategory: 2);
        // All three are made before a frame runs; the oldest is trimmed that frame without
        // playing.
        IndependentSound early = Make(), middle = Make(), last = Make();
        Frames(1);
        Assert.True(early == null && last.GetComponent<AudioSource>().isPlaying);

        GameObject can = new GameObject("Can");
        AudioSource src = can.AddComponent<AudioSource>();
        src.playOnAwake = false;
        can.AddComponent<Collider>();
        Rigidbody body = can.AddComponent<Rigidbody>();
        (body.useGravity, body.velocity) = (false, new Vector3(0f, 0f, 5f));
        CollisionSound cs = can.AddComponent<CollisionSound>();
        (cs.Sounds, cs.PitchMap) = (new List<AudioClip> { Clip("k1", 1f), Clip("k2", 1f) }, new Vector2(1f, 2f));
        new GameObject("Wall").AddComponent<Collider>().transform.position = new Vector3(0f, 0f, 1.05f);
        Frames(2);
        // The chosen pitch, 1.5, lies within the PitchMap range of 1 to 2, and the clip played is
        // one of Sounds.
        Assert.True(Mathf.Approximately(src.pitch, 1.5f) && cs.Sounds.Contains(src.clip) && src.isPlaying);
    }

    [Fact]
    public void SoundActionsFinishOnClipEndAndTheFadeDrivesTheClock()
    {
        GameObject speaker = null;
        AudioSource track = null;
        Fsm fsm = null;
        Scene(() =>
        {
            speaker = new GameObject("Speaker");
            track = speaker.AddComponent<AudioSource>();
            (track.clip, track.playOnAwake) = (Clip("song", 5f), false);
            fsm = Machine(speaker);
            fsm.AddState("Play", new PlaySoundEX { clip = Clip("beep", 0.3f), volume = 0.5f }).AddTransition("FINISHED", "Fade");
            fsm.AddState("Fade", new AudioFade { audioSource = track, volume = 0.2f, pitch = 2f, time = 0.5f, delay = 0.1f })
                .AddTransition("FINISHED", "Wait");
            fsm.AddState("Wait", new AudioTimeEvent { time = 1.5f, finishedEvent = E("TIME") })
                .AddTransition("TIME", "Done");
            fsm.AddState("Done", new PlaySoundEX { clip = Clip("long", 1f), finishTime = 0.2f }).AddTransition("FINISHED", "End");
            fsm.AddState("End");
        });
        Frames(5);
        AudioSource added = speaker.GetComponents<AudioSource>()[1];
        // PlaySoundEX plays through a second AudioSource it adds, set fully 3D at the given
        // volume.
        Assert.True(added.isPlaying && added.spatialBlend == 1f && added.volume == 0.5f);
        int frames = 5;
        // Frames are counted from the start, and the 0.3 s beep ends Play after 15 to 17 of them.
        while (fsm.ActiveStateName == "Play" && frames < 30) { Frames(1); frames++; }
        Assert.InRange(frames, 15, 17);
        // By then Fade has already finished and handed over to Wait, and the added source is gone.
        Assert.True(fsm.ActiveStateName == "Wait" && speaker.GetComponents<AudioSource>().Length == 1 && track.isPlaying);
        Frames(3);
        // Volume is still 1 during the 0.1 s delay; within 35 more frames it reaches 0.2 with
        // pitch 2, while the FSM stays in Wait.
        Assert.Equal(1f, track.volume);
        Frames(32);
        Assert.True(Mathf.Approximately(track.volume, 0.2f) && Mathf.Approximately(track.pitch, 2f) && fsm.ActiveStateName == "Wait");
        int wait = 0, done = 0;
        // Counts frames spent in Wait and in Done until End is reached, capped at 60.
        for (; wait + done < 60 && fsm.ActiveStateName != "End"; Frames(1)) if (fsm.ActiveStateName == "Done") done++; else wait++;
        Assert.InRange(wait, 11, 13);
        Assert.InRange(done, 10, 12); // the 1 s clip ends its state once past finishTime
    }

    [Fact]
    public void DetectorsFollowTheObserverCamera()
    {
        VisibilityDetector box = null, cone = null, masked = null;
        VisibilityDetector[] skips = null;
        Fsm fsm = null;
        Scene(() =>
        {
            // ~256 clears bit 8, since 256 is 1 << 8, so the observer does not render layer 8 and
            // Masked is never seen.
            Observer().cullingMask = ~256;
            // This second camera faces backward but is not tagged Observer, so objects behind the
            // observer still count as unseen.
            new GameObject("Other").AddComponent<Camera>().transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            box = Detector("Box", new Vector3(0f, 0f, 5f));
            (masked = Detector("Masked", new Vector3(0f, 0f, 5f))).gameObject.layer = 8;
            cone = Detector("Cone", new Vector3(0f, 0f, 10f));
            (cone.detectionType, cone.OnTriggerAngle, cone.OffTriggerAngle) = (VisibilityDetector.DetectionType.EulerAngle, 10f, 20f);
            // Two detectors with UpdateSkip 2 update every third frame, on frames offset from each
            // other.
            skips = new[] { Detector("S1", Vector3.forward, 2), Detector("S2", Vector3.forward, 2) };
            fsm = Machine(box.gameObject);
            fsm.AddState("Watch", new VisibilityDetectorEvents { FireEventsOnEnter = true, OnBecameVisible = E("SEEN") })
                .AddTransition("SEEN", "Seen");
            fsm.AddState("Seen", new VisibilityDetectorEvents { OnBecameInvisible = E("HIDDEN") }).AddTransition("HIDDEN", "Hidden");
            fsm.AddState("Hidden");
        });
        List<bool> changes = new List<bool>();
        box.OnVisibilityChange += (v, s) => changes.Add(v);
        int[] reliable = new int[2];
        for (int f = 1; f <= 6; f++)
        {
            Frames(1);
            // On the first frame nothing is reliable yet, so Visible is still false.
            if (f == 1) Assert.False(box.VisibilityInfoReliable || box.Visible);
            for (int i = 0; i < 2; i++) if (reliable[i] == 0 && skips[i].VisibilityInfoReliable) reliable[i] = f;
        }
        Array.Sort(reliable);
        Assert.Equal(new[] { 4, 5 }, reliable); // every third frame, staggered
        Assert.True(box.Visible && cone.Visible && !masked.Visible && fsm.ActiveStateName == "Seen");

        foreach ((float deg, bool visible) in new[] { (15f, true), (25f, false), (15f, false), (5f, true) })
        {
            cone.transform.position = Quaternion.Euler(0f, deg, 0f) * new Vector3(0f, 0f, 10f);
            Frames(2);
            Assert.True(cone.Visible == visible, deg + " degrees");
        }
        // Placed behind the observer, the box goes out of view and the FSM moves to Hidden.
        box.transform.position = new Vector3(0f, 0f, -5f);
        Frames(2);
        Assert.True(!box.Visible && fsm.ActiveStateName == "Hidden");
        // The box changed visibility once each way, so exactly two changes were reported.
        Assert.Equal(new[] { true, false }, changes);
    }

    [Fact]
    public void SwitchesChangeOnlyOutOfSightAndTheGroupReportsOnce()
    {
        Material inv = new Material(Shader.Find("Invisible"));
        InvisibilitySwitch a = null, b = null, t = null, u = null;
        MultipleInvisibleSwitch group = null, auto = null;
        Fsm fsm = null, toggler = null;
        GameObject c = null;
        Scene(() =>
        {
            (GlobalData.Data = new GameObject("Global").AddComponent<GlobalData>()).InvisibleMaterial = inv;
            Observer();
            group = new GameObject("Group").AddComponent<MultipleInvisibleSwitch>();
            InvisibilitySwitch Switch(float x, Transform parent)
            {
                VisibilityDetector d = Detector("S", new Vector3(x, 0f, 5f), 0, parent);
                d.gameObject.AddComponent<Collider>();
                InvisibilitySwitch s = d.gameObject.AddComponent<InvisibilitySwitch>();
                // Each switch starts visible, disables its collider when hidden and starts in
                // Disappear mode.
                s.Visible = s.DisableColliders = true;
                s.InitToggleMode = InvisibilitySwitch.ToggleMode.Disappear;
                return s;
            }
            (a, b, t) = (Switch(-1f, group.transform), Switch(1f, group.transform), Switch(0f, null));
            t.InitToggleMode = InvisibilitySwitch.ToggleMode.Toggle;
            (auto = new GameObject("Auto").AddComponent<MultipleInvisibleSwitch>()).AutoToggle = true;
            u = Switch(0f, auto.transform);
            (u.AppearInstantly, u.DisappearInstantly) = (false, false);
            fsm = Machine(group.gameObject);
            // The group FSM steps from AllowDisappear to AllowAppear on GONE, raised when all
            // members are invisible. It then steps to DisappearAndDestroy on BACK, raised when all
            // are visible again.
            foreach (var (m, e, to) in new[] { (Mode.AllowDisappear, "GONE", "AllowAppear"), (Mode.AllowAppear, "BACK", "DisappearAndDestroy"), (Mode.DisappearAndDestroy, "", "") })
                fsm.AddState(m.ToString(), new MultipleInvisibleSwitchControl
                {
                    changeMode = m, finishEvent = MultipleInvisibleSwitchControl.FinishEvent.Never,
                    OnAllInvisible = e == "GONE" ? E(e) : null, OnAllVisible = e == "BACK" ? E(e) : null
                }).AddTransition(e, to);
            c = new GameObject("C");
            c.AddComponent<Renderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            c.AddComponent<Collider>();
            toggler = Machine(c);
            toggler.AddState("Off", new ToggleInvisibility { mode = ToggleInvisibility.Mode.Invisible, DisableColliders = true })
                .AddTransition("FINISHED", "Wait");
            toggler.AddState("Wait").AddTransition("FLIP", "Flip");
            toggler.AddState("Flip", new ToggleInvisibility { mode = ToggleInvisibility.Mode.Toggle });
        });
        List<bool> all = new List<bool>(), autoAll = new List<bool>();
        group.OnAllChanged += (v, s) => all.Add(v);
        auto.OnAllChanged += (v, s) => autoAll.Add(v);
        Material original = b.GetComponent<Renderer>().sharedMaterial;
        // Hidden means the renderer shows the invisible material and the collider is disabled.
        bool Hidden(Component s) => s.GetComponent<Renderer>().sharedMaterial == inv && !s.GetComponent<Collider>().enabled;
        // Moving a switch to z -5 puts it behind the observer and z 5 brings it back in view; two
        // frames pass before the group FSM state is checked.
        void Move(Component s, float z, string state)
        {
            s.transform.position = new Vector3(s.transform.position.x, 0f, z);
            Frames(2);
            Assert.Equal(state, fsm.ActiveStateName);
        }

        Frames(3);
        // The Off state hid C at once, and FINISHED moved the toggler on to Wait.
        Assert.True(a.Visible && b.Visible && !Hidden(a) && Hidden(c.transform) && toggler.ActiveStateName == "Wait");
        c.GetComponent<PlayMakerFSM>().SendEvent("FLIP");
        // SendEvent runs Flip at once: C is visible again before any frame passes.
        Assert.True(c.GetComponent<Renderer>().sharedMaterial != inv && c.GetComponent<Collider>().enabled);
        // t and u are not in the FSM's group, so moving them leaves the group in AllowDisappear.
        void Out(float z) { Move(t, z, "AllowDisappear"); Move(u, z, "AllowDisappear"); }
        Out(-5f);
        // With all of auto's members hidden, auto now allows appearing.
        Assert.True(Hidden(t) && Hidden(u) && auto.ObjectsCanAppear);
        Out(5f);
        Out(-5f);
        Assert.True(t.Visible && !Hidden(t), "a toggle flips each time it leaves sight");
        Assert.True(u.Visible && !Hidden(u) && !auto.ObjectsCanAppear);
        // auto reported all invisible and then all visible, once each.
        Assert.Equal(new[] { false, true }, autoAll);
        Move(a, -5f, "AllowDisappear");
        // Only a left sight, so only a disappears.
        Assert.True(!a.Visible && Hidden(a) && !Hidden(b));
        Move(a, 5f, "AllowDisappear");
        Assert.True(Hidden(a), "seen again, it stays as it is");
        // With a already hidden, b leaving sight makes the whole group invisible: GONE moves the
        // FSM to AllowAppear, and b, now out of sight, reappears.
        Move(b, -5f, "AllowAppear");
        Assert.Equal(new[] { false }, all);
        Assert.True(b.Visible && b.GetComponent<Renderer>().sharedMaterial == original && b.GetComponent<Collider>().enabled);
        Assert.True(Hidden(a), "a is in sight, so it may not appear yet");
        // a leaving sight lets it appear, so all members are visible: BACK moves the FSM to
        // DisappearAndDestroy, which destroys both switches.
        Move(a, -5f, "DisappearAndDestroy");
        Assert.Equal(new[] { false, true, false }, all);
        Assert.True(a == null && b == null);
    }
}
