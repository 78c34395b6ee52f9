/*
 * Builds small Unity scenes through EngineHost and checks four set pieces end to end: spike lines,
 * blowing asteroids, a geometry enemy with its battle controller, and a key lock. Each test
 * registers one level and loads it. The level's build callback creates the objects and stores
 * references in test locals. The test then drives the scene by calling Trigger, moving transforms,
 * rotating the head or setting the held item, advancing frames or seconds between asserts. The
 * static helpers build the shared pieces, and every test ends by asserting EngineHost logged no
 * errors.
 */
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
    /// <summary>
    /// The locals assigned inside build are used as soon as this returns, so loading the level must
    /// run build before returning.
    /// </summary>
    static void Level(Action build) { EngineHost.RegisterLevel("Set", build); EngineHost.LoadFirstLevel(); }

    /// <summary>
    /// Parent is set before localPosition, so pos is relative to the parent; with a null parent it
    /// is a world position.
    /// </summary>
    static GameObject Go(string name, Transform parent = null, Vector3 pos = default(Vector3))
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.localPosition = pos;
        return go;
    }

    /// <summary>
    /// 441000 samples on one channel at 44100 Hz gives a 10 second clip, long enough that a loop or
    /// one-shot is still playing when checked.
    /// </summary>
    static AudioClip Clip() { return AudioClip.Create("clip", 441000, 1, 44100, false); }

    /// <summary>
    /// playOnAwake is off so a source stays silent until the code under test plays it; the
    /// isPlaying asserts rely on that.
    /// </summary>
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
        return h.transform;
    }

    /// <summary>
    /// Gravity is off so bodies move only under forces the components apply; the collider is a cube
    /// of side size, e.g. 0.2 gives a 0.2-unit box.
    /// </summary>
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
        // Each key becomes a child object named after the key, carrying a SwappableObject with
        // that key.
        SwapObjects s = Go(name, parent).AddComponent<SwapObjects>();
        s.Keyed = keyed;
        foreach (string k in keys) Go(k, s.transform).AddComponent<SwappableObject>().Key = k;
        return s;
    }

    /// <summary>
    /// Sets the non-public heldItem property on PlayerInteraction.Current by reflection, simulating
    /// a pickup, or a drop when item is null; Current must already be assigned, as Player does.
    /// </summary>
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
            // The ends sit 4 units either side of the centre on z, making the 8-unit line the
            // pulse timing below depends on.
            Go("EndA", line.transform, new Vector3(0, 0, -4));
            Go("EndB", line.transform, new Vector3(0, 0, 4));
            // A kinematic trigger body lets the line sense the LineBlock trigger without being
            // pushed by it.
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
        // fired counts OnTrigger so the test can tell which Trigger call has completed: the first
        // one fires once, and the hide sequence fires the second.
        init.OnTrigger += s => fired++;
        init.Trigger();
        EngineHost.RunFrames(8);
        LineControl[] lines = init.GetComponentsInChildren<LineControl>();
        Assert.Equal(1, fired);
        Assert.Equal(12, lines.Length);
        Assert.Equal(3, init.transform.Cast<Transform>().Count(t => t.name == "Spiker(Clone)"));
        // Every line lands between 1 and 3 units from the set's centre; the 0.001 margins absorb
        // float error.
        Assert.All(lines, l => Assert.InRange(l.transform.localPosition.magnitude, 0.999f, 3.001f));
        Assert.True(LineInit.PulseCount > 0);

        // A "LineBlock" trigger removes a line that is still sliding in.
        Assert.NotEqual(0f, lines[0].transform.Find("LineMesh").localPosition.y);
        // A tiny trigger at this line's world position overlaps only this line.
        GameObject block = Go("LineBlock", null, lines[0].transform.position);
        block.AddComponent<Collider>().isTrigger = true;
        block.GetComponent<Collider>().size = Vector3.one * 0.01f;
        EngineHost.RunFrames(2);
        // Unity's overloaded == reports a destroyed object as null.
        Assert.True(lines[0] == null);
        Assert.Equal(11, init.GetComponentsInChildren<LineControl>().Length);
        Object.Destroy(block);

        // Pulses run along their 8-unit line in 8 s: 0.02 a frame.
        var was = Object.FindObjectsOfType<AudioSource>().ToDictionary(a => a, a => a.transform.position);
        EngineHost.RunFrames(1);
        // kv.Key != null skips sources destroyed during the frame; at least one must have moved
        // 0.02 to within 1e-4.
        Assert.Contains(was, kv => kv.Key != null && Mathf.Abs(Vector3.Distance(kv.Key.transform.position, kv.Value) - 0.02f) < 1e-4f);

        // Pulses sound only near the head while they run along the lines; the lines settle and drop their physics.
        int near = 0, far = 0;
        // Over 100 frames this counts playing sources within 3 units of the head and silent ones
        // beyond 3.1; the 0.1 gap leaves the boundary unchecked.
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
        // lines[0] was destroyed by the block, so Skip(1) checks only the survivors.
        Assert.All(lines.Skip(1), l => Assert.True(l.transform.Find("LineMesh").localPosition == Vector3.zero
            && l.GetComponent<Collider>() == null && l.GetComponent<Rigidbody>() == null));

        // The monster shake moves the whole set and ends where it began.
        init.Trigger();
        float moved = 0f;
        // 55 frames is 1.1 s at 50 frames a second, just past MonsterShakeTime of 1 s, so the
        // shake is over when the final position is checked.
        for (int i = 0; i < 55; i++)
        {
            EngineHost.RunFrames(1);
            moved = Mathf.Max(moved, init.transform.localPosition.magnitude);
        }
        Assert.True(moved > 0.05f);
        Assert.Equal(Vector3.zero, init.transform.localPosition);

        // Hiding waits for the pulses to drain, then every line shrinks away and OnTrigger fires.
        init.Trigger();
        // At 7.5 s OnTrigger has not fired again and lines keep full scale; by 8.6 s it has fired.
        // By 9.8 s every LineControl is gone.
        EngineHost.RunSeconds(7.5f);
        Assert.Equal(1, fired);
        Assert.All(lines.Skip(1), l => Assert.Equal(Vector3.one, l.transform.localScale));
        EngineHost.RunSeconds(1.1f);
        Assert.Equal(2, fired);
        // x below 1 with y still 1 shows the shrink runs along one axis.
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
            // A 110 degree field of view widens the observer's view so more asteroids count as
            // seen.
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
        // Trigger spawns at once: the rocks are found before any frame has run.
        BlowingAsteroid[] rocks = ctl.GetComponentsInChildren<BlowingAsteroid>();
        Assert.Equal(12, rocks.Length);
        // Each spawn lies between MinRadius 10 and MaxRadius 14 from the origin, with 0.001 slack.
        Assert.All(rocks, r => Assert.InRange(r.transform.position.magnitude, 9.999f, 14.001f));
        EngineHost.RunFrames(2);
        // After two frames each rock is dynamic and its mass equals its uniform scale, e.g. scale
        // (1.3, 1.3, 1.3) goes with mass 1.3.
        Assert.All(rocks, r => Assert.True(!r.GetComponent<Rigidbody>().isKinematic
            && r.GetComponent<Rigidbody>().mass * Vector3.one == r.transform.localScale));

        // Clumping pulls toward the target (those out of view respawn silently); the nearest asteroid looked at burns, then explodes.
        BlowingAsteroid hot = rocks.OrderBy(r => r.transform.position.magnitude).First();
        Vector3 start = hot.transform.position;
        ctl.ClumpingTarget.position = start * 1.5f;
        ctl.Trigger();
        head.rotation = Quaternion.LookRotation(start);
        EngineHost.RunSeconds(1f);
        // After a second of being looked at, _Burn is around half and the rock's first child audio
        // source is playing.
        Assert.InRange(hot.GetComponent<Renderer>().material.GetFloat("_Burn"), 0.4f, 0.6f);
        Assert.True(hot.GetComponentsInChildren<AudioSource>()[0].isPlaying);
        // While clumping, each body is either kinematic or slowed by drag.
        Assert.All(ctl.GetComponentsInChildren<Rigidbody>(), r => Assert.True(r.isKinematic || r.drag > 0f));
        // Every surviving rock's velocity has a positive component toward the target.
        Assert.All(rocks.Where(r => r != null), r => Assert.True(Vector3.Dot(r.GetComponent<Rigidbody>().velocity, ctl.ClumpingTarget.position - r.transform.position) > 0f));
        int frames = 0;
        while (hot != null && frames++ < 100) EngineHost.RunFrames(1);
        Assert.Equal(1, exploded);
        GameObject blast = GameObject.Find("Explosion(Clone)");
        Assert.True(Vector3.Distance(blast.transform.position, start) < 1f);
        // Takes a visible rock within 10 units of the blast; one frame later its velocity points
        // away from the blast with a dot product above 10.
        Rigidbody pushed = ctl.GetComponentsInChildren<BlowingAsteroid>().Where(r => r != null && r.GetComponent<VisibilityDetector>().Visible
            && Vector3.Distance(r.transform.position, blast.transform.position) < 10f).Select(r => r.GetComponent<Rigidbody>()).First();
        EngineHost.RunFrames(1);
        Assert.True(Vector3.Dot(pushed.velocity, pushed.position - blast.transform.position) > 10f);

        // The respawn waits hidden at the start until unseen; the pushed one, unseen and drifted, respawns silently.
        BlowingAsteroid again = ctl.GetComponentsInChildren<BlowingAsteroid>().Single(r => Vector3.Distance(r.transform.position, start) < 0.1f);
        EngineHost.RunFrames(3);
        // While seen, the respawn waits kinematic with its collider off.
        Assert.True(again.GetComponent<Rigidbody>().isKinematic && !again.GetComponent<Collider>().enabled);
        // Looking the opposite way leaves the respawn unseen, so it turns dynamic.
        head.rotation = Quaternion.LookRotation(-start);
        EngineHost.RunFrames(3);
        Assert.False(again.GetComponent<Rigidbody>().isKinematic);
        // The pushed rock has respawned elsewhere, which destroyed the old instance, yet no second
        // explosion or OnTrigger happened.
        Assert.True(pushed == null);
        Assert.Equal(1, exploded);
        Assert.Single(GameObject.FindGameObjectsWithTag("Untagged"), g => g.name == "Explosion(Clone)");
        // Respawns replace rocks one for one, so the count stays at 12.
        Assert.Equal(12, ctl.GetComponentsInChildren<BlowingAsteroid>().Length);

        // Release: no clumping and no drag.
        ctl.Trigger();
        EngineHost.RunFrames(2);
        Assert.All(ctl.GetComponentsInChildren<BlowingAsteroid>(), r => Assert.True(!r.Clumping && r.GetComponent<Rigidbody>().drag == 0f));
        Assert.Empty(EngineHost.Errors);
    }

    // An enemy (tagged for the Exploder stand-in) with its colour keys, under the battle's HierarchyVariables.
    static GeometryEnemy Enemy(Transform battle, Vector3 pos)
    {
        GameObject e = Go("Enemy", battle, pos);
        e.tag = ExploderObject.Tag;
        Body(e).drag = 1f;
        e.AddComponent<ExploderObject>().Radius = 1f;
        // Health 2 means two hits count; the loop below expects it to go 2, 2, 1, 0.
        Keys(e.transform, "Keys", true, "C", "M", "Y", "K").AllowedKeys.Add("*");
        GeometryEnemy g = e.AddComponent<GeometryEnemy>();
        g.Health = 2;
        g.Speed = 5f;
        g.MinFiringDelay = 0.5f;
        g.MaxFiringDelay = 1f;
        g.Fireball = EngineHost.MakePrefab(Body(Go("Fireball"), 0.2f).gameObject);
        g.HitEffect = EngineHost.MakePrefab(Go("Hit", null).AddComponent<ParticleSystem>().gameObject);
        g.audioMove = Sound(e);
        g.audioHurt = Sound(e);
        return g;
    }

    // The player (never woken: only its position and held item are read) and a cube showing "C" or "M".
    static GravItem Player()
    {
        GameObject p = Go("Player");
        // Cube starts at z 30, well away from the enemy at z 10, so it touches the enemy only when
        // moved there.
        p.SetActive(false);
        PlayerInteraction.Current = p.AddComponent<PlayerInteraction>();
        GameObject cube = Go("Cube", null, new Vector3(0, 0, 30));
        Body(cube);
        cube.AddComponent<Renderer>();
        // Not keyed: Trigger on this SwapObjects changes the cube's shown colour.
        Keys(cube.transform, "Colour", false, "C", "M");
        GravItem item = cube.AddComponent<GravItem>();
        item.ItemRoot = cube.transform;
        return item;
    }

    [Fact]
    public void GeometryEnemiesDodgeFireAndDieToTheHeldColour()
    {
        GeometryEnemy enemy = null;
        GravItem item = null;
        SwapObjects[] locks = null;
        Level(() =>
        {
            item = Player();
            Transform battle = Go("Battle").transform;
            battle.gameObject.AddComponent<HierarchyVariables>();
            enemy = Enemy(battle, new Vector3(0, 0, 10));
            Transform lockParent = Go("Locks").transform;
            // Each lock can show C, M or Y; L1 is allowed C and L2 is allowed M.
            locks = new[] { Keys(lockParent, "L1", true, "C", "M", "Y"), Keys(lockParent, "L2", true, "C", "M", "Y") };
            locks[0].AllowedKeys.Add("C");
            locks[1].AllowedKeys.Add("M");
            GeometryBattleController ctl = Go("Battle Control").AddComponent<GeometryBattleController>();
            ctl.Enemies = new List<GeometryEnemy> { enemy };
            ctl.KeyParent = lockParent.gameObject;
            ctl.Delay = 5f;
        });
        SwapObjects keys = enemy.GetComponentInChildren<SwapObjects>();

        // Before Trigger the enemy holds its place and does not fire; the locks show C and M, so Y is kept from the enemy.
        EngineHost.RunSeconds(1.5f);
        Assert.Null(GameObject.Find("Fireball(Clone)"));
        Assert.Equal(new Vector3(0, 0, 10), enemy.PlayerOffset);
        // The controller moves the colours the locks show into the enemy's OverrideAllowedKeys and
        // leaves each lock allowed only Y.
        Assert.Equal(new[] { "C", "M" }, enemy.OverrideAllowedKeys);
        Assert.All(locks, l => Assert.Equal(new[] { "Y" }, l.AllowedKeys));
        // Untriggered, the enemy keeps its spawn offset from the player at the origin and shows C.
        Assert.Equal("C", keys.ActiveKey);

        // Holding the enemy's colour takes it off the enemy's keys and makes it dodge to a point near the player and head there.
        enemy.Trigger();
        Hold(item);
        EngineHost.RunFrames(1);
        // One frame after the C cube is held, the enemy's allowed keys are M and K.
        Assert.Equal(new[] { "M", "K" }, keys.AllowedKeys);
        // PlayerOffset is measured from one unit above the player: within 8 units horizontally and
        // half a unit vertically.
        Vector3 o = enemy.PlayerOffset - new Vector3(0, 1, 0);
        Assert.InRange(new Vector2(o.x, o.z).magnitude, 0f, 8f);
        Assert.InRange(o.y, -0.5f, 0.5f);
        Vector3 from = enemy.transform.position;
        EngineHost.RunSeconds(1f);
        Assert.True(Vector3.Dot(enemy.GetComponent<Rigidbody>().velocity, enemy.PlayerOffset - from) > 0f);
        Rigidbody fireball = GameObject.Find("Fireball(Clone)").GetComponent<Rigidbody>();
        // The fireball's velocity points toward the origin, where the player stands.
        Assert.True(Vector3.Dot(fireball.velocity, -fireball.position) > 0f);

        // Only the last held item showing the enemy's colour hurts it; a hit in another colour uses up the throw.
        SwapObjects colour = item.GetComponentInChildren<SwapObjects>();
        // Steps 0 and 1 change the cube's colour after the last hold, and their hits leave health
        // at 2. Steps 2 and 3 hit after a hold with no change, taking health to 1 then 0. Only the
        // step 2 hit leaves the hurt sound playing.
        foreach (int step in new[] { 0, 1, 2, 3 })
        {
            if (step != 1) { Hold(item); EngineHost.RunFrames(1); Hold(null); }
            if (step < 2) colour.Trigger();
            // Putting the cube on the enemy makes the hit; moving it back to z 30 ends contact
            // before the next step.
            item.transform.position = enemy.transform.position;
            EngineHost.RunFrames(1);
            Assert.Equal(step < 2 ? 2 : 3 - step, enemy.Health);
            Assert.Equal(step == 2, enemy.audioHurt.isPlaying);
            item.transform.position = new Vector3(0, 0, 30);
            EngineHost.RunFrames(1);
        }
        ParticleSystem spark = Object.FindObjectOfType<ParticleSystem>();
        // The last hit's effect emitted 100 particles tinted cyan.
        Assert.Equal(100, spark.particleCount);
        Assert.Equal(Color.cyan, spark.startColor);
        Assert.False(enemy.gameObject.activeSelf);
        // The kill is counted as DestroyedEnemies in the enemy's parent HierarchyVariables.
        Assert.Equal(1, enemy.GetComponentInParent<HierarchyVariables>().GetVal<int>("DestroyedEnemies"));
        Assert.Empty(EngineHost.Errors);
    }

    // A key of the given colour whose swap FSM goes to "Swapped" on "Swap".
    static GameObject Key(string colour, Vector3 pos)
    {
        GameObject k = Go("Key " + colour, null, pos);
        k.tag = "Key";
        Body(k, 0.5f);
        k.AddComponent<Renderer>();
        k.AddComponent<GravItem>().ItemRoot = k.transform;
        Go("Colour", k.transform).AddComponent<SwappableObject>().Key = colour;
        Fsm fsm = k.AddComponent<PlayMakerFSM>().Fsm;
        // The test reads ActiveStateName to see whether the lock has sent Swap.
        fsm.AddState("Idle").AddTransition("Swap", "Swapped");
        fsm.AddState("Swapped");
        return k;
    }

    [Fact]
    public void KeyLockTakesItsKeyChargesUnlocksAndEjects()
    {
        KeyLock keyLock = null;
        Transform head = null;
        Level(() =>
        {
            head = Head();
            GameObject l = Go("Lock", null, new Vector3(0, 0, 5));
            l.AddComponent<Renderer>();
            l.AddComponent<Collider>().isTrigger = true;
            keyLock = l.AddComponent<KeyLock>();
            keyLock.visibility = l.AddComponent<VisibilityDetector>();
            keyLock.RequiredKey = "C";
            keyLock.PowerUpTime = 1f;
            keyLock.PowerDownTime = 0.5f;
            keyLock.sound = Sound(l);
        });
        // The M key starts inside the lock 0.5 to its right; the C key starts 3 units above it.
        GameObject wrong = Key("M", new Vector3(0.5f, 0, 5)), key = Key("C", new Vector3(0, 3, 5));
        EngineHost.RunFrames(3);
        // Within three frames the wrong key is pushed along +x at over 5 units a second.
        Assert.True(Vector3.Dot(wrong.GetComponent<Rigidbody>().velocity, Vector3.right) > 5f);

        PlayMakerFSM fsm = key.GetComponent<PlayMakerFSM>();
        GravItem grav = key.GetComponent<GravItem>();
        // Drawn in and charged while the lock is seen; unlocked after half a second at full.
        key.transform.position = new Vector3(0, 0.5f, 5);
        EngineHost.RunFrames(2);
        // The lock takes the key: its GravItem goes inactive and the FSM's BlockChange is set.
        Assert.False(grav.Active);
        Assert.True(fsm.FsmVariables.GetFsmBool("BlockChange").Value);
        // After 1.2 s, past PowerUpTime of 1 s, the sound is at pitch 1 and the key is centred.
        // The unlock still needs half a second at full, so it comes by 1.6 s.
        EngineHost.RunSeconds(1.2f);
        Assert.False(keyLock.Unlocked);
        Assert.Equal(1f, keyLock.sound.pitch);
        Assert.True(Vector3.Distance(key.transform.position, keyLock.transform.position) < 0.05f);
        EngineHost.RunSeconds(0.4f);
        Assert.True(keyLock.Unlocked);
        Assert.Equal(1f, keyLock.GetComponent<Renderer>().material.GetFloat("_Highlight"));

        // Looking away drains the charge; at 0 the key is handed back.
        head.rotation = Quaternion.LookRotation(Vector3.back);
        EngineHost.RunSeconds(0.3f);
        Assert.False(keyLock.Unlocked);
        Assert.Equal("Idle", fsm.Fsm.ActiveStateName);
        EngineHost.RunSeconds(0.3f);
        Assert.Equal("Swapped", fsm.Fsm.ActiveStateName);
        Assert.True(grav.Active && !fsm.FsmVariables.GetFsmBool("BlockChange").Value);

        // Taken again while seen, the key is ejected at once when the player's vision is interrupted.
        head.rotation = Quaternion.identity;
        // Lifting the key out for three frames makes the lock let go, and putting it back makes
        // the lock take it again.
        key.transform.position = new Vector3(0, 3, 5);
        EngineHost.RunFrames(3);
        key.transform.position = new Vector3(0, 0.5f, 5);
        EngineHost.RunSeconds(0.5f);
        Assert.False(grav.Active);
        GlobalEvent.Trigger(GlobalEventList.Event.PlayerVisionInterrupted);
        EngineHost.RunFrames(1);
        Assert.True(grav.Active);
        // On ejection the charge sound drops straight to pitch 0.
        Assert.Equal(0f, keyLock.sound.pitch);
        Assert.Empty(EngineHost.Errors);
    }
}
