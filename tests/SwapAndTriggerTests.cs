/*
 * Builds small scenes in code, registered and loaded as level "t", and steps them frame by frame.
 * The tests cover swapped objects driven by keys, trigger and sphere checks with an attract field,
 * timed disposal, bursts of instances, movie playback and the info text. Frames checks
 * EngineHost.Errors after every run, so any engine error fails at the step that caused it. Box
 * makes either a plain trigger cube or a cube with a gravity-free rigidbody. Objects built inside
 * Scene are handed out through captured locals, which are set by the time Scene returns because
 * the level loads at once.
 */
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;
using KeyMode = UpdateSwapObjectsKeys.Mode;
using When = AutoDispose.When;
using Do = AutoDispose.Action;

public class SwapAndTriggerTests : World
{
    /// <summary>
    /// Registers the builder and loads it immediately, so the scene's objects exist as soon as
    /// Scene returns.
    /// </summary>
    static void Scene(Action build) { EngineHost.RegisterLevel("t", build); EngineHost.LoadFirstLevel(); }
    static FsmEvent E(string n) => FsmEvent.GetFsmEvent(n);
    static Fsm Machine(GameObject go) => go.AddComponent<PlayMakerFSM>().Fsm;
    static void Frames(int n) { EngineHost.RunFrames(n); Assert.Empty(EngineHost.Errors); }

    static GameObject Box(Vector3 at, float size = 1f, bool? kinematic = null)
    {
        GameObject go = new GameObject("Box");
        go.transform.position = at;
        Collider c = go.AddComponent<Collider>();
        (c.isTrigger, c.size) = (kinematic == null, Vector3.one * size);
        if (kinematic == null) return go;
        Rigidbody rb = go.AddComponent<Rigidbody>();
        (rb.isKinematic, rb.useGravity) = (kinematic.Value, false);
        return go;
    }

    [Fact]
    public void SwapObjectsFollowKeysSetByActions()
    {
        SwapObjects swap = null;
        GameObject[] kids = new GameObject[4];
        PlayMakerFSM keys = null;
        Fsm listen = null;
        Scene(() =>
        {
            GameObject root = new GameObject("Root");
            swap = new GameObject("Swap").AddComponent<SwapObjects>();
            swap.transform.parent = root.transform;
            // K0 has key "a" and K1 key "b". K2 has no SwappableObject. K3 has key "a" but is in
            // ObjectPool.
            string[] k = { "a", "b", null, "a" };
            for (int i = 0; i < 4; i++)
            {
                kids[i] = new GameObject("K" + i);
                kids[i].transform.parent = swap.transform;
                if (k[i] != null) kids[i].AddComponent<SwappableObject>().Key = k[i];
            }
            swap.ObjectPool.Add(kids[3]);
            (swap.Keyed, swap.AllowedKeys) = (true, new List<string> { "a" });
            keys = root.AddComponent<PlayMakerFSM>();
            keys.Fsm.AddState("Idle").AddTransition("Add", "Add").AddTransition("Set", "Set").AddTransition("Remove", "Remove");
            // Add " b , ," adds only "b", with blanks dropped. Each mode state returns to Idle on
            // FINISHED.
            foreach (var (m, s) in new[] { (KeyMode.Add, " b , ,"), (KeyMode.Set, "*"), (KeyMode.Remove, "a, *") })
                keys.Fsm.AddState(m.ToString(), new UpdateSwapObjectsKeys { mode = m, CommaSeparatedKeys = s, DoForAllChildren = true })
                    .AddTransition("FINISHED", "Idle");
            listen = Machine(swap.gameObject);
            // A persistent listener goes to Got on KEYS, and BACK returns it to Listen.
            listen.AddState("Listen", new SwapObjectsEvents { OnKeysChanged = E("KEYS"), Persistent = true }).AddTransition("KEYS", "Got");
            listen.AddState("Got").AddTransition("BACK", "Listen");
        });
        int changes = 0;
        swap.OnKeysChanged += s => changes++;
        // Triggers one swap and returns the index of the active child other than K3, or -1 if none
        // is active.
        int Next() { swap.Trigger(); return Array.FindIndex(kids, g => g.activeSelf && g != kids[3]); }

        Frames(1);
        // Only K0 holds an allowed key at first. The pooled K3 stays active.
        Assert.True(kids[0].activeSelf && !kids[1].activeSelf && !kids[2].activeSelf && kids[3].activeSelf, "K3 is excluded");
        Assert.Equal(0, Next());
        keys.SendEvent("Add");
        Assert.Equal(new[] { "a", "b" }, swap.AllowedKeys);
        Frames(1);
        // After Add, one frame delivers KEYS. The next swap picks K1 and the active key becomes
        // "b".
        Assert.True(listen.ActiveStateName == "Got" && Next() == 1 && swap.ActiveKey == "b");
        swap.AddKey("");
        swap.RemoveKey("b"); // two changes, one event
        Frames(2);
        // Counts two: one for Add, one for the pair of changes made within a single frame.
        Assert.Equal(2, changes);
        listen.Owner.SendEvent("BACK");
        Assert.Equal("Got", listen.ActiveStateName); // the change kept while away is sent on return
        // With "a" and "" allowed, the swaps go to K2, which has no SwappableObject, under key "",
        // and then back to K0.
        Assert.True(Next() == 2 && swap.ActiveKey == "" && Next() == 0);
        keys.SendEvent("Set");
        Assert.Equal(1, Next());
        keys.SendEvent("Remove");
        Assert.True(swap.AllowedKeys.Count == 0 && Next() == 1);
        swap.Randomized = true;
        swap.SetKeys(new List<string> { "*" });
        // The old last is read before the assignment, so each of the six random swaps must differ
        // from the previous one, starting from 1.
        for (int i = 0, last = 1; i < 6; i++) Assert.NotEqual(last, last = Next());
    }

    [Fact]
    public void TriggerEventsFilterByTagAndFieldsPull()
    {
        GameObject zone = null, player = null, rock = null, near = null, far = null;
        Fsm gate = null, watch = null, sphere = null;
        // FSM variables shared with the watcher and the sphere check, so the test can read what
        // the actions store.
        var (inside, who, count) = (new FsmBool { Name = "in" }, new FsmGameObject { Name = "who" }, new FsmInt { Name = "n" });
        Scene(() =>
        {
            zone = Box(Vector3.zero, 2f);
            gate = Machine(zone);
            gate.AddState("Out", new TriggerEventEX { collideTag = "Player", onEnterEvent = E("IN") }).AddTransition("IN", "In");
            gate.AddState("In", new TriggerEventEX { collideTag = "Player", onExitEvent = E("OUT") }).AddTransition("OUT", "Out");
            watch = Machine(new GameObject("Watcher"));
            FsmOwnerDefault target = new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = zone };
            // Watches the zone from another object, storing whether a Player is inside and which
            // collider it is.
            watch.AddState("Watch", new TriggerEventEX { gameObject = target, collideTag = "Player", storeSomethingInside = inside, storeCollider = who })
                .AddTransition("STOP", "Idle");
            watch.AddState("Idle");
            sphere = Machine(new GameObject("Sphere"));
            // Checks every frame within radius 0.5 around the origin and counts the colliders
            // tagged Player.
            sphere.AddState("Check", new CheckSphere
            {
                Position = Vector3.zero, Radius = 0.5f, CheckForTag = "Player", OnColliderPresent = E("HIT"),
                StoreNumberOfObjects = count, EveryFrame = true
            }).AddTransition("HIT", "Hit");
            sphere.AddState("Hit");
            player = Box(new Vector3(5f, 0f, 0f), 1f, true);
            player.tag = "Player";
            rock = Box(new Vector3(-5f, 0f, 0f), 1f, true);
            // A size-6 field centred at x 20. The near body is 1 to its right and the far body 2
            // to its left.
            Box(new Vector3(20f, 0f, 0f), 6f).AddComponent<AttractForceField>().Strength = 5f;
            near = Box(new Vector3(21f, 0f, 0f), 1f, false);
            far = Box(new Vector3(18f, 0f, 0f), 1f, false);
        });
        bool Relays() => zone.GetComponent<TriggerOnEnterRelay>() != null && zone.GetComponent<TriggerOnStayRelay>() != null;
        Frames(2);
        // Both enter and stay relays are on the zone, and there is no exit relay.
        Assert.True(Relays() && zone.GetComponent<TriggerOnExitRelay>() == null);
        // The untagged rock at the centre fires nothing and is not counted.
        rock.transform.position = Vector3.zero;
        Frames(2);
        Assert.True(gate.ActiveStateName == "Out" && !inside.Value && sphere.ActiveStateName == "Check" && count.Value == 0);
        // A unit box at x 0.5 overlaps both the zone and the sphere of radius 0.5.
        player.transform.position = new Vector3(0.5f, 0f, 0f);
        Frames(2);
        Assert.True(gate.ActiveStateName == "In" && inside.Value && who.Value == player && sphere.ActiveStateName == "Hit" && count.Value == 1);
        Frames(3);
        Assert.True(inside.Value, "kept by the stay messages");
        player.transform.position = new Vector3(5f, 0f, 0f);
        Frames(2);
        Assert.True(gate.ActiveStateName == "Out" && !inside.Value);
        // After STOP the zone loses its enter and stay relays.
        watch.Owner.SendEvent("STOP");
        Frames(1);
        Assert.False(Relays() || zone.GetComponent<TriggerOnEnterRelay>() != null);

        Vector3 vn = near.GetComponent<Rigidbody>().velocity, vf = far.GetComponent<Rigidbody>().velocity;
        Assert.True(vn.x < 0f && vf.x > 0f, "both are pulled to the centre");
        // The far body's speed is about twice the near body's, matching its distance of 2 against
        // 1.
        Assert.InRange(vf.x / -vn.x, 1.95f, 2.05f);
    }

    [Fact]
    public void MoviesDisposalsGeneratorsAndInfoTextKeepTheirTimes()
    {
        MovieTexture movie = new MovieTexture { duration = 0.5f, loop = true };
        AutoDispose byFrames = null, bySeconds = null, byTrigger = null;
        GameObject sparks = null, child = null;
        InstanceGenerator gen = null;
        TextMesh text = null;
        Fsm fsm = null;
        AutoDispose Dispose(When w, Do a, float t)
        {
            AutoDispose d = new GameObject(w.ToString()).AddComponent<AutoDispose>();
            (d.when, d.action, d.time) = (w, a, t);
            return d;
        }
        Scene(() =>
        {
            fsm = Machine(new GameObject("Screen"));
            fsm.AddState("Movie", new PlayMovieTextureEX { movieTexture = movie, finishOnVideoStopped = true }).AddTransition("FINISHED", "Done");
            fsm.AddState("Done");
            // Deactivates after 3 frames. The second destroys itself after 0.1 s, and the third
            // deactivates its children 0.1 s after Trigger.
            byFrames = Dispose(When.AfterFrames, Do.Deactivate, 3f);
            bySeconds = Dispose(When.AfterSeconds, Do.Destroy, 0.1f);
            byTrigger = Dispose(When.AfterSecondsAfterEventTrigger, Do.DeactivateChildren, 0.1f);
            child = new GameObject("Child");
            child.transform.parent = byTrigger.transform;
            sparks = new GameObject("Sparks");
            gen = new GameObject("Gen").AddComponent<InstanceGenerator>();
            gen.obj = EngineHost.MakePrefab(new GameObject("Spark"));
            gen.parent = sparks;
            gen.SetLocalPosition = gen.ImmediateFirstBurst = true;
            (gen.LocalPosition, gen.Interval, gen.BurstCount, gen.MaxBursts) = (Vector3.up, 0.1f, 2, 3);
            text = new GameObject("Info").AddComponent<TextMesh>();
            text.gameObject.AddComponent<InfoText>();
        });
        Assert.True(sparks.transform.childCount == 2 && sparks.transform.GetChild(1).localPosition == Vector3.up);
        Frames(2);
        Assert.True(byFrames.gameObject.activeSelf);
        Frames(3);
        Assert.True(!byFrames.gameObject.activeSelf && bySeconds != null && sparks.transform.childCount == 2);
        Frames(1);
        // The 0.1 s passed between the fifth and sixth frame, matching the info text's dT of 20.
        // The destroyed object compares equal to null, and the second burst has come.
        Assert.True(bySeconds == null && sparks.transform.childCount == 4);
        // The action has turned looping off, so the 0.5 s movie plays once.
        Assert.True(movie.isPlaying && !movie.loop && fsm.ActiveStateName == "Movie");
        byTrigger.Trigger();
        Frames(5);
        // Five frames after Trigger the child is still active and the third burst is in. The sixth
        // frame deactivates the child.
        Assert.True(child.activeSelf && sparks.transform.childCount == 6);
        Frames(1);
        Assert.False(child.activeSelf);
        Frames(12);
        // 24 frames of 20 ms is 0.48 s, so the movie still plays. Three frames later, at 0.54 s,
        // it has stopped and the FSM has gone to Done.
        Assert.True(movie.isPlaying && fsm.ActiveStateName == "Movie");
        Frames(3);
        Assert.True(!movie.isPlaying && fsm.ActiveStateName == "Done");
        // All three bursts are spent, so Trigger adds nothing.
        gen.Trigger();
        Assert.Equal(6, sparks.transform.childCount);

        Assert.Equal("", text.text);
        // Each press of F changes the text: first the frame rate after a 5-character label, then
        // text containing "dT: 20", then empty again.
        string Press() { Input.PressKey(KeyCode.F); Frames(1); Input.ReleaseKey(KeyCode.F); return text.text; }
        Assert.InRange(float.Parse(Press().Substring(5), System.Globalization.CultureInfo.InvariantCulture), 47f, 51f);
        Assert.Contains("\ndT: 20", Press());
        Assert.Equal("", Press());
    }
}
