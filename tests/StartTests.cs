/*
 * Boots the example's scenes through EngineHost and drives them frame by frame with simulated
 * stick, button, SteamVR and key input, then checks menus, player placement, camera rigs, camera
 * effects and a child run of the program. Each test gets a new instance: the constructor routes
 * Debug messages into a list and resets the game's statics, and Dispose unhooks the list. Boot
 * must come before any input, because it chooses the device and the first menu, registers and
 * loads the levels, and lets them settle. Move, Submit and Selected turn rows and presses into
 * input frames and read the selected row back out of the menu text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.VR;
using Xunit;
using Debug = UnityEngine.Debug;
using Device = InputController.DisplayDeviceType;
using Object = UnityEngine.Object;

// The start: the example's scenes (example/Levels.cs) booted as the program boots them, walked through the menus.
public class StartTests : World, IDisposable
{
    /// <summary>
    /// Holds every Debug message of the current test, so the tests can check boot lines such as
    /// "Menu: Run " or "Found Observer Camera".
    /// </summary>
    readonly List<string> log = new List<string>();

    public StartTests()
    {
        // Hooked before Fresh and before any Boot, so that messages written while booting land in
        // this test's list.
        Debug.LogHook = log.Add;
        Fresh();
    }

    public void Dispose() { Debug.LogHook = null; }

    // The game's own statics outlive EngineHost.Reset, as they outlive a scene; a new run of the program starts them afresh.
    static void Fresh()
    {
        // Reset through reflection with GetProperty and SetValue, so that each test, and each pass
        // of the rig loop, boots as a first run.
        typeof(GameInit).GetProperty("GameInitialized").SetValue(null, false);
        GlobalData.Quitting = false;
    }

    /// <summary>
    /// Defaults to the screen device and the main menu. After loading the first level it runs 20
    /// frames, so the menus are up before a test reads them.
    /// </summary>
    static void Boot(Device device = Device.Screen, string menu = "MainMenu")
    {
        Levels.Device = device;
        Levels.FirstMenu = menu;
        Levels.Register();
        EngineHost.LoadFirstLevel();
        EngineHost.RunFrames(20);
    }

    static MenuController Menu => MenuController.Current;
    /// <summary>
    /// PlayMaker's global variables, which hold CurrentLevel and CurrentLevelParam.
    /// </summary>
    static FsmVariables Globals => PlayMakerGlobals.Instance.Variables;

    // Moves the stick past 0.5 and back, once per row (positive is down).
    static void Move(int rows)
    {
        // Each row takes two frames: one with the axis full and one back at zero. That makes each
        // row a separate push; a held stick moves only once, as the Chair test shows. Move(2)
        // therefore runs four frames.
        for (int i = 0; i < Math.Abs(rows); i++)
        {
            // Down writes -1. Move(1) sets Vertical to -1, and Move(-1) sets it to 1.
            Input.SetAxis("Vertical", rows > 0 ? -1 : 1);
            EngineHost.RunFrames(1);
            Input.SetAxis("Vertical", 0);
            EngineHost.RunFrames(1);
        }
    }

    /// <summary>
    /// Holds Submit for one frame, then runs settle frames after the release, 20 by default, so
    /// that the blink before a submenu opens has passed. Submit(0) returns straight after the
    /// release frame, for checks made right after a load.
    /// </summary>
    static void Submit(int settle = 20)
    {
        Input.PressButton("Submit");
        EngineHost.RunFrames(1);
        Input.ReleaseButton("Submit");
        EngineHost.RunFrames(settle);
    }

    static string Selected()
    {
        // The selected row is the only one starting with "<color=#000f>". Single throws if no row,
        // or more than one row, carries that tag.
        string row = Menu.MenuText.text.Split('\n').Single(l => l.StartsWith("<color=#000f>"));
        // Strips the 13-character opening tag and the 8-character "</color>". For
        // "<color=#000f>LevelSelect</color>" (32 characters) this gives Substring(13, 11), which
        // is "LevelSelect".
        return row.Substring(13, row.Length - 13 - 8);
    }

    [Fact]
    public void BootSpawnsThePlayerOnceAndPlacesItAtTheFirstLevelsDefaultStartingPoint()
    {
        // On Vive the boot picks Offset input. There must be exactly one PlayerControl, it must be
        // GlobalData.Player, and it must stand at LevelInit's default starting point.
        Boot(Device.Vive);
        Assert.Equal(Device.Vive, InputController.displayDeviceType);
        Assert.Equal(InputController.InputMode.Offset, Object.FindObjectOfType<GameInit>().defaultInputMode);
        GameObject player = Assert.Single(Object.FindObjectsOfType<PlayerControl>()).gameObject;
        Assert.Same(player, GlobalData.Player);
        LevelInit init = Object.FindObjectOfType<LevelInit>();
        LevelStartingPoint point = init.DefaultLevelInit;
        Assert.Equal(point.transform.position, player.transform.position);
        // Uses Unity's Quaternion ==, which allows a small tolerance, where Assert.Equal would
        // need the components to match exactly.
        Assert.True(point.transform.rotation == player.transform.rotation);
        Assert.Equal("Player", player.tag);
        // After boot, CurrentLevel reads "Menu" with an empty param, and the starting point's FSM
        // has reached Run.
        Assert.Equal("Menu", Globals.GetFsmString("CurrentLevel").Value);
        Assert.Equal("", Globals.GetFsmString("CurrentLevelParam").Value);
        Assert.Equal("Run", point.FSM.Fsm.ActiveStateName);
        Assert.Contains("Menu: Run ", log);

        // "name;param": the param reaches the FSM before Run; LeaveRotation keeps the player's heading.
        point.LeaveRotation = true;
        player.transform.rotation = Quaternion.Euler(0, 30, 0);
        // The name part " Men " is trimmed and lands in CurrentLevelParam as "Men". The part after
        // ';' is trimmed and reaches the point's RunParam as "Fast". The 30° heading set above
        // survives.
        init.InitLevel(Vector3.zero, "Men ; Fast");
        Assert.True(player.transform.rotation == Quaternion.Euler(0, 30, 0));
        Assert.Equal("Fast", point.FSM.FsmVariables.GetFsmString("RunParam").Value);
        Assert.Equal("Men", Globals.GetFsmString("CurrentLevelParam").Value);
        // A name with no matching starting point throws a plain Exception whose message ends with
        // that name.
        Exception e = Assert.Throws<Exception>(() => init.InitLevel(Vector3.zero, "Nowhere"));
        Assert.Equal("Level Init Not Set: Nowhere", e.Message);

        // Loading the first scene again: its GameInit copy goes, the one player stays.
        LevelSwapper.StartLoadingLevel(Levels.First, "");
        EngineHost.RunFrames(3);
        Assert.Same(player, Assert.Single(Object.FindObjectsOfType<PlayerControl>()).gameObject);
        Assert.Single(Object.FindObjectsOfType<GameInit>());
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void EachDisplayDeviceGetsItsRigUnderTheCameraHolderAndTheEffectsSetUpItsCameras()
    {
        // Pairs each device with the name of the rig prefab expected as the only child of
        // CameraHolder.
        var rigs = new[] { (Device.Screen, "ScreenRig"), (Device.Rift, "OVRCameraRig"), (Device.OSVR, "OSVRRig"), (Device.Vive, "ViveRig") };
        foreach ((Device device, string rig) in rigs)
        {
            // Reset, Fresh and log.Clear on every pass, so each device boots as a new run and the
            // observer check sees only this boot's messages.
            EngineHost.Reset();
            Fresh();
            log.Clear();
            Boot(device);
            // The screen boots in Classic input mode, and every headset in Offset.
            Assert.Equal(device == Device.Screen ? InputController.InputMode.Classic : InputController.InputMode.Offset,
                Object.FindObjectOfType<GameInit>().defaultInputMode);
            // Casting CameraHolder to Transform walks its direct children. Single requires exactly
            // one, the instantiated rig, named with Unity's "(Clone)" suffix.
            Transform r = Assert.Single(GlobalData.Player.transform.Find("CameraHolder").Cast<Transform>());
            Assert.Equal(rig + "(Clone)", r.name);
            Assert.Equal(device == Device.Rift, r.GetComponent<OVRCameraRig>() != null);
            Camera[] cams = r.GetComponentsInChildren<Camera>();
            // The first camera found in the rig is the one CameraEffects uses as DeathCam.
            Assert.Same(cams[0], CameraEffects.Current.DeathCam);
            foreach (Camera c in cams)
            {
                Assert.Equal(0.02f, c.nearClipPlane);
                // Each camera culls one layer: 9 when its lower-cased name contains "left", 8
                // otherwise. For a "LeftEye" camera the mask is every bit except 1 << 9 (512).
                Assert.Equal(~(1 << (c.name.ToLower().Contains("left") ? 9 : 8)), c.cullingMask);
                Assert.Equal(!c.name.Contains("Disable"), c.enabled);
            }
            // The observer message is logged exactly when the rig has a camera whose name contains
            // "Observer".
            Assert.Equal(cams.Any(c => c.name.Contains("Observer")), log.Contains("Found Observer Camera"));
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void TheMenuMovesOverSelectableRowsOpensASubmenuAfterTheBlinkAndGoesBack()
    {
        Boot();
        Assert.Equal("Main Menu", Menu.MenuHeading.text);
        // The selected row carries #000f. The moves below show that #0002 rows are skipped and
        // #0007 rows can be reached. So at boot only LevelSelect and Exit are selectable.
        Assert.Equal("<color=#0002>New Game</color>\n<color=#0002>Continue</color>\n<color=#000f>LevelSelect</color>\n"
            + "<color=#0002>Settings</color>\n<color=#0007>Exit</color>\n", Menu.MenuText.text.Replace("\r", ""));
        // Up from LevelSelect stays put because nothing above it is selectable. Down skips
        // Settings to reach Exit, and down from Exit stays on Exit.
        Move(-1);
        Assert.Equal("LevelSelect", Selected());
        Move(1);
        Assert.Equal("Exit", Selected());
        Move(1);
        Assert.Equal("Exit", Selected());
        // The stick is held up for five frames, yet the selection moves only one selectable row,
        // back to LevelSelect.
        Input.SetAxis("Vertical", 1);
        EngineHost.RunFrames(5);
        Input.SetAxis("Vertical", 0);
        EngineHost.RunFrames(1);
        Assert.Equal("LevelSelect", Selected());

        // The SteamVR controller: the touchpad pressed low moves down, the menu button selects.
        GameObject hand = new GameObject("Controller (left)");
        // A controller at tracked index 3, read through the relay. Its pad is fed through
        // SteamVR_Controller.Input(3).
        hand.AddComponent<SteamVR_TrackedObject>().index = (SteamVR_TrackedObject.EIndex)3;
        hand.AddComponent<SteamControllerRelay>();
        SteamVR_Controller.Device pad = SteamVR_Controller.Input(3);
        // The touch position is set first and the press follows, so a press low on the pad moves
        // one row down, to Exit.
        pad.SetAxis(Valve.VR.EVRButtonId.k_EButton_SteamVR_Touchpad, new Vector2(0, -0.8f));
        EngineHost.RunFrames(1);
        pad.SetState(SteamVR_Controller.ButtonMask.Touchpad, SteamVR_Controller.ButtonMask.Touchpad);
        EngineHost.RunFrames(2);
        pad.SetState(0, 0);
        EngineHost.RunFrames(1);
        Assert.Equal("Exit", Selected());
        // Sets only the ApplicationMenu bit in the pressed mask. The heading is still "Main Menu"
        // two frames later and reads "Exit" ten frames after that, which is the blink delay.
        pad.SetState(1ul << (int)Valve.VR.EVRButtonId.k_EButton_ApplicationMenu, 0);
        EngineHost.RunFrames(2);
        pad.SetState(0, 0);
        Assert.Equal("Main Menu", Menu.MenuHeading.text);
        EngineHost.RunFrames(10);
        Assert.Equal("Exit", Menu.MenuHeading.text);
        Assert.Equal("Yes", Selected());
        // The question appears as an unselectable #0002 row, and "Yes" starts selected.
        Assert.Contains("<color=#0002><color=#0005><i>Really Exit?</i></color></color>", Menu.MenuText.text);

        // The description fades out the old text, then shows the new one and fades in.
        Assert.Equal("", Menu.MenuDesc.text);
        // After 30 frames the new description is fully shown, at alpha 1.
        EngineHost.RunFrames(30);
        Assert.Equal("Aww :(", Menu.MenuDesc.text);
        Assert.Equal(1f, Menu.MenuDesc.color.a);
        // Down to "No" and submit returns to the main menu with Exit still selected.
        Move(1);
        Submit();
        Assert.Equal("Main Menu", Menu.MenuHeading.text);
        Assert.Equal("Exit", Selected());
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void LevelSelectLoadsTheChosenLevelAtItsStartingPointAndFadesTheCameraIn()
    {
        Boot();
        // LevelSelect is selected at boot, so the first Submit opens Level Select and the second
        // opens the "White Path" submenu.
        Submit();
        Assert.Equal("Level Select", Menu.MenuHeading.text);
        Submit();
        Assert.Equal("White Path", Menu.MenuHeading.text);
        Move(1);
        Assert.Equal("Door and Key", Selected());
        MenuController menu = Menu;
        Object.DontDestroyOnLoad(menu.gameObject); // kept past the load to see its LevelSwap action finish
        // Marked as faded out, so the load should end with the animator's FadeIn bool set. Compare
        // the Chair loads, where FadeIn stays false.
        CameraEffects.Current.FadedOut = true;
        // With settle 0 the level has already loaded and LevelLoading is false. The menu's FSM,
        // however, stays in Load until one more frame has run.
        Submit(0);
        Assert.Equal("WhitePath", Application.loadedLevelName);
        Assert.False(LevelSwapper.LevelLoading);
        // The menu row "Door and Key" resolves to the starting point named "DoorAndKey", and that
        // name becomes CurrentLevelParam.
        LevelStartingPoint door = Object.FindObjectsOfType<LevelStartingPoint>().Single(p => p.Name == "DoorAndKey");
        GameObject player = GlobalData.Player;
        Assert.Equal(door.transform.position, player.transform.position);
        Assert.True(door.transform.rotation == player.transform.rotation);
        Assert.Equal("Player", player.tag);
        Assert.Equal("Run", door.FSM.Fsm.ActiveStateName);
        Assert.Equal("WhitePath", Globals.GetFsmString("CurrentLevel").Value);
        Assert.Equal("DoorAndKey", Globals.GetFsmString("CurrentLevelParam").Value);
        Assert.True(CameraEffects.Current.GetComponent<Animator>().GetBool("FadeIn"));
        Assert.Equal("Load", menu.ControlFsm.Fsm.ActiveStateName);
        EngineHost.RunFrames(1);
        Assert.Equal("Idle", menu.ControlFsm.Fsm.ActiveStateName);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void TheChairSetsQualityVSyncBodyAndMirrorAndLoadsThePacingModes()
    {
        // Boots on Rift straight into the TheChair menu, with "Normal" selected.
        Boot(Device.Rift, "TheChair");
        Assert.Equal("The Chair", Menu.MenuHeading.text);
        Assert.Equal("Normal", Selected());
        Input.SetAxis("Vertical", -1); // held: moves once
        EngineHost.RunFrames(5);
        Input.SetAxis("Vertical", 0);
        EngineHost.RunFrames(1);
        Assert.Equal("Fast Demo Loop", Selected());
        // Three more rows down from Fast Demo Loop lead to the row whose Submit opens Quality
        // Level.
        Move(3);
        Submit();
        Assert.Equal("Quality Level", Menu.MenuHeading.text);
        // Carriage returns and the trailing newline are removed before splitting, so rows[6] is
        // the last row, Back.
        string[] rows = Menu.MenuText.text.Replace("\r", "").TrimEnd('\n').Split('\n');
        // Fantastic is shown in red and wrapped as an unselectable #0002 row.
        Assert.Equal("<color=#0002><color=#a00>Fantastic</color></color>", rows[5]);
        Assert.Equal("<color=#0007>Back</color>", rows[6]);
        Assert.Equal("Fastest", Selected());
        // Four rows down from Fastest: Fast, Simple, Good, Beautiful. After 30 frames its
        // description starts with a WARNING.
        Move(4);
        Assert.Equal("Beautiful", Selected());
        EngineHost.RunFrames(30);
        Assert.StartsWith("<color=#f00><b>WARNING:</b></color>", Menu.MenuDesc.text);
        // Back up to Good, whose description is empty. Submitting it sets quality level 3 (Fastest
        // is 0) and returns to The Chair, with Quality Settings selected.
        Move(-1);
        EngineHost.RunFrames(30);
        Assert.Equal("", Menu.MenuDesc.text);
        Submit();
        Assert.Equal(3, QualitySettings.GetQualityLevel());
        Assert.Equal("The Chair", Menu.MenuHeading.text);
        Assert.Equal("Quality Settings", Selected());

        // The mirror row toggles. After Submit it reads "Mirror: Off" and the device view is off.
        Move(1);
        Submit();
        Assert.Equal("Mirror: Off", Selected());
        Assert.False(VRSettings.showDeviceView);
        Move(1);
        Submit();
        // Each Submit flips ChairBodyVisible in PlayerPrefs, first to 0 and then to 1.
        Assert.Equal(0, PlayerPrefs.GetInt("ChairBodyVisible"));
        Submit();
        Assert.Equal(1, PlayerPrefs.GetInt("ChairBodyVisible"));
        Move(1);
        Assert.Equal("V-Sync: On", Selected());
        Submit();
        // Submitting "V-Sync: On" turns vSyncCount to 0.
        Assert.Equal(0, QualitySettings.vSyncCount);
        Move(1);
        Submit();
        Assert.Equal("Credits", Menu.MenuHeading.text);
        Submit();
        Assert.Equal("Credits", Selected());
        // After switching the display to Screen, item 7 of TheChair reports itself unselectable.
        InputController.SetDisplayDevice(Device.Screen);
        Assert.False(MenuData.GetMenuData("TheChair").Items[7].Selectable);

        // Each pacing mode loads "Chair" at its default starting point with the mode as RunParam.
        MenuController menu = Menu;
        Object.DontDestroyOnLoad(menu.gameObject);
        // Twenty rows up reaches the first pacing row, Normal. Each pass submits a mode and then
        // moves one row down to the next mode.
        Move(-20);
        foreach (string mode in new[] { "Normal", "Fast", "User", "Space" })
        {
            // Two settle frames are enough for the Chair load. The player ends up parented under
            // "Seat".
            Submit(2);
            Assert.Equal("Chair", Application.loadedLevelName);
            Assert.Equal("Seat", GlobalData.Player.transform.parent.name);
            LevelStartingPoint chair = Object.FindObjectOfType<LevelStartingPoint>();
            Assert.Equal(mode, chair.FSM.FsmVariables.GetFsmString("RunParam").Value);
            Assert.Equal("", Globals.GetFsmString("CurrentLevelParam").Value);
            Assert.False(CameraEffects.Current.GetComponent<Animator>().GetBool("FadeIn")); // not faded out
            Move(1);
        }
        Assert.Empty(EngineHost.Errors);
    }

    static void Near(Color want, Color got)
    {
        // Sums the absolute red, green and blue differences. Alpha is ignored, and the sum must
        // stay under 0.01.
        Assert.True(Mathf.Abs(want.r - got.r) + Mathf.Abs(want.g - got.g) + Mathf.Abs(want.b - got.b) < 0.01f, want + " != " + got);
    }

    [Fact]
    public void CameraEffectsPushTheirFieldsEachFrameAndANewerFadeEndsTheOlder()
    {
        Boot();
        CameraEffects fx = CameraEffects.Current;
        Camera cam = fx.DeathCam;
        fx.FogStartDistance = 10;
        fx.FogEndDistance = 200;
        fx.FogDistanceMul = 0.5f;
        fx.BackgroundFogColor = Color.red;
        fx.BackgroundFogColorAnim = Color.blue;
        fx.BackgroundFogColorBlend = 3;
        fx.AmbientLight = Color.green;
        fx.Fade = 0.5f;
        fx.VignetteIntensity = 0.3f;
        fx.Blur = 0.4f;
        EngineHost.RunFrames(1);
        // FogDistanceMul 0.5 halves both fog distances, 10 to 5 and 200 to 100, and the camera's
        // far clip follows the fog end.
        Assert.Equal(5f, RenderSettings.fogStartDistance);
        Assert.Equal(100f, RenderSettings.fogEndDistance);
        Assert.Equal(100f, cam.farClipPlane);
        // With BackgroundFogColorBlend at 3, both the background and the fog show the Anim colour,
        // blue.
        Assert.Equal(Color.blue, cam.backgroundColor);
        Assert.Equal(Color.blue, RenderSettings.fogColor);
        Near(Color.green, RenderSettings.ambientLight);
        // A Fade of 0.5 gives an exposure adjustment of 0.75. Bloom stays off until BloomStrength
        // is set.
        Assert.Equal(0.75f, cam.GetComponent<Tonemapping>().exposureAdjustment);
        Assert.False(cam.GetComponent<Bloom>().enabled);
        Assert.True(cam.GetComponent<Vignetting>().enabled);
        Assert.Equal(0.3f, cam.GetComponent<Vignetting>().intensity);
        Assert.Equal(0.4f, cam.GetComponent<BlurEffect>().blurSpread);
        // With the multiplier at 4 the fog end reads 200, not 800. A BloomStrength of 2 gives a
        // bloom intensity of 1.
        fx.FogDistanceMul = 4;
        fx.BloomStrength = 2;
        EngineHost.RunFrames(1);
        Assert.Equal(200f, RenderSettings.fogEndDistance);
        Assert.Equal(1f, cam.GetComponent<Bloom>().bloomIntensity);

        CameraEffects.FadeBackgroundColor(Color.white, 0.5f);
        CameraEffects.FadeBackgroundColorBlend(0, 0.5f);
        CameraEffects.FadeFogDistance(1, 50, 0.5f);
        CameraEffects.FadeAmbientLight(Color.red, 2f);
        // Halfway through the 0.5 s fade from red to white, green is between 0.3 and 0.7.
        EngineHost.RunSeconds(0.25f);
        Assert.InRange(fx.BackgroundFogColor.g, 0.3f, 0.7f);
        // The newer 0.2 s ambient fade takes over from the 2 s one. Half a second later the
        // ambient is exactly blue, so the older fade no longer writes.
        CameraEffects.FadeAmbientLight(Color.blue, 0.2f);
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(Color.white, cam.backgroundColor);
        Assert.Equal(1f, fx.FogStartDistance);
        Assert.Equal(50f, RenderSettings.fogEndDistance);
        Assert.Equal(Color.blue, fx.AmbientLight);
        // The screen rig's "Main Camera" is the observer; its frustum ends at the far clip the fog set (50).
        Transform t = cam.transform;
        // From the DeathCam, a point 10 ahead is inside the frustum. A point 60 ahead lies beyond
        // the far plane at 50, and a point 1 behind lies outside.
        Assert.Equal(new[] { true, false, false }, new[] { 10, 60, -1 }.Select(d =>
            fx.ObserverFrustrum.All(pl => Vector3.Dot(pl.normal, t.position + t.forward * d) + pl.distance > 0)));

        Animator animator = fx.GetComponent<Animator>();
        // TriggerAnimation sets the named bool on the effects' animator, and ClearTriggers clears
        // it again.
        CameraEffects.TriggerAnimation("GlowOff");
        Assert.True(animator.GetBool("GlowOff"));
        fx.ClearTriggers();
        Assert.False(animator.GetBool("GlowOff"));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void TheCameraEffectActionsFinishAfterTheirTimeAndFogSwapFadesBack()
    {
        Boot();
        CameraEffects fx = CameraEffects.Current;
        int interrupted = 0;
        // Counts PlayerVisionInterrupted events raised while FogSwap runs.
        GlobalEvent.GlobalEventEvent count = () => interrupted++;
        GlobalEvent.Register(count, GlobalEventList.Event.PlayerVisionInterrupted);
        // A chain of states: Ambient, then Background, then Fog, then Check. Check goes on to Swap
        // if the camera is faded in, and to Done otherwise. Each state waits for FINISHED from its
        // timed actions.
        Fsm fsm = new GameObject("Effects").AddComponent<PlayMakerFSM>().Fsm;
        fsm.AddState("Ambient", new CameraEffectAmbientBlend { SetColor = Color.red, BlendTime = 0.5f }).AddTransition("FINISHED", "Background");
        fsm.AddState("Background", new CameraEffectBackgroundColor { SetColor = Color.green, BlendTime = 0.5f },
            new CameraEffectBackgroundBlend { SetBlend = 0, BlendTime = 0.5f }).AddTransition("FINISHED", "Fog");
        fsm.AddState("Fog", new CameraEffectFogDistanceBlend { FogStart = 5, FogEnd = 100, BlendTime = 0.5f },
            new CameraEffectTriggerAnimation { Trigger = "GlowOff" }).AddTransition("FINISHED", "Check");
        fsm.AddState("Check", new CheckCameraFade { OnFadedIn = new FsmEvent("In"), OnFadedOut = new FsmEvent("Out") })
            .AddTransition("In", "Swap").AddTransition("Out", "Done");
        fsm.AddState("Swap", new FogSwap { SwapColor = Color.white, BlendTime = 0.5f }).AddTransition("FINISHED", "Done");
        fsm.AddState("Done");
        // At 0.3 s the 0.5 s ambient blend is still running. By 0.6 s it has finished, and the
        // ambient is exactly red.
        EngineHost.RunSeconds(0.3f);
        Assert.Equal("Ambient", fsm.ActiveStateName);
        EngineHost.RunSeconds(0.3f);
        Assert.Equal("Background", fsm.ActiveStateName);
        Assert.Equal(Color.red, fx.AmbientLight);
        EngineHost.RunSeconds(0.6f);
        // Both 0.5 s background actions finished together, and the trigger action has already set
        // GlowOff.
        Assert.Equal("Fog", fsm.ActiveStateName);
        Assert.Equal(Color.green, fx.BackgroundFogColor);
        Assert.Equal(0f, fx.BackgroundFogColorBlend);
        Assert.True(fx.GetComponent<Animator>().GetBool("GlowOff"));
        EngineHost.RunSeconds(0.6f);
        // The camera counted as faded in, so Check went to Swap. Partway through, the fog end is
        // between 1 and 90 and red is between 0.05 and 0.95 as green moves towards white.
        Assert.Equal("Swap", fsm.ActiveStateName);
        Assert.InRange(fx.FogEndDistance, 1f, 90f);
        Assert.InRange(fx.BackgroundFogColor.r, 0.05f, 0.95f); // green towards white
        Assert.Equal(0, interrupted);
        EngineHost.RunSeconds(1.5f);
        // Unregistered before the checks so the counter stops. By then the swap has raised the
        // event once, and the fog and colour have faded back to 100 and green.
        GlobalEvent.Unregister(count, GlobalEventList.Event.PlayerVisionInterrupted);
        Assert.Equal("Done", fsm.ActiveStateName);
        Assert.Equal(1, interrupted);
        Assert.Equal(100f, fx.FogEndDistance, 1f);
        Near(Color.green, fx.BackgroundFogColor);
        Assert.Empty(EngineHost.Errors);
    }

    // The program itself, as the README starts it: flags from its arguments (the last wins), Exit, Yes quits.
    [Fact]
    public void TheProgramBootsFromItsArgumentsAndExitYesQuits()
    {
        // Runs the built example assembly with the dotnet host, using DOTNET_HOST_PATH when it is
        // set.
        ProcessStartInfo start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        // ForceOculus comes before ForceScreen, and the display still ends up as Screen.
        foreach (string a in new[] { typeof(Levels).Assembly.Location, "ForceOculus", "ForceScreen" }) start.ArgumentList.Add(a);
        using Process p = Process.Start(start);
        // Down to Exit, submit, wait 20 frames, submit Yes. Closing input ends the script.
        p.StandardInput.Write("down\nsubmit\nwait 20\nsubmit\n");
        p.StandardInput.Close();
        string output = p.StandardOutput.ReadToEnd();
        // Gives the process up to 60 seconds to exit.
        Assert.True(p.WaitForExit(60000));
        Assert.Contains("display: Screen\n", output);
        Assert.Contains("== Exit ==\n - Really Exit?\n > Yes\n   No\n", output);
        Assert.EndsWith("$ submit\nquit (GlobalData.Quitting = True)\n", output);
        Assert.DoesNotContain("Error", output);
    }
}
