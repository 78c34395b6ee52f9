/*
 * Checks floating effect objects, the force-field system, skybox fading and worldspace point
 * capture inside the simulated engine. Scenes are built by Scene, and time advances in frames with
 * Run or in seconds with RunS. Results are read back from rigidbodies, materials, lights,
 * particles and the log of a probe field. Two small fakes, Probe and Halve, plug into
 * ForceFieldControl to record exactly what ForceFieldObject hands each field and attenuation on
 * every physics step. Dispose fails a test that left engine errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class FieldAndEffectTests : World, IDisposable
{
    public void Dispose() { Assert.Empty(EngineHost.Errors); }
    static void Run(int n) { EngineHost.RunFrames(n); }
    static Vector3 V(float x, float y, float z) { return new Vector3(x, y, z); }
    static void RunS(float s) { EngineHost.RunSeconds(s); }
    static void Scene(Action build) { EngineHost.RegisterLevel("L", build); EngineHost.LoadFirstLevel(); }
    /// <summary>
    /// This Make sets a world position, takes no parent, and adds the extra component types when
    /// the object is created.
    /// </summary>
    static T Make<T>(string name, Vector3 pos, params Type[] more) where T : Component
    {
        GameObject go = new GameObject(name, more);
        go.transform.position = pos;
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }
    static void Near(Vector3 e, Vector3 a, float tol = 1e-3f) { Assert.True((e - a).magnitude < tol, a.ToString("F4")); }
    /// <summary>
    /// 441000 samples at 44100 Hz in one channel make a ten-second clip.
    /// </summary>
    static AudioClip Clip(string n) { return AudioClip.Create(n, 441000, 1, 44100, false); }

    [Fact]
    public void FloaterFollowsTheGazeAndBurstsWhenCrossingItsSurface()
    {
        Floater f = null;
        Scene(() =>
        {
            Make<PlayerHead>("Head", V(0, -1, -2));
            Transform room = Make<Transform>("Room", V(0, 0, 0));
            Make<Transform>("S", V(0, 0, 0)).SetParent(room);
            // The floater starts at y = 1, above surface S at the room's origin, while the head is
            // below and behind it at (0,−1,−2).
            Rigidbody rb = Make<Rigidbody>("Floater", V(0, 1, 0), typeof(ParticleSystem), typeof(Light), typeof(Renderer), typeof(AudioSource));
            rb.transform.SetParent(room);
            rb.useGravity = false;
            rb.drag = 1;
            rb.GetComponent<Light>().intensity = 2;
            f = rb.gameObject.AddComponent<Floater>();
            f.AttractForce = 1; f.MinMagnitude = 0.5f; f.Distance = 2; f.EmitSurfaceName = "S";
            f.ActiveColor = Color.red; f.PierceSoundClips = new List<AudioClip> { Clip("p") }; f.RoomObject = room.gameObject;
        });
        var light = f.GetComponent<Light>();
        var ps = f.GetComponent<ParticleSystem>();
        // Before any frame, the tint is ActiveColor at half alpha, the light takes ActiveColor at
        // intensity 2, and emission is off.
        Assert.Equal(new Color(1, 0, 0, 0.5f), f.GetComponent<Renderer>().material.GetColor("_TintColor"));
        Assert.True(light.color == Color.red && light.intensity == 2 && !ps.enableEmission);
        Run(1);
        Assert.Single(Object.FindObjectsOfType<IndependentSound>());
        // After 1.5 s a second sound has spawned near y = 0, the height of S. The floater has
        // passed below S, particles are emitting, and its speed stays at least MinMagnitude.
        RunS(1.5f);
        IndependentSound[] sounds = Object.FindObjectsOfType<IndependentSound>();
        Assert.Equal(2, sounds.Length);
        Assert.Contains(sounds, s => Mathf.Abs(s.transform.position.y) < 0.1f);
        Assert.True(f.transform.position.y < 0 && ps.particleCount > 20 && f.GetComponent<Rigidbody>().velocity.magnitude >= 0.5f);
        // FadeColor moves the light and ActiveColor to blue over about a second without changing
        // the intensity.
        f.FadeColor(Color.blue);
        RunS(1.1f);
        Assert.True(light.color == Color.blue && light.intensity == 2 && f.ActiveColor == Color.blue);
        f.Disappear();
        RunS(1.1f);
        // Slowed by drag after each scale-up, it is still held near MinMagnitude.
        Assert.True(f != null && light.intensity == 0 && f.GetComponent<Rigidbody>().velocity.magnitude > 0.45f);
        Assert.InRange(f.GetComponent<AudioSource>().volume, 0.6f, 0.8f);
        // f == null uses UnityEngine.Object equality, which is true once the object has been
        // destroyed, here within 6 s after Disappear.
        RunS(6f);
        Assert.True(f == null);
    }

    [Fact]
    public void SpikyFloaterKeepsNearTheGazeAndFogOrbTakesItsColour()
    {
        var clips = new List<AudioClip> { Clip("a"), Clip("b") };
        Rigidbody far = null, near = null;
        FogOrb orb = null;
        Scene(() =>
        {
            Make<PlayerHead>("Head", V(0, 0, 0));
            far = Make<Rigidbody>("Far", V(0, 0, 6.5f), typeof(AudioSource));
            near = Make<Rigidbody>("Near", V(0, 0.2f, 1.5f), typeof(AudioSource));
            foreach (Rigidbody rb in new[] { far, near })
            {
                rb.useGravity = false;
                rb.gameObject.AddComponent<SpikyFloater>().Sounds = clips;
            }
            orb = Make<FogOrb>("Orb", V(0, 0, 0));
            orb.Color = Color.green;
            Make<Transform>("Fog", V(0, 0, 0), typeof(ParticleSystem), typeof(SphereVolume)).SetParent(orb.transform);
            Make<Transform>("Shell", V(0, 0, 0), typeof(Renderer)).SetParent(orb.transform);
        });
        Run(25);
        // Both floaters are steered toward the point 1.5 ahead of the head. Far starts 5 away and
        // must come within 4.8; Near starts only 0.2 away and ends more than 0.3 away.
        Vector3 target = V(0, 0, 1.5f);
        Assert.True(Vector3.Distance(far.position, target) < 4.8f && Vector3.Distance(near.position, target) > 0.3f);
        // Far has started playing one of the shared clips.
        var src = far.GetComponent<AudioSource>();
        Assert.True(src.isPlaying && clips.Contains(src.clip));
        Assert.Equal(Color.green, orb.GetComponentInChildren<ParticleSystem>().startColor);
        Assert.Equal(Color.green, orb.GetComponentInChildren<SphereVolume>().volumeColor);
        // Lerping green toward white by 0.8 gives (0.8, 1, 0.8, 1) for the shell's highlight.
        Assert.Equal(Color.Lerp(Color.green, Color.white, 0.8f), orb.transform.Find("Shell").GetComponent<Renderer>().material.GetColor("_HighlightColor"));
    }

    /// <summary>
    /// Each call is logged as: name, incoming force x, attenuated strength x, relative position x,
    /// field size x, gravity strength, and the velocity limit received ("-" while the magnitude
    /// limit is float.MaxValue). The probe then adds one unit of force on x and sets its own
    /// limits, so each log line shows what the previous field left behind.
    /// </summary>
    sealed class Probe : IForceField
    {
        internal List<string> Log;
        internal Vector3 Max;
        internal float MaxMag;
        public bool NeedsObjectInfo { get { return true; } }
        public void CalculateForce(ForceFieldObject.ForceData d, ForceFieldControl.AttenuationInfo a, ForceFieldControl.ObjectInfo o)
        {
            string lim = d.velocityMagnitudeMax == float.MaxValue ? "-" : d.velocityMax.ToString("F0") + d.velocityMagnitudeMax;
            Log.Add(string.Join(" ", o.objectTransform.name, d.force.x, a.forceStrength.x, o.relativePos.x, o.forceFieldSize.x, d.gravityStrength, lim));
            d.force += Vector3.right;
            d.velocityMax = Max;
            d.velocityMagnitudeMax = MaxMag;
        }
    }

    /// <summary>
    /// The strength is halved, and SawInfo records whether object info ever arrived, although
    /// NeedsObjectInfo says it is not needed.
    /// </summary>
    sealed class Halve : IForceAttenuation
    {
        internal bool SawInfo;
        public bool NeedsObjectInfo { get { return false; } }
        public void CalculateAttenuation(ForceFieldControl.AttenuationInfo a, ForceFieldControl.ObjectInfo o)
        {
            SawInfo |= o != null;
            a.forceStrength *= 0.5f;
        }
    }

    [Fact]
    public void ForceFieldObjectAsksEachFieldInOrderEveryStep()
    {
        var log = new List<string>();
        var halve = new Halve();
        ForceFieldControl f1 = null, f2 = null;
        ForceFieldObject o1 = null, o2 = null;
        Scene(() =>
        {
            o1 = Make<ForceFieldObject>("O1", V(1, 0, 0), typeof(Rigidbody));
            o1.GetComponent<Rigidbody>().useGravity = false;
            o1.GetComponent<Rigidbody>().isKinematic = true;
            o2 = Make<ForceFieldObject>("O2", V(3, 0, 0), typeof(Rigidbody));
            o2.GetComponent<Rigidbody>().isKinematic = true;
            f1 = Make<ForceFieldControl>("F1", V(0, 0, 0));
            f1.ActiveForceField = new Probe { Log = log, Max = V(5, 9, 9), MaxMag = 4 };
            f1.ActiveAttenuation = halve;
            f2 = Make<ForceFieldControl>("F2", V(-1, 0, 0));
            f2.transform.localScale = Vector3.one * 2;
            f2.ActiveForceField = new Probe { Log = log, Max = V(7, 3, 9), MaxMag = 6 };
        });
        // f1 is registered twice for O1, and every registration is called, in order: f1, f2, f1.
        o1.Register(f1); o1.Register(f2); o1.Register(f1);
        o2.Register(f1);
        // Speed 20 on x and y exceeds both limits: clamping to (5,3) and scaling by 4/√34 ≈ 0.686
        // gives the expected (3.430, 2.058).
        o1.GetComponent<Rigidbody>().velocity = V(20, 20, 0);
        Run(2);
        // Clamped per axis to (5, 3), then to a length of 4.
        Near(V(3.430f, 2.058f, 0), o1.GetComponent<Rigidbody>().velocity);
        Assert.Equal(new[]
        {
            "O1 0 0.5 1 1 0 -", "O1 1 1 2 2 0 (5, 9, 9)4", "O1 2 0.5 1 1 0 (5, 3, 9)4", "O2 0 0.5 3 1 1 -"
        }, log.Take(4));
        // The second step logs the same four lines, so the force data starts afresh for each
        // object and step.
        Assert.Equal(log.Take(4), log.Skip(4));
        // Attenuations that do not ask for object info get null, even when a field in the same
        // step does.
        Assert.False(halve.SawInfo);
        // Unregister removes only the first f1 entry, leaving f2 then f1. F2 now sees zero force
        // and no limit, and F1 receives F2's (7,3,9) and 6.
        o1.Unregister(f1);
        Run(1);
        Assert.Equal(new[] { "O1 0 1 2 2 0 -", "O1 1 0.5 1 1 0 (7, 3, 9)6" }, log.Skip(8).Take(2));
    }

    /// <summary>
    /// Each field is a 6-unit trigger cube, so it reaches 3 units either side of its position.
    /// </summary>
    static ForceFieldControl Field<T>(Vector3 pos) where T : Component
    {
        ForceFieldControl f = Make<ForceFieldControl>(typeof(T).Name, pos, typeof(Collider), typeof(T));
        f.GetComponent<Collider>().isTrigger = true;
        f.GetComponent<Collider>().size = Vector3.one * 6;
        return f;
    }
    /// <summary>
    /// Gravity is off unless asked for.
    /// </summary>
    static Rigidbody Body(Vector3 pos, bool gravity = false)
    {
        Rigidbody rb = Make<Rigidbody>("Body", pos, typeof(Collider), typeof(ForceFieldObject));
        rb.useGravity = gravity;
        return rb;
    }

    [Fact]
    public void ADirectionalFieldPushesABodyAlongItsForwardOnlyWhileInside()
    {
        Rigidbody body = null;
        Scene(() =>
        {
            ForceFieldControl field = Field<ForceField_Direction>(V(0, 0, 0));
            // The forward faces −z, so the push shows up as negative z velocity.
            field.transform.rotation = Quaternion.LookRotation(V(0, 0, -1));
            field.GetComponent<ForceField_Direction>().Strength = 2;
            body = Body(V(-4, 0, 0));
        });
        body.velocity = V(8, 0, 0);
        // At x = −4 the body starts outside the cube's edge at −3, so the first step adds nothing.
        Run(1);
        Assert.Equal(0f, body.velocity.z);
        Run(24);
        Assert.InRange(body.velocity.z, -1.2f, -0.5f);
        // Crossing 6 units at 8 per second takes about 0.75 s. Once past x = 3 the z speed stops
        // changing, and x stays at 8 because the push acts only along the field's forward.
        Run(45);
        float vz = body.velocity.z;
        Assert.True(body.position.x > 3.5f && Mathf.Abs(vz + 1.75f) < 0.1f, body.velocity.ToString("F3"));
        Run(10);
        Assert.Equal(vz, body.velocity.z);
        Assert.Equal(8f, body.velocity.x, 3);
    }

    [Fact]
    public void RepelAttractPushesFromTheCentreAndCancelGravityHoldsOnlyWhileEnabled()
    {
        Rigidbody away = null, pulled = null, floating = null, falling = null;
        Scene(() =>
        {
            Field<ForceField_RepelAttract>(V(0, 0, 0));
            away = Body(V(1, 0, 0));
            Field<ForceField_RepelAttract>(V(20, 0, 0)).GetComponent<ForceField_RepelAttract>().Strength = -1;
            pulled = Body(V(21, 0, 1));
            Field<ForceField_DampAmp>(V(40, 0, 0)).CancelGravity = true;
            floating = Body(V(40, 0, 0), true);
            ForceFieldControl off = Field<ForceField_DampAmp>(V(60, 0, 0));
            off.CancelGravity = true;
            off.Enabled = false;
            falling = Body(V(60, 0, 0), true);
        });
        // RepelAttract pushes along the offset from the centre. Away, at +1 on x, moves out along
        // x; Pulled, at offset (1,0,1) with Strength −1, moves back toward the centre equally on x
        // and z.
        Run(20);
        Near(V(0.38f, 0, 0), away.velocity);
        Near(V(-0.269f, 0, -0.269f), pulled.velocity);
        // Only the step before it entered the field pulled it down.
        Assert.Equal(-0.196f, floating.velocity.y, 3);
        // One step of gravity is 9.81 × 0.02 ≈ 0.196, the floating body's speed. With the field
        // disabled, the falling body gets all 20 steps, about 3.9.
        Assert.True(falling.velocity.y < -3.5f);
    }

    [Fact]
    public void SpinTiltDampCarryAndChaoticFieldsActEachStepAfresh()
    {
        Rigidbody spun = null, tilted = null, damped = null, carried = null, shaken = null;
        Transform mover = null;
        Scene(() =>
        {
            Field<ForceField_Spin>(V(0, 0, 0));
            spun = Body(V(0, 0, 0));
            Field<ForceField_Tilt>(V(20, 0, 0));
            tilted = Body(V(20, 0, 0));
            Field<ForceField_DampAmp>(V(40, 0, 0)).GetComponent<ForceField_DampAmp>().Factor = 0.9f;
            damped = Body(V(40, 0, 0));
            mover = Field<ForceField_Move>(V(60, 0, 0)).transform;
            carried = Body(V(60, 0, 0));
            Field<ForceField_Chaotic>(V(80, 0, 0));
            shaken = Body(V(80, 0, 0));
        });
        damped.velocity = V(1, 0, 0);
        for (int i = 0; i < 20; i++)
        {
            // The Move field shifts 0.05 per frame, 1.0 in all. The carried body follows by
            // position to between 0.85 and 1 and has no velocity, while Chaotic leaves the shaken
            // body moving.
            mover.position += V(0, 0, 0.05f);
            Run(1);
        }
        Assert.InRange(spun.angularVelocity.y, 1.5f, 2.5f);
        // Tilt turns the body's up toward +z with no x component.
        Assert.True(tilted.transform.up.z > 0.1f && tilted.transform.up.x == 0);
        // Damping multiplies by 0.9 on each step inside the field. The first of the 20 steps comes
        // before the body is inside, so x is 0.9^19.
        Assert.Equal(Math.Pow(0.9, 19), damped.velocity.x, 3);
        Assert.InRange(carried.position.z, 0.85f, 1f);
        Assert.True(carried.velocity == Vector3.zero && shaken.velocity != Vector3.zero);
    }

    [Fact]
    public void FadeSkyBoxFadesAndANewFadeCancelsTheOld()
    {
        FadeSkyBox sky = null;
        Scene(() => sky = Make<FadeSkyBox>("Sky", V(0, 0, 0), typeof(Renderer)));
        Material m = sky.GetComponent<Renderer>().material;
        // The first fade is about halfway, 0.5, after 25 frames. The second fade reaches 0.2
        // within 11 frames and holds it for 50 more, so the first fade no longer writes _Fade.
        sky.Fade(1, 1);
        Run(25);
        Assert.Equal(0.5f, m.GetFloat("_Fade"), 1);
        sky.Fade(0.2f, 0.2f);
        Run(11);
        Assert.Equal(0.2f, m.GetFloat("_Fade"));
        Run(50);
        Assert.Equal(0.2f, m.GetFloat("_Fade"));
    }

    [Fact]
    public void WorldspacePointsAreReadBackAndEmittedAsParticles()
    {
        RenderWorldspacePoints scan = null;
        EmitWorldspacePointsParticles emit = null;
        Shader depth = Shader.Find("Depth");
        Color Col(int x, int y) { return new Color32((byte)(x * 30), (byte)(y * 30), 7, 255); }
        // Ordinary renders write Col(x, y), which marks each pixel with its own coordinates. The
        // depth shader writes white from row 4 up and a red byte of 51 (0.2) below.
        Camera.HostRender = (cam, shader) =>
        {
            RenderTexture rt = cam.targetTexture ?? RenderTexture.active;
            if (rt == null) return;
            for (int y = 0; y < rt.height; y++)
                for (int x = 0; x < rt.width; x++)
                    rt.WritePixel(x, y, shader != depth ? Col(x, y) : y >= 4 ? Color.white : new Color32(51, 0, 0, 255));
        };
        Scene(() =>
        {
            Camera own = Make<Camera>("Scan", V(0, 0, 0));
            own.fieldOfView = 90; own.farClipPlane = 100;
            scan = own.gameObject.AddComponent<RenderWorldspacePoints>();
            scan.SourceCamera = Make<Camera>("Eye", V(0, 1, 0)); scan.DepthShader = depth; scan.Resolution = new Vector2(8, 8);
            emit = Make<EmitWorldspacePointsParticles>("Emit", V(0, 0, 0), typeof(ParticleSystem));
            emit.worldspacePointRenderer = scan; emit.particleSystem = emit.GetComponent<ParticleSystem>();
            emit.ParticleSize = 0.01f; emit.DecimateBackgroundPoints = true;
        });
        // With farClipPlane 100, a depth of 0.2 gives distance 20. Pixel (4,2) of the 8×8 grid is
        // index 2·8+4 and maps to (0, −0.5) across the 90° view, where tan 45° is 1. At distance
        // 20 it therefore lies 10 below the Eye camera at y = 1, giving (0,−9,20).
        var pts = scan.Render();
        var p = pts[2 * 8 + 4];
        Assert.Equal(20f, p.distance, 3);
        Near(V(0, -9, 20), p.position);
        Assert.Equal((Color32)Col(4, 2), p.color);
        // Rows 4 to 7, indices 32 and up, hold the white background depth.
        Assert.True(!p.background && pts.Skip(32).All(q => q.background) && pts.Take(32).All(q => !q.background));
        // Emitting keeps all 32 foreground points and at most 8 background ones. Size scales with
        // distance, 0.01 × 20 = 0.2, and the first particle carries pixel (0,0)'s colour.
        emit.Trigger();
        var parts = new ParticleSystem.Particle[100];
        int n = emit.particleSystem.GetParticles(parts);
        Assert.InRange(n, 32, 40);
        var first = parts[0];
        Assert.True(Mathf.Abs(first.size - 0.2f) < 1e-5f && first.lifetime >= 10 && first.lifetime <= 20 && first.velocity.magnitude <= 0.05f);
        Assert.Equal((Color32)Col(0, 0), first.color);
        Run(1);
        // After a frame, only the scan object's own Camera remains.
        Assert.Single(scan.GetComponents<Camera>());
    }
}
