// The scenes the engine would load, built in code from the game's own components as the editor's scene data would hold them.
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds each scene of the game in code and registers it under its name with EngineHost. Register
/// is the entry point: it names layers 8 to 10 and maps four scene names to builders. BuildFirst
/// puts together the first scene: the player prefab handed to GameInit, the global objects, the
/// menu and one starting point. The other scenes hold only a LevelInit. Menu, Level and Player wire
/// PlayMaker machines and camera rigs from the private actions at the end and from the Rig and
/// Child helpers.
/// </summary>
public static class Levels
{
    /// <summary>
    /// Serves both as the name the first scene is registered under and as the name of that scene's
    /// single starting point in BuildFirst.
    /// </summary>
    public const string First = "Menu";
    // As set in the first scene: the menu it opens and GameInit's display device when no flag is given.
    public static string FirstMenu = "MainMenu";
    public static InputController.DisplayDeviceType Device = InputController.DisplayDeviceType.Rift;

    /// <summary>
    /// The layers are named before any builder is registered. WhitePath's six starting points land
    /// at z = 0 to 50, with Beginning as the default. Chair's player is parented to a new Seat
    /// object made when that scene is built.
    /// </summary>
    public static void Register()
    {
        LayerMask.DefineLayer(8, "LeftEyeOnly");
        LayerMask.DefineLayer(9, "RightEyeOnly");
        LayerMask.DefineLayer(10, "Invisible");
        EngineHost.RegisterLevel(First, BuildFirst);
        EngineHost.RegisterLevel("WhitePath", () => Level(null, "Beginning", "DoorAndKey", "FirstEncounter", "SecondEncounter", "ThirdEncounter", "ThirdBattle"));
        EngineHost.RegisterLevel("Chair", () => Level(new GameObject("Seat").transform, "Chair"));
        EngineHost.RegisterLevel("Death", () => Level(null, "Death"));
    }

    /// <summary>
    /// GameInit takes its prefab from Player() and its display device from Device. The LevelInit
    /// built last has one point, Menu, which becomes its default.
    /// </summary>
    static void BuildFirst()
    {
        GameInit init = new GameObject("GameInit").AddComponent<GameInit>();
        init.PlayerPrefab = Player();
        init.defaultDisplayDevice = Device;
        new GameObject("GlobalData").AddComponent<GlobalData>();
        new GameObject("LevelSwapper").AddComponent<LevelSwapper>();
        new GameObject("MusicComposer").AddComponent<MusicComposer>();
        Menu();
        Level(null, "Menu");
    }

    /// <summary>
    /// The Control machine starts in Swap because Swap is the first state added. Swap sends
    /// SwapMenu to the menu object and finishes at once, so FINISHED moves the machine to Idle.
    /// From Idle, the Blink event waits 0.15 s and comes back through Swap. LoadLevel runs a
    /// LevelSwap and then returns to Idle.
    /// </summary>
    public static MenuController Menu()
    {
        GameObject go = new GameObject("Menu");
        MenuController menu = go.AddComponent<MenuController>();
        menu.CurrentMenu = FirstMenu;
        menu.menuMove = go.AddComponent<AudioSource>();
        menu.MenuHeading = Child(go, "Heading").AddComponent<TextMesh>();
        menu.MenuText = Child(go, "Text").AddComponent<Text>();
        menu.MenuDesc = Child(go, "Description").AddComponent<Text>();
        menu.ControlFsm = go.AddComponent<PlayMakerFSM>();
        Fsm fsm = menu.ControlFsm.Fsm;
        fsm.Name = "Control";
        fsm.AddState("Swap", new SendMessage { Method = "SwapMenu" }).AddTransition("FINISHED", "Idle");
        fsm.AddState("Idle").AddTransition("Blink", "Blink").AddTransition("LoadLevel", "Load");
        fsm.AddState("Blink", new Wait { Seconds = 0.15f }).AddTransition("FINISHED", "Swap");
        // GetFsmString adds LevelName and LevelParam to this machine's variables. Setting them by
        // name on the Control machine therefore changes what LevelSwap reads.
        fsm.AddState("Load", new LevelSwap { LevelName = fsm.Variables.GetFsmString("LevelName"), LevelParam = fsm.Variables.GetFsmString("LevelParam") })
            .AddTransition("FINISHED", "Idle");
        return menu;
    }

    // A scene's LevelInit with its starting points, 10 m apart along z and facing +x; the first is the default.
    public static LevelInit Level(Transform parentPlayer, params string[] points)
    {
        LevelInit init = new GameObject("LevelInit").AddComponent<LevelInit>();
        init.ParentPlayer = parentPlayer;
        // At least one name is needed: with none, this array is empty and reading LevelInits[0]
        // below throws.
        init.LevelInits = new LevelStartingPoint[points.Length];
        for (int i = 0; i < points.Length; i++)
        {
            GameObject go = new GameObject(points[i]);
            // Point i sits at z = 10·i, so three names give points at 0, 10 and 20.
            go.transform.position = new Vector3(0, 0, 10 * i);
            go.transform.rotation = Quaternion.Euler(0, 90, 0);
            LevelStartingPoint point = init.LevelInits[i] = go.AddComponent<LevelStartingPoint>();
            point.Name = points[i];
            point.FSM = go.AddComponent<PlayMakerFSM>();
            // RunParam is fetched before the states are built, so LogRun holds the very variable
            // stored in this point's own machine. Each point therefore has its own RunParam.
            FsmString param = point.FSM.FsmVariables.GetFsmString("RunParam");
            // Run has no transitions. Once LogRun finishes, FINISHED finds nothing and the machine
            // stays in Run, so any later Run event is ignored.
            point.FSM.Fsm.AddState("Idle").AddTransition("Run", "Run");
            point.FSM.Fsm.AddState("Run", new LogRun { Param = param });
        }
        init.DefaultLevelInit = init.LevelInits[0];
        return init;
    }

    // The player: camera effects on the camera holder, and one camera rig per display device.
    public static GameObject Player()
    {
        GameObject player = EngineHost.MakePrefab(new GameObject("Player"));
        GameObject holder = Child(player, "CameraHolder");
        Child(player, "Body");
        player.AddComponent<Rigidbody>().isKinematic = true;
        PlayerControl control = player.AddComponent<PlayerControl>();
        CameraEffects effects = holder.AddComponent<CameraEffects>();
        // ~0 sets every bit, so the mask covers all 32 layers, including the eye-only and
        // invisible ones named in Register.
        effects.LayerMask = ~0;
        effects.AmbientLight = new Color(0.2f, 0.2f, 0.2f);
        holder.AddComponent<Animator>();
        control.CameraOffsetScreen = new Vector3(0, 1.6f, 0);
        control.ScreenCamera_Prefab = Rig("ScreenRig", "Main Camera");
        // Only the Rift rig also gets the Oculus components. Its Observer camera gets no image
        // effects, like the Vive rig's Observer and Placeholder Disable (see Rig).
        control.RiftCamera_Prefab = Rig("OVRCameraRig", "LeftEyeAnchor", "RightEyeAnchor", "Observer");
        control.RiftCamera_Prefab.AddComponent<OVRCameraRig>();
        control.RiftCamera_Prefab.AddComponent<OVRManager>();
        control.RiftCamera_Prefab.AddComponent<OculusCameraController>();
        control.OSVRCamera_Prefab = Rig("OSVRRig", "LeftEye", "RightEye");
        control.ViveCamera_Prefab = Rig("ViveRig", "Camera (left eye)", "Camera (right eye)", "Observer", "Placeholder Disable");
        return player;
    }

    /// <summary>
    /// Makes one child with a Camera for each name, in order. Names containing Observer or Disable
    /// keep a bare camera, and every other camera gets the six image effects. So ScreenRig's Main
    /// Camera gets all six, and only two of ViveRig's four cameras get them.
    /// </summary>
    static GameObject Rig(string name, params string[] cameras)
    {
        GameObject rig = EngineHost.MakePrefab(new GameObject(name));
        foreach (string c in cameras)
        {
            GameObject cam = Child(rig, c);
            cam.AddComponent<Camera>();
            if (c.Contains("Observer") || c.Contains("Disable")) continue;
            cam.AddComponent<Bloom>();
            cam.AddComponent<Tonemapping>();
            cam.AddComponent<Vignetting>();
            cam.AddComponent<BlurEffect>();
            cam.AddComponent<AmplifyColorEffect>();
            cam.AddComponent<AmplifyMotionEffect>();
        }
        return rig;
    }

    /// <summary>
    /// With worldPositionStays false, the new object's identity local transform is kept, so the
    /// child sits at its parent's origin and takes its parent's rotation.
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    // The scene's PlayMaker actions: Send Message, Wait, and a starting point's run (logs its RunParam).
    class SendMessage : FsmStateAction
    {
        public string Method;
        /// <summary>
        /// Finishing inside OnEnter lets the state end in the same step, so FINISHED follows right
        /// after the message is sent.
        /// </summary>
        public override void OnEnter() { Owner.SendMessage(Method); Finish(); }
    }

    class Wait : FsmStateAction
    {
        public float Seconds;
        float end;
        public override void OnEnter() { end = Time.time + Seconds; }
        /// <summary>
        /// The 1e-4 s slack lets a frame whose time falls just short of end through float rounding
        /// still count. With 0.02 s frames, a 0.15 s wait ends at the first update at least 0.15 s
        /// after entry, 0.16 s in. A zero wait ends on the first update, not on entry.
        /// </summary>
        public override void OnUpdate() { if (Time.time >= end - 1e-4f) Finish(); }
    }

    class LogRun : FsmStateAction
    {
        public FsmString Param;
        /// <summary>
        /// For a point named Chair with RunParam x, this logs "Chair: Run x". An unset RunParam is
        /// the empty string.
        /// </summary>
        public override void OnEnter() { Debug.Log(Owner.name + ": Run " + Param.Value); Finish(); }
    }
}
