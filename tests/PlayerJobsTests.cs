/*
 * Integration tests that build a one-level scene around a player object put together by hand and
 * drive it frame by frame through EngineHost, checking the player job components. Player creates
 * every component the player needs, and Level wraps it in a level build so that Awake sees the
 * fields already set. Each test then sends input, FSM events, camera events or static music calls,
 * advances frames, and asserts on health, transforms, animator flags, audio and particles. Every
 * test ends by asserting that EngineHost.Errors is empty, so any error logged during the run fails
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using RootMotion.FinalIK;
using UnityEngine;
using Xunit;

public class PlayerJobsTests : World
{
    /// <summary>
    /// Holds the player parts the tests look at later. The three animators sit on different
    /// objects: fx is on the root, body is on the Body child, and cam is on the CameraHolder child.
    /// </summary>
    sealed class P
    {
        public GameObject go, camPrefab;
        public PlayerInteraction pi;
        public CharacterMovement mov;
        public CharacterAnimator anim;
        public Animator body, fx, cam;
        public Rigidbody rb;
    }

    // The game's own statics outlive EngineHost.Reset; a fresh run of the program starts with no GameInit done.
    public PlayerJobsTests() { typeof(GameInit).GetProperty("GameInitialized").SetValue(null, false); }

    /// <summary>
    /// With 10000 samples at 1000 Hz on one channel, each clip lasts 10 seconds, which is longer
    /// than any stretch of frames a test runs, including the 7 seconds of the music test.
    /// </summary>
    static AudioClip Clip(string n) { return AudioClip.Create(n, 10000, 1, 1000, false); }

    /// <summary>
    /// playOnAwake is off so that isPlaying only turns true when game code starts the source; the
    /// clip takes the object's name, and tests compare clip names against it.
    /// </summary>
    static AudioSource Src(GameObject g)
    {
        AudioSource s = g.AddComponent<AudioSource>();
        s.playOnAwake = false;
        s.clip = Clip(g.name);
        return s;
    }

    /// <summary>
    /// Sets the parent before the local position, so the offset is measured from the parent; a null
    /// parent leaves the object at the scene root.
    /// </summary>
    static GameObject Obj(string name, Transform parent, Vector3 local)
    {
        GameObject g = new GameObject(name);
        g.transform.parent = parent;
        g.transform.localPosition = local;
        return g;
    }

    static PlayMakerFSM Fsm(GameObject g) { return g.AddComponent<PlayMakerFSM>(); }

    // The player as its prefab joins it; call inside a level build so Awake runs after the fields are set.
    static P Player(Vector3 at)
    {
        // The display device is set before any component is added, because PlayerControl is given
        // only a screen camera prefab.
        InputController.SetDisplayDevice(InputController.DisplayDeviceType.Screen);
        GameObject go = new GameObject("Player") { tag = "Player" };
        go.transform.position = at;
        P p = new P { go = go, rb = go.AddComponent<Rigidbody>(), fx = go.AddComponent<Animator>() };
        go.AddComponent<CapsuleCollider>().center = Vector3.up;
        GameObject body = Obj("Body", go.transform, Vector3.zero);
        p.body = body.AddComponent<Animator>();
        body.AddComponent<FullBodyBipedIK>();
        p.mov = go.AddComponent<CharacterMovement>();
        p.mov.motionSource = p.body;
        // The chained assignments give gravity and jump strength 5 each, and jump speed and max
        // speed 2 each.
        p.mov.GravityStrength = p.mov.JumpStrength = 5;
        p.mov.JumpSpeed = p.mov.MaxSpeed = 2;
        p.mov.MaxSlope = 45;
        p.mov.MovSpeedFilterTime = p.mov.RunSpeedFilterTime = 0.05f;
        CharacterAnimator a = p.anim = go.AddComponent<CharacterAnimator>();
        a.animator = p.body;
        a.body = a.BodyModel = body.transform;
        a.RightHandEffectorPivot = Obj("Pivot", go.transform, Vector3.up).transform;
        a.RightHandPoser0 = body.AddComponent<HandPoser>();
        a.RightHandPoser1 = body.AddComponent<HandPoser>();
        a.leftFootSound = Src(body);
        a.rightFootSound = Src(body);
        // The camera holder sits at 1.6 units up, the same height as the Head object and the test
        // items, so forward rays from it are level with the items.
        GameObject holder = Obj("CameraHolder", go.transform, Vector3.up * 1.6f);
        holder.AddComponent<CameraEffects>();
        p.cam = holder.AddComponent<Animator>();
        PlayerControl pc = go.AddComponent<PlayerControl>();
        pc.ScreenCamera_Prefab = p.camPrefab = EngineHost.MakePrefab(new GameObject("Main Camera", typeof(Camera)));
        Obj("Head", go.transform, Vector3.up * 1.6f).AddComponent<PlayerHead>();
        p.pi = go.AddComponent<PlayerInteraction>();
        p.pi.rightHandPosition = Obj("RightHand", go.transform, new Vector3(0.3f, 1.2f, 0.4f)).transform;
        p.pi.gravAttractSound = Src(go);
        p.pi.mouthSound = Src(go);
        p.pi.HurtSounds = new List<AudioClip> { Clip("hurt") };
        p.pi.DeathSounds = new List<AudioClip> { Clip("death") };
        // The player is also published through GlobalData.Player, so components can find it there
        // without a reference of their own.
        GlobalData.Player = go;
        return p;
    }

    /// <summary>
    /// Builds the player first and then the test's own objects, inside the "Main" level build. more
    /// runs before loading so it can register extra levels. The two frames let Awake and Start
    /// finish. p is only set inside the build callback, so it stays null if that level never
    /// builds.
    /// </summary>
    static P Level(System.Action<P> build, Vector3 at = default(Vector3), System.Action more = null)
    {
        P p = null;
        EngineHost.RegisterLevel("Main", () => { p = Player(at); build(p); });
        more?.Invoke();
        EngineHost.LoadFirstLevel();
        EngineHost.RunFrames(2);
        return p;
    }

    [Fact]
    public void HurtOnCollisionHealthActionsAndTheDeathSequence()
    {
        PlayMakerFSM health = null;
        MusicComposer music = null;
        AudioClip track = Clip("track");
        P p = Level(q =>
        {
            // Turning the camera prefab 90 degrees makes the camera spawned on death look along
            // +x, which the particle positions checked below rely on.
            q.camPrefab.transform.rotation = Quaternion.Euler(0, 90, 0);
            Obj("Spikes", null, Vector3.up).AddComponent<Collider>().gameObject.AddComponent<HurtPlayer>().Damage = 10;
            GameObject pts = Obj("Points", q.go.transform, Vector3.zero);
            RenderWorldspacePoints r = pts.AddComponent<RenderWorldspacePoints>();
            // The 4 by 2 resolution gives 8 points, which matches the 8 pixels HostRender writes
            // and the 8 particles expected after the first death.
            r.Resolution = new Vector2(4, 2);
            r.DepthShader = Shader.Find("Depth");
            EmitWorldspacePointsParticles e = pts.AddComponent<EmitWorldspacePointsParticles>();
            e.particleSystem = pts.AddComponent<ParticleSystem>();
            music = new GameObject("Music").AddComponent<MusicComposer>();
            health = Fsm(Obj("Health", q.go.transform, Vector3.zero));
            // Chain runs four health actions in order. From 90 after the spikes: Set 50, Add 10
            // gives 60, Sub 20 gives 40, and Hurt 5 gives the 35 asserted below.
            health.Fsm.AddState("Idle").AddTransition("hurt", "Chain");
            health.Fsm.AddState("Chain", Hp(SetPlayerHealth.Mode.Set, 50), Hp(SetPlayerHealth.Mode.Add, 10),
                Hp(SetPlayerHealth.Mode.Sub, 20), Hp(SetPlayerHealth.Mode.Hurt, 5)).AddTransition("kill", "Kill");
            // Hurt 35 takes the 35 left after Chain down to zero, which starts the death sequence.
            health.Fsm.AddState("Kill", Hp(SetPlayerHealth.Mode.Hurt, 35)).AddTransition("die", "Die");
            health.Fsm.AddState("Die", Hp(SetPlayerHealth.Mode.Sub, 70), Hp(SetPlayerHealth.Mode.Die, 0));
        }, default(Vector3), () => EngineHost.RegisterLevel("Death", () =>
        {
            GameObject s = Obj("Start", null, new Vector3(0, 0, 50));
            LevelStartingPoint sp = s.AddComponent<LevelStartingPoint>();
            sp.FSM = Fsm(s);
            s.AddComponent<LevelInit>().DefaultLevelInit = sp;
        }));
        // The depth pass (replacement shader) writes 0.2 of the far clip, the colour pass red.
        Camera.HostRender = (c, sh) =>
        {
            // The loop is skipped when the camera has no target texture. A non-null replacement
            // shader marks the depth pass.
            for (int i = 0; c.targetTexture != null && i < 8; i++)
                c.targetTexture.WritePixel(i % 4, i / 4, sh != null ? new Color(0.2f, 0, 0) : Color.red);
        };
        MusicComposer.SetupTracks(new List<AudioClip> { track }, 0);
        MusicComposer.FadeTrack(track, 0.1f, false, false);
        // Ten frames are enough for the player to touch the spikes, which take 10 of its health
        // and leave the 90 checked next.
        EngineHost.RunFrames(10);

        Assert.Equal(90, p.pi.Health);
        Assert.True(p.cam.GetBool("Hurt"));
        Assert.Equal("hurt", p.pi.mouthSound.clip.name);
        Assert.True(p.pi.mouthSound.isPlaying);

        health.SendEvent("hurt");
        Assert.Equal(35, p.pi.Health);
        health.SendEvent("kill");
        Assert.Equal("death", p.pi.mouthSound.clip.name);
        // Health reads 100 again right after the fatal hurt, and both the death clip and the
        // camera's Die flag are set straight away, before any frame runs.
        Assert.Equal(100, p.pi.Health);
        Assert.True(p.cam.GetBool("Die"));
        EngineHost.RunFrames(3);

        Assert.Equal("Death", Application.loadedLevelName);
        Assert.Equal(new Vector3(0, 0, 50), p.go.transform.position);
        ParticleSystem ps = p.go.GetComponentInChildren<ParticleSystem>();
        ParticleSystem.Particle[] parts = new ParticleSystem.Particle[10];
        // One particle is expected per worldspace point: 4 × 2 = 8.
        Assert.Equal(8, ps.GetParticles(parts));
        // Relative to the death camera, which looks along +x: 0.2 of its 1024 far clip ahead.
        Assert.All(parts.Take(8), q => { Assert.InRange(q.position.x, 200f, 210f); Assert.Equal(255, q.color.r); });
        AudioSource src = music.GetComponent<AudioSource>();
        // After the death the music is expected to be still playing but at a pitch other than 1.
        Assert.NotEqual(1f, src.pitch);
        Assert.True(music != null && src.isPlaying);

        health.SendEvent("die");
        // Sub 70 followed by Die also leaves health at 100.
        Assert.Equal(100, p.pi.Health);
        EngineHost.RunFrames(3);
        // The second death adds another 8 points, which gives 16 particles in total.
        Assert.Equal(16, ps.GetParticles(new ParticleSystem.Particle[20]));
        Assert.Empty(EngineHost.Errors);
    }

    static SetPlayerHealth Hp(SetPlayerHealth.Mode m, float v) { return new SetPlayerHealth { mode = m, Amount = v }; }

    [Fact]
    public void FadeTeleportMovesThePlayerOnTheCameraEvent()
    {
        Transform target = null;
        PlayMakerFSM watch = null;
        P p = Level(q =>
        {
            target = Obj("Target", null, new Vector3(5, 0, 5)).transform;
            // The teleporter is a trigger one unit up. The player's capsule is centred there too,
            // so they overlap from the first frame, which sets TeleportTarget and the
            // WhiteTeleport flag.
            GameObject t = Obj("Teleporter", null, Vector3.up);
            t.AddComponent<Collider>().isTrigger = true;
            t.AddComponent<FadeTeleport>().Target = target;
            watch = Fsm(t);
            // Wait turns the PlayerVisionInterrupted global event into the local "seen" event.
            // Reaching the Seen state shows that the teleport raised that event.
            watch.Fsm.AddState("Wait", new GlobalEvent
            {
                EventEnum = GlobalEventList.Event.PlayerVisionInterrupted,
                OnTriggered = FsmEvent.GetFsmEvent("seen")
            }).AddTransition("seen", "Seen");
            watch.Fsm.AddState("Seen");
        });
        Assert.Same(target, p.pi.TeleportTarget);
        Assert.True(p.cam.GetBool("WhiteTeleport"));

        // A non-zero velocity is set first so that the zero check after the teleport proves the
        // teleport cleared it.
        p.rb.velocity = Vector3.one;
        // The player moves only when the camera's "Teleport" event fires; this also zeroes its
        // velocity and raises the vision event.
        CameraEffects.Current.TriggerEvent("Teleport");
        Assert.Equal(target.position, p.go.transform.position);
        Assert.Equal(Vector3.zero, p.rb.velocity);
        Assert.Equal("Seen", watch.Fsm.ActiveStateName);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void GravityGloveGrabsTheLookedAtItem()
    {
        GravItem item = null, far = null;
        PlayMakerFSM status = null;
        P p = Level(q =>
        {
            // Both items sit straight ahead of the camera at eye height, the first 3 units away
            // and the second 5 units away, so the view ray meets the nearer one first.
            item = Item(3);
            far = Item(5);
            status = Fsm(item.gameObject);
            // Check picks its next state from the held status on its first update. Free keeps
            // checking every frame until the item is held.
            status.Fsm.AddState("Check", Held()).AddTransition("free", "Free").AddTransition("held", "Held");
            status.Fsm.AddState("Free", Held()).AddTransition("held", "Held");
            status.Fsm.AddState("Held");
        });
        EngineHost.RunFrames(3);
        // An item being looked at is expected to have a _Visibility value above 0.1.
        Assert.True(item.GetComponent<Renderer>().material.GetFloat("_Visibility") > 0.1f);
        Assert.Equal("Free", status.Fsm.ActiveStateName);

        Input.PressButton("Fire1");
        EngineHost.RunFrames(5);
        Assert.True(p.fx.GetBool("GravAttract"));
        Assert.True(p.pi.gravAttractSound.isPlaying);
        // During the pull the item counts as held and its collider is turned off, and
        // TransformUpdate moves it. HeldItem stays null until the pull has finished.
        Assert.True(item.Held);
        Assert.False(item.GetComponent<Collider>().enabled);
        Assert.True(item.GetComponent<TransformUpdate>().enabled);
        Assert.Null(p.pi.HeldItem);
        // With the pulled item's colliders off the ray reaches the far one; no second grab while one runs or is held.
        Input.ReleaseButton("Fire1");
        EngineHost.RunFrames(1);
        Input.PressButton("Fire1");
        // Forty frames give the pull time to finish. The release and second press after it try to
        // start a new grab on the far item.
        EngineHost.RunFrames(40);
        Input.ReleaseButton("Fire1");
        EngineHost.RunFrames(1);
        Input.PressButton("Fire1");
        EngineHost.RunFrames(2);
        Assert.False(far.Held);
        Assert.True(far.GetComponent<Renderer>().material.GetFloat("_Visibility") > 0.1f);

        // Once the pull ends, the item hangs from the right hand at its own offset. It is
        // published as the global FSM variable HeldItem, and its highlight drops to zero.
        Assert.Same(p.pi.rightHandPosition, item.transform.parent);
        Assert.Equal(item.offset, item.transform.localPosition);
        Assert.Same(item, p.pi.HeldItem);
        Assert.Same(item.gameObject, FsmVariables.GlobalVariables.GetFsmGameObject("HeldItem").Value);
        Assert.Equal("Held", status.Fsm.ActiveStateName);
        Assert.Equal(0f, item.GetComponent<Renderer>().material.GetFloat("_Visibility"));

        p.pi.SwapHeldItem();
        EngineHost.RunFrames(1);
        // Unity's overloaded equality is what makes a destroyed object compare equal to null here.
        // Swapping destroys the held item, stops the attract sound and sets GravOff.
        Assert.True(item == null);
        Assert.False(p.pi.gravAttractSound.isPlaying);
        Assert.True(p.fx.GetBool("GravOff"));
        Assert.Empty(EngineHost.Errors);
    }

    static GravItem Item(float z)
    {
        GameObject g = Obj("Item", null, new Vector3(0, 1.6f, z));
        g.AddComponent<Rigidbody>().useGravity = false;
        g.AddComponent<Collider>().size = Vector3.one * 0.5f;
        g.AddComponent<Renderer>();
        // TransformUpdate starts disabled, so the enabled check during the pull shows that the
        // grab switched it on.
        g.AddComponent<TransformUpdate>().enabled = false;
        GravItem item = g.AddComponent<GravItem>();
        item.ItemRoot = g.transform;
        item.offset = new Vector3(0, 0, 0.1f);
        return item;
    }

    static GravItemHeldStatus Held()
    {
        // EveryFrame makes the action fire its event again on every update, not just once, so the
        // FSM can leave Free on the frame the item becomes held.
        return new GravItemHeldStatus { OnHeld = FsmEvent.GetFsmEvent("held"), OnNotHeld = FsmEvent.GetFsmEvent("free"), EveryFrame = true };
    }

    [Fact]
    public void CharacterFallsLandsWalksByRootMotionAndJumps()
    {
        AudioSource voice = null;
        InteractionTarget t0 = null, t1 = null;
        P p = Level(q =>
        {
            // The floor's top face is at y = 0, and the player starts 0.3 above it.
            Obj("Floor", null, Vector3.down * 0.5f).AddComponent<Collider>().size = new Vector3(40, 1, 40);
            // The floor is tagged Ground. Removing the tag at the end makes Grounded false, which
            // shows that grounding depends on that tag.
            GameObject.Find("Floor").tag = "Ground";
            q.mov.GravityOn = true;
            q.mov.RunRatio = 0.5f;
            q.anim.BodyModelOffset = new Vector3(0, 0, 0.1f);
            q.anim.BodyModelOffsetRun = new Vector3(0, 0, 0.3f);
            q.anim.RightHandGravAttractEffector = t0 = Obj("T0", null, new Vector3(1, 1, 1)).AddComponent<InteractionTarget>();
            q.anim.RightHandGravHoldEffector = t1 = Obj("T1", null, new Vector3(1, 3, 1)).AddComponent<InteractionTarget>();
            q.body.gameObject.AddComponent<CharacterEvents>();
            GameObject v = Obj("Voice", q.body.transform, Vector3.zero);
            voice = Src(v);
            v.AddComponent<AnimationInterface>();
        }, new Vector3(0, 0.3f, 0));
        CharacterAnimator a = p.anim;
        EngineHost.RunFrames(10);
        Assert.True(p.mov.Grounded);
        Assert.True(a.leftFootSound.isPlaying && a.rightFootSound.isPlaying);
        // After landing, the player's y should be between -0.2 and 0.01 and both footstep sounds
        // should have played.
        Assert.InRange(p.go.transform.position.y, -0.2f, 0.01f);

        // The root motion delta is fed straight into the body animator, and the movement is
        // expected to give an x velocity of about 1.
        p.body.deltaPosition = new Vector3(0.02f, 0, 0);
        p.mov.Speed = new Vector2(0, 1);
        a.SetRightHandPrimaryTarget(CharacterAnimator.RightHandTargetType.GravAttract);
        a.SetRightHandSecondTarget(CharacterAnimator.RightHandTargetType.GravHold);
        // The hand target weights are set after the primary and secondary targets, which are the
        // grab-attract and grab-hold effectors.
        a.RightHandWeight0 = 0.2f;
        a.RightHandWeight1 = 0.8f;
        EngineHost.RunFrames(30);
        Assert.Equal(1f, p.rb.velocity.x, 1);
        Assert.True(p.body.GetBool("IsMoving"));
        Assert.Equal(1f, p.body.GetFloat("Z"));
        Assert.Equal(2f, p.body.speed);
        IKEffector rh = p.go.GetComponentInChildren<FullBodyBipedIK>().solver.rightHandEffector;
        Assert.Equal(1f, rh.positionWeight, 3);
        Assert.Equal(2.584f, rh.position.y, 2);
        Assert.Equal(0.792f, a.RightHandPoser1.weight, 2);
        // 0.2 is halfway between BodyModelOffset 0.1 and BodyModelOffsetRun 0.3.
        Assert.Equal(0.2f, a.BodyModel.localPosition.z, 2);

        // The footstep sounds are stopped before the jump so that the isPlaying check after
        // landing can only pass if the landing started them again.
        a.leftFootSound.Stop();
        a.rightFootSound.Stop();
        float x = p.go.transform.position.x;
        p.mov.Jump();
        EngineHost.RunFrames(10);
        Assert.False(p.mov.Grounded);
        Assert.True(p.go.transform.position.y > 0.5f);
        Assert.Equal(4f, p.rb.velocity.x, 1);
        EngineHost.RunFrames(100);
        Assert.True(p.mov.Grounded);
        Assert.True(p.go.transform.position.x > x + 4);
        Assert.True(a.leftFootSound.isPlaying && a.rightFootSound.isPlaying);

        a.leftFootSound.Stop();
        // Sending StepDown with "Left" plays only the left footstep.
        p.body.gameObject.SendMessage("StepDown", "Left");
        Assert.True(a.leftFootSound.isPlaying);
        AudioClip line = Clip("line");
        // AnimationInterface on the Voice object plays the given clip on that object's source for
        // AudioPlay, and stops it for AudioStop.
        voice.gameObject.SendMessage("AudioPlay", line);
        Assert.True(voice.isPlaying && voice.clip == line);
        voice.gameObject.SendMessage("AudioStop");
        Assert.False(voice.isPlaying);
        GameObject.Find("Floor").tag = "Untagged";
        EngineHost.RunFrames(1);
        Assert.False(p.mov.Grounded);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void MusicTracksStartTogetherFadeAndGlitch()
    {
        AudioClip a = Clip("a"), b = Clip("b"), c = Clip("c"), d = Clip("d");
        MusicComposer m = null;
        EngineHost.RegisterLevel("Main", () =>
        {
            m = new GameObject("Music").AddComponent<MusicComposer>();
            PlayMakerFSM f = Fsm(new GameObject("Score"));
            // Setup starts both tracks. Once its FINISHED event fires, Fade raises track a over
            // 0.2 seconds, kept in step with what is already playing.
            f.Fsm.AddState("Setup", new SetupMusicTracks { Tracks = new[] { a, b }, FadeTime = 0.5f }).AddTransition("FINISHED", "Fade");
            f.Fsm.AddState("Fade", new FadeMusicTrack { Track = a, FadeTime = 0.2f, FadeOut = false, SyncWithPlaying = true });
        });
        EngineHost.LoadFirstLevel();
        EngineHost.RunFrames(2);
        AudioSource[] s = m.GetComponents<AudioSource>();
        Assert.Equal(new[] { a, b }, s.Select(x => x.clip));
        // Both tracks loop and start at the same playback time. b stays silent because only a is
        // faded in.
        Assert.All(s, x => Assert.True(x.isPlaying && x.loop && x.time == s[0].time));
        Assert.Equal(0f, s[1].volume);
        EngineHost.RunFrames(12);
        // The test expects 0.4 as the volume a track reaches when fully faded in.
        Assert.Equal(0.4f, s[0].volume, 3);

        // Switching sets fades the old tracks down over 0.2 seconds before c and d replace them. c
        // and d start together, and both are silent.
        MusicComposer.SetupTracks(new List<AudioClip> { c, d }, 0.2f);
        EngineHost.RunFrames(5);
        Assert.InRange(s[0].volume, 0.01f, 0.39f);
        EngineHost.RunFrames(8);
        AudioSource[] n = m.GetComponents<AudioSource>();
        Assert.Equal(new[] { c, d }, n.Select(x => x.clip));
        Assert.All(n, x => Assert.True(x.isPlaying && x.volume == 0));

        MusicComposer.FadeTrack(c, 0.1f, false, false);
        EngineHost.RunFrames(8);
        Assert.Equal(0.4f, n[0].volume, 3);
        MusicComposer.FadeTrack(d, 0.1f, false, false);
        EngineHost.RunFrames(8);
        // With both flags true, d is faded to silence and its playback position goes back near the
        // start, while c has kept running past 0.5 seconds.
        MusicComposer.FadeTrack(d, 0.1f, true, true);
        EngineHost.RunFrames(8);
        Assert.True(n[1].volume == 0 && n[1].time < 0.2f && n[0].time > 0.5f);
        // The glitch removes the silent source and changes the pitch of the one left. The volume
        // check that follows expects it to fade from where it already was.
        MusicComposer.GlitchMusic();
        EngineHost.RunFrames(3);
        Assert.Equal(new[] { n[0] }, m.GetComponents<AudioSource>());
        Assert.InRange(n[0].pitch, 0.01f, 1.99f);
        Assert.NotEqual(1f, n[0].pitch);
        Assert.InRange(n[0].volume, 0.3f, 0.4f); // fades from its own volume
        // After 7 more seconds the glitched source has been removed as well.
        EngineHost.RunSeconds(7);
        Assert.Empty(m.GetComponents<AudioSource>());
        Assert.Empty(EngineHost.Errors);
    }
}
