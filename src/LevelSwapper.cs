/*
 * Keeps one persistent instance and carries an init status across a scene load. StartLoadingLevel
 * flags loading, untags and unparents the player, stores the status and starts an async load.
 * Init, called from the new scene's LevelInit, places the player, fades the camera in if it was
 * faded out and clears the flag.
 */
using UnityEngine;

public class LevelSwapper : MonoBehaviour {

    public static bool LevelLoading;

    static LevelSwapper thisobj;
    static string initStatus;

    void Awake() {
        if (GameInit.GameInitialized) {
            return;
        }
        DontDestroyOnLoad(this.gameObject);
        thisobj = this;
    }

    public static void StartLoadingLevel(string name, string initStatus) {
        LevelLoading = true;
        GlobalData.Player.tag = "Untagged";
        GlobalData.Player.transform.parent = null;
        LevelSwapper.initStatus = initStatus;
        Application.LoadLevelAsync(name);
    }

    public static void Init(LevelInit init) {
        Debug.Log("Starting Level Init");
        Screen.lockCursor = true;
        Cursor.visible = false;

        Vector3 offset = Vector3.zero;
        if (GlobalData.PlayerReference != null) {
            // For example, a player at (5,0,3) and a reference at (4,0,0) give an offset of
            // (1,0,3).
            offset = GlobalData.Player.transform.position - GlobalData.PlayerReference.Value;
        }

        init.InitLevel(offset, initStatus);


        Debug.Log("Camera Fade: " + CameraEffects.Current.FadedOut);
        if (CameraEffects.Current.FadedOut) {
            CameraEffects.TriggerAnimation("FadeIn");
        }

        LevelLoading = false;
    }

}
