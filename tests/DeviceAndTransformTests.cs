/*
 * Checks device, camera-rig, transform and IK-target components by building scenes in the
 * simulated EngineHost, stepping frames and reading back transforms, relay statics, VR settings
 * and effector targets. Make and Dev create the objects each scene needs, Scene registers a level
 * builder and loads it, and Run advances frames. Controller tests call NoHands first because the
 * relay keeps its hands in statics. Dispose fails any test that left errors in EngineHost.Errors.
 */
using System;
using System.IO;
using RootMotion.FinalIK;
using UnityEngine;
using UnityEngine.VR;
using UnityEngine.UI;
using Xunit;
using Disp = InputController.DisplayDeviceType;
using Mode = TransformUpdate.UpdateType;
using R = SteamControllerRelay;
using Device = SteamVR_Controller.Device;
using Object = UnityEngine.Object;
using Hand = HandPoseTarget.Hand;

public class DeviceAndTransformTests : World, IDisposable
{
    /// <summary>
    /// xUnit disposes the class instance after each test, so an error the engine logs anywhere
    /// during that test fails it here.
    /// </summary>
    public void Dispose() { Assert.Empty(EngineHost.Errors); }
    static void Run(int n) { EngineHost.RunFrames(n); }
    static Quaternion Yaw(float y) { return Quaternion.Euler(0, y, 0); }
    static Vector3 V(float x, float y, float z) { return new Vector3(x, y, z); }
    /// <summary>
    /// The builder runs during LoadFirstLevel, which is why tests can read locals assigned inside
    /// the lambda as soon as Scene returns.
    /// </summary>
    static void Scene(Action build) { EngineHost.RegisterLevel("L", build); EngineHost.LoadFirstLevel(); }
    static void Near(Vector3 e, Vector3 a, float tol = 2e-3f) { Assert.True((e - a).magnitude < tol, a.ToString("F4")); }
    /// <summary>
    /// Touchpad values use a fixed, tighter tolerance of 1e-4 and print the actual value with three
    /// decimals on failure.
    /// </summary>
    static void Near(float x, float y, Vector2 a) { Assert.True((new Vector2(x, y) - a).magnitude < 1e-4f, a.ToString("F3")); }
    static void Axis(Device d, float x, float y) { d.SetAxis(Valve.VR.EVRButtonId.k_EButton_SteamVR_Touchpad, new Vector2(x, y)); }
    /// <summary>
    /// T is the touchpad mask and G the trigger mask; inside Make, the generic parameter T hides
    /// this constant.
    /// </summary>
    const ulong T = SteamVR_Controller.ButtonMask.Touchpad, G = SteamVR_Controller.ButtonMask.Trigger;
    /// <summary>
    /// The parent is set without keeping the world position, so pos is local to the parent. An
    /// existing component is returned rather than a second one being added, which matters for
    /// Transform because every object already has one.
    /// </summary>
    static T Make<T>(string name, Vector3 pos, Transform parent = null) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = pos;
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    // Relay statics outlive scenes.
    static void NoHands()
    {
        R.Controllers = new Device[0];
        R.LeftController = R.RightController = null;
    }

    /// <summary>
    /// A tracked object with the given device index and a relay for the given side go into the
    /// scene. The simulated device for that index is returned, and tests drive it through
    /// SetState(pressed, touched) and SetAxis.
    /// </summary>
    static Device Dev(R.Controller side, int index)
    {
        GameObject go = new GameObject(side + " Hand", typeof(SteamVR_TrackedObject));
        go.GetComponent<SteamVR_TrackedObject>().index = (SteamVR_TrackedObject.EIndex)index;
        go.AddComponent<SteamControllerRelay>().ControllerType = side;
        return SteamVR_Controller.Input(index);
    }

    [Fact]
    public void RigidbodySnapshotRestoresAPartialRotationFreeze()
    {
        Rigidbody body = Make<Rigidbody>("Box", V(0, 0, 0));
        // Mixing a rotation flag with a position flag checks that the whole bit mask survives the
        // snapshot, not just one group of constraints.
        RigidbodyConstraints frozen = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezePositionY;
        body.constraints = frozen;
        UnityExtend.RigidbodySetting saved = UnityExtend.SaveRigidbody(body);
        body.constraints = RigidbodyConstraints.None;
        UnityExtend.LoadRigidbody(saved, body);
        Assert.Equal(frozen, body.constraints);
    }

    [Fact]
    public void TransformUpdateMovesAroundItsBase()
    {
        TransformUpdate a = null, b = null, c = null;
        // A sits under P at (5,0,0), so its local and world positions differ by 5 on x; B and C
        // sit at the origin with no parent.
        Scene(() =>
        {
            Transform p = Make<Transform>("P", V(5, 0, 0));
            a = Make<TransformUpdate>("A", V(1, 2, 3), p);
            a.PositionUpdate = Mode.Const; a.PositionSpeed = Vector3.right;
            a.RotationUpdate = Mode.Sine; a.RotationSpeed = V(0, 0.25f, 0); a.RotationMagnitude = V(0, 30, 0);
            a.ScaleUpdate = Mode.Triangle; a.ScaleSpeed = Vector3.one * 0.7f; a.ScaleMagnitude = Vector3.one * 0.5f;
            b = Make<TransformUpdate>("B", V(0, 0, 0));
            b.PositionUpdate = Mode.Sawtooth; b.PositionSpeed = V(2, 0, 0); b.PositionMagnitude = V(1.5f, 0, 0);
            b.ScaleUpdate = Mode.PerlinNoise; b.ScaleSpeed = Vector3.one; b.ScaleMagnitude = Vector3.one;
            c = Make<TransformUpdate>("C", V(0, 0, 0));
            c.PositionInit = TransformUpdate.InitType.Add; c.PositionInitMagnitude = Vector3.one;
            c.PositionUpdate = Mode.RandomInSphere; c.PositionMagnitude = Vector3.one;
            c.ScaleInit = TransformUpdate.InitType.Mul; c.ScaleInitMagnitude = Vector3.one * 0.5f;
            c.ScaleUpdate = Mode.RandomOnSphere; c.ScaleMagnitude = Vector3.one * 0.1f;
        });
        // The expected values treat 50 frames as one second, as the PerlinNoise(1, seed) check
        // with ScaleSpeed 1 shows. Const adds 1 × PositionSpeed to x, giving (2,2,3), and the Sine
        // yaw shows its full 30° magnitude.
        Run(50);
        Near(V(2, 2, 3), a.transform.localPosition);
        Assert.Equal(30f, a.transform.localEulerAngles.y, 2);
        Near(Vector3.one * 1.3f, a.transform.localScale);
        Near(V(0.5f, 0, 0), b.transform.localPosition);
        Near(Vector3.one * (1 + Mathf.PerlinNoise(1, b.perlinSeed)), b.transform.localScale);
        Vector3 cb = c.BasePos, pos = c.transform.localPosition;
        // C's Add init puts BasePos within (0,1] on each axis. RandomInSphere keeps the position
        // within radius 1 of that base without landing on it.
        Assert.True(Mathf.Min(cb.x, cb.y, cb.z) > 0 && Mathf.Max(cb.x, cb.y, cb.z) <= 1, cb.ToString());
        Assert.True((pos - cb).magnitude <= 1.0001f && pos != cb);
        Vector3 cs = c.BaseScale;
        // Mul init with 0.5 puts each BaseScale axis within (0,0.5], and RandomOnSphere puts the
        // scale exactly 0.1 away from it.
        Assert.True(Mathf.Min(cs.x, cs.y, cs.z) > 0 && Mathf.Max(cs.x, cs.y, cs.z) <= 0.5f, cs.ToString());
        Assert.Equal(0.1f, (c.transform.localScale - cs).magnitude, 4);
        // Set* moves the base, not the offset. World (10,0,0) under P is local (5,0,0). After 50
        // more frames each channel shows the same offset as after the first 50: +1 on x (world
        // 11), +30° yaw (120) and +0.3 scale (2.3).
        a.SetPosition(V(10, 0, 0));
        a.SetRotation(Yaw(90));
        a.SetScale(Vector3.one * 2);
        Near(V(5, 0, 0), a.BasePos);
        Run(50);
        Near(V(11, 0, 0), a.transform.position);
        Assert.Equal(120f, a.transform.localEulerAngles.y, 1);
        Near(Vector3.one * 2.3f, a.transform.localScale);
    }

    [Fact]
    public void HeadEyesAndFollowersTrackTheirSources()
    {
        Transform cam = null, copy = null;
        FollowView follow = null;
        TransformLateFetch fetch = null;
        Scene(() =>
        {
            Make<PlayerHead>("Head", V(0, 1.5f, 0)).transform.rotation = Yaw(90);
            Rigidbody fx = Make<Rigidbody>("FX", V(0, 0, 0));
            fx.isKinematic = true;
            fx.gameObject.AddComponent<CameraEffects>();
            cam = Make<Camera>("Left Eye", V(0, 0, 0), fx.transform).transform;
            cam.rotation = Quaternion.Euler(10, 20, 0);
            copy = Make<PositionToEyesPosition>("Copy", V(0, 0, 0)).transform;
            Make<EyesPosition>("Eyes", V(1, 2, 3)).transform.rotation = Yaw(45);
            follow = Make<FollowView>("Follow", V(0, 0, 0));
            follow.SmoothTime = 0.1f; follow.Distance = 2;
            fetch = Make<TransformLateFetch>("Mover", V(3, 0, 0));
            GameObject m = fetch.gameObject;
            m.AddComponent<TempTest>();
            m.AddComponent<StartPosition>();
            m.AddComponent<ForceTag>().Tag = "Player";
        });
        // PlayerReference already holds the mover's start position once the level has loaded,
        // before any frame has run.
        Assert.Equal(V(3, 0, 0), GlobalData.PlayerReference);
        CameraEffects.Current.Init();
        Run(100);
        // After 100 frames the mover is at (1,0,0), and the late fetch's stored position equals
        // that final transform position.
        Near(V(1, 0, 0), fetch.transform.position);
        Assert.Equal(fetch.transform.position, fetch.position);
        Assert.Equal("Player", fetch.tag);
        // The copy takes both position and rotation from the EyesPosition object.
        Near(V(1, 2, 3), copy.position);
        Assert.True(Quaternion.Angle(Yaw(45), copy.rotation) < 0.01f);
        // The head at (0,1.5,0), turned by Yaw(90), faces +x, so a point Distance 2 ahead is
        // (2,1.5,0). With SmoothTime 0.1, 100 frames settle within the looser 0.01 tolerance, and
        // the rotation matches the left-eye camera.
        Near(V(2, 1.5f, 0), follow.transform.position, 0.01f);
        Assert.True(Quaternion.Angle(cam.rotation, follow.transform.rotation) < 0.01f);
    }

    [Fact]
    public void SteamControllerRelayPublishesBothHands()
    {
        NoHands();
        Device l = null, r = null;
        Scene(() => { l = Dev(R.Controller.Left, 1); r = Dev(R.Controller.Right, 2); });
        // An axis value set while untouched is not used as the previous value: on the frame touch
        // begins, LeftAxisDelta is still zero.
        Axis(l, 0.9f, 0.9f);
        Run(1);
        l.SetState(0, T); Axis(l, 0.2f, 0);
        r.SetState(0, T); Axis(r, 0.1f, 0.2f);
        Run(1);
        Near(0, 0, R.LeftAxisDelta);
        Near(0.2f, 0, R.LeftAxis);
        Assert.True(R.GetAnyTouchDown(T));
        Axis(l, 0.5f, 0);
        // Deltas are previous minus current: left 0.2 − 0.5 = −0.3 on x, and right 0.2 − (−0.2) =
        // 0.4 on y. The Max getters take, per axis, the value of larger magnitude across both
        // hands. Deltas (−0.3,0) and (0,0.4) give (−0.3,0.4); positions (0.5,0) and (0.1,−0.2)
        // give (0.5,−0.2).
        r.SetState(G, T); Axis(r, 0.1f, -0.2f);
        Run(1);
        Near(-0.3f, 0, R.LeftAxisDelta);
        Near(0, 0.4f, R.RightAxisDelta);
        Near(-0.3f, 0.4f, R.GetMaxTouchpadDelta());
        Near(0.5f, -0.2f, R.GetMaxTouchpadPos());
        Assert.True(R.GetAnyPressDown(G) && R.GetAnyPress(G) && R.GetAnyTouch(T));
        // Touch was already held on the previous frame, so only the newly pressed trigger reports
        // Down.
        Assert.False(R.GetAnyTouchDown(T) || R.GetAnyPressUp(G));
        l.SetState(0, 0); r.SetState(0, 0);
        Run(1);
        Assert.True(R.GetAnyTouchUp(T) && R.GetAnyPressUp(G));
        Assert.False(R.GetAnyTouch(T) || R.GetAnyPress(G));
        // With no touch, the left delta falls back to zero.
        Near(0, 0, R.LeftAxisDelta);
        // HapticBoth pulses each hand once, with the given duration.
        R.HapticBoth(300);
        Assert.True(l.hapticPulses == 1 && r.hapticPulses == 1 && r.lastHapticDuration == 300);
    }

    [Fact]
    public void ViveAndOculusControllersRecenter()
    {
        NoHands();
        Transform player = null, rig = null, eye = null;
        Device hand = null;
        Scene(() =>
        {
            player = Make<Transform>("Player", V(5, 0, 5));
            player.rotation = Yaw(10);
            rig = Make<ViveCameraController>("Rig", V(0, 0, 0), player).transform;
            eye = Make<Transform>("Eye", V(0.3f, 1.6f, 0.2f), rig);
            eye.localRotation = Yaw(40);
            rig.GetComponent<ViveCameraController>().Eye = eye;
            hand = Dev(R.Controller.Right, 3);
            new GameObject("OVR", typeof(OVRManager), typeof(OVRCameraRig), typeof(OculusCameraController));
        });
        // After start-up the rig has been shifted so that the eye sits at the player's position
        // and faces the player's 10° yaw, despite the eye's own offset and 40° turn. OVR has
        // recentered once.
        Run(3);
        Near(player.position, eye.position);
        Assert.Equal(10f, eye.eulerAngles.y, 2);
        Assert.Equal(1, OVRManager.display.recenterCount);
        // After the rig is moved and the trigger pulled, one frame brings the eye back onto the
        // player and leaves the OVR recenter count unchanged.
        rig.localPosition = V(2, 0, 0);
        hand.SetState(G, 0);
        Run(1);
        Near(player.position, eye.position);
        Assert.Equal(1, OVRManager.display.recenterCount);
        // The frame with Recenter pressed and the two frames holding A raise the OVR count from 1
        // to 4.
        Input.PressButton("Recenter");
        Run(1);
        Input.ReleaseButton("Recenter");
        hand.SetState(SteamControllerInput.A, 0);
        Run(2);
        Assert.Equal(4, OVRManager.display.recenterCount);
        hand.SetState(0, 0);
        // Pressing M for two frames leaves Mirroring off.
        Input.PressKey(KeyCode.M);
        Run(2);
        Assert.False(OculusCameraController.Mirroring);
    }

    [Fact]
    public void CalibrationFillsWhileHeldThenLoadsTheNextLevel()
    {
        NoHands();
        Image img = null;
        EngineHost.RegisterLevel("Calib", () =>
        {
            img = new GameObject("Fill").AddComponent<Image>();
            new GameObject("Calib").AddComponent<SetupOculusCalibration>().image = img;
        });
        EngineHost.RegisterLevel("Start", () => new GameObject("Next"));
        // With the Rift display, the level reads its render scale from a file named RenderScale in
        // the working directory. The finally block deletes the file even if loading throws.
        InputController.SetDisplayDevice(Disp.Rift);
        File.WriteAllText("RenderScale", "0.75");
        try { EngineHost.LoadFirstLevel(); Run(1); }
        finally { File.Delete("RenderScale"); }
        Assert.Equal(0.75f, VRSettings.renderScale);
        InputTracking.SetLocalPose(VRNode.Head, V(1, 0, 2), Quaternion.identity);
        Input.PressButton("Recenter");
        // Held for 25 frames, the fill reaches 0.5, or 0.02 per frame; released for 10 frames, it
        // falls to 0.1, or 0.04 per frame.
        Run(25);
        Assert.Equal(0.5f, img.fillAmount, 3);
        Input.ReleaseButton("Recenter");
        Run(10);
        Assert.Equal(0.1f, img.fillAmount, 3);
        Input.PressButton("Recenter");
        // From 0.1 at 0.02 per frame, the fill needs 45 frames. So after 40 frames the level is
        // still 0, and 10 frames later level 1 has loaded and the head pose set at (1,0,2) has
        // been reset to zero.
        Run(40);
        Assert.Equal(0, Application.loadedLevel);
        Run(10);
        Assert.Equal(1, Application.loadedLevel);
        Near(V(0, 0, 0), InputTracking.GetLocalPosition(VRNode.Head));
        Input.ReleaseButton("Recenter");
        // With a screen display the level advances by itself: after LoadLevel(0), 9 frames still
        // show level 0 and the tenth loads level 1. AutoDetect is restored at the end.
        InputController.SetDisplayDevice(Disp.Screen);
        Application.LoadLevel(0);
        Run(9);
        Assert.Equal(0, Application.loadedLevel);
        Run(1);
        Assert.Equal(1, Application.loadedLevel);
        InputController.SetDisplayDevice(Disp.AutoDetect);
    }

    /// <summary>
    /// A held item is spawned for one side with its grip at (x,1,0), then a frame runs so the hand
    /// targets pick it up.
    /// </summary>
    static Transform Held(Hand side, float x)
    {
        HandPoseSource s = Make<HandPoseSource>("Item", V(0, 0, 0));
        s.Side = side;
        Transform g = s.HandRotSource = Make<Transform>("Grip", V(x, 1, 0), s.transform);
        Run(1);
        return g;
    }

    [Fact]
    public void HandPoseSourcesSwapTheEffectorTargets()
    {
        IKSolverFullBodyBiped ik = null;
        Transform restL = null, animL = null, animR = null;
        Scene(() =>
        {
            FullBodyBipedIK body = new GameObject("Body").AddComponent<FullBodyBipedIK>();
            ik = body.solver;
            ik.leftHandEffector.target = animL = new GameObject("AnimL").transform;
            ik.rightHandEffector.target = animR = new GameObject("AnimR").transform;
            foreach (Hand side in new[] { Hand.Left, Hand.Right })
            {
                HandPoseTarget t = Make<HandPoseTarget>(side + "Target", V(0, 0, 0), body.transform);
                t.Side = side;
                t.RestingHand = Make<Transform>("Rest", V(0, 0, 0), t.transform);
                // restL keeps the left target's resting hand, the first one made.
                restL = restL ?? t.RestingHand;
            }
        });
        IKEffector l = ik.leftHandEffector;
        IKConstraintBend bend = ik.leftArmChain.bendConstraint;
        // A held item takes over the left effector target and bend goal and hides the resting
        // hand; the effector position becomes the grip's (1,1,0).
        Transform gun = Held(Hand.Left, 1), bow;
        Assert.True(l.target == gun && bend.bendGoal == gun && !restL.gameObject.activeSelf);
        Near(V(1, 1, 0), l.position);
        bow = Held(Hand.Left, 2);
        // With two items held, destroying the first leaves the second as the target. Destroying
        // both restores the animated target and bend goal and shows the resting hand again.
        Object.Destroy(gun.parent.gameObject);
        Run(1);
        Assert.True(l.target == bow && !restL.gameObject.activeSelf);
        Object.Destroy(bow.parent.gameObject);
        Run(1);
        Assert.True(l.target == animL && bend.bendGoal == animL && restL.gameObject.activeSelf);
        // The right hand is swapped on its own, leaving the left bend goal at the animated target.
        Transform rod = Held(Hand.Right, 3);
        Assert.True(ik.rightHandEffector.target == rod && bend.bendGoal == animL);
        Object.Destroy(rod.parent.gameObject);
        Run(1);
        Assert.Same(animR, ik.rightHandEffector.target);
    }
}
