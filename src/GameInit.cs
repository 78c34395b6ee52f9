/*
 * Keeps its first instance across scene loads and discards later copies. It spawns the player into
 * GlobalData.Player, picks the display device from the editor default and command-line switches,
 * derives the input mode, and hands the devices to InputController. Start then marks the game
 * initialized and has the scene's LevelInit place the player.
 */
using UnityEngine;

/// <summary>
/// This game object is instantiated first and persists throughout the game
/// Use this to initialize scene-independent objects and data
/// </summary>
public class GameInit : MonoBehaviour {
    public GameObject PlayerPrefab;
    public InputController.DisplayDeviceType defaultDisplayDevice;
    public InputController.DisplayDeviceType defaultDisplayDeviceEditor = InputController.DisplayDeviceType.Screen;
    public InputController.InputDeviceType defaultInputDevice;
    public InputController.InputMode defaultInputMode;

    public static bool GameInitialized {
        get;
        private set;
    }

    public string DEBUG_LevelInit;

    void Awake() {
        // The flag is set only in Start, so only copies that wake in later scenes are destroyed
        // here.
        if (GameInitialized) {
            Destroy(this.gameObject);
            return;
        }

        DontDestroyOnLoad(this.gameObject);

        Screen.lockCursor = true;
        Cursor.visible = false;

        GameObject player = Instantiate(PlayerPrefab) as GameObject;
        GlobalData.Player = player;

        //#####DISPLAY SETUP#####//
        //Detect if there's any command line arguments for Display Device

        string[] cmdArgs = System.Environment.GetCommandLineArgs();

        // Applied before the arguments are read, so command-line switches still override it in the
        // editor.
        if(Application.isEditor)
        {
            defaultDisplayDevice = defaultDisplayDeviceEditor;
        }

        // Arguments match by substring and each one can overwrite the device, so the last matching
        // argument wins.
        foreach (string arg in cmdArgs) {
            if (arg.Contains("ForceOculus")) {
                defaultDisplayDevice = InputController.DisplayDeviceType.Rift;
            } 

            if(arg.Contains("ForceScreen"))
            {
                defaultDisplayDevice = InputController.DisplayDeviceType.Screen;
            }

            if (arg.Contains("ForceOSVR")) {
                defaultDisplayDevice = InputController.DisplayDeviceType.OSVR;
            }

            if (arg.Contains("ForceVive")) {
                defaultDisplayDevice = InputController.DisplayDeviceType.Vive;
            }
        }

        // A plain screen gets Classic input mode; every headset type gets Offset.
        if (defaultDisplayDevice == InputController.DisplayDeviceType.Screen) {
            defaultInputMode = InputController.InputMode.Classic;
        } else {
            defaultInputMode = InputController.InputMode.Offset;
        }

        //apply device settings via InputController object
        InputController.SetDisplayDevice (defaultDisplayDevice);
    InputController.SetInputDevice(defaultInputDevice);
    }

    void Start() {

        //misc game/unity flags
        GameInitialized = true;

        //#####OTHER SETUP#####//

        string debugInit = null;

        debugInit = DEBUG_LevelInit;

        // Requires a LevelInit in the first scene; an empty DEBUG_LevelInit selects its default
        // start point, otherwise the text is read as a start point name with an optional ';' run
        // parameter.
        FindObjectOfType<LevelInit>().InitLevel (Vector3.zero, debugInit);

        Screen.lockCursor = true;
        Cursor.visible = false;
    }
}
