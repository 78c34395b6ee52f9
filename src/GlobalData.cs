using UnityEngine;

/// <summary>
/// Holds Global Data to be used throughout the project
/// ex:
/// Static reference to the player
/// 
/// Also good for stuff like Particle prefabs, object prefabs
/// and global material sets
/// 
/// </summary>
public class GlobalData : MonoBehaviour {

    public static GlobalData Data;

    public static GameObject Player;
    public static Vector3? PlayerReference;

    public AudioClip ChimeSound;

    public Material InvisibleMaterial;

    public static int InvisibleLayer;
    public static bool Quitting;

    /// <summary>
    /// Later copies skip setup but are not destroyed, so Data keeps pointing at the first instance.
    /// </summary>
    void Awake() {

        if (GameInit.GameInitialized) {
            return;
        }
        Data = this;
        DontDestroyOnLoad(this);

        // Returns -1 if no layer named "Invisible" exists.
        InvisibleLayer = LayerMask.NameToLayer("Invisible");
    }

    void OnApplicationQuit() {
        Quitting = true;
    }
}
