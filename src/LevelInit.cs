/*
 * Places the player at a LevelStartingPoint chosen from an init status written as a name, or as
 * name;param. It publishes the loaded level and the name to PlayMaker globals, clears camera
 * triggers, and sends Run to the point's FSM with the param. It then moves the player there,
 * optionally reparenting and rotating it, and tags it Player.
 */
using UnityEngine;

/// <summary>
/// Use this object to initialize a level by setting the player's location in scene
/// </summary>
public class LevelInit : MonoBehaviour {
    
    public LevelStartingPoint DefaultLevelInit;
    public LevelStartingPoint[] LevelInits;
    public Transform ParentPlayer;
    
    public bool PlayerBodyVisible = true;

    public void InitLevel(Vector3 playerOffset, string initStatus) {
        string runparam = string.Empty;
        if (initStatus == null)
            initStatus = string.Empty;

        if (initStatus.Contains(";")) {
            string[] s = initStatus.Split(';');
            // Only the first two parts are used: "Cave;left;x" gives name "Cave" and param "left".
            initStatus = s[0].Trim();
            runparam = s[1].Trim();
        }


        LevelStartingPoint initUsing = null;
        if (string.IsNullOrEmpty( initStatus)){
            initUsing = DefaultLevelInit;
        } else {
            foreach (LevelStartingPoint l in LevelInits) {
                // Matched by substring in array order, so "Cave" selects a point named "Cave2" if
                // that point comes first.
                if (l.Name.Contains(initStatus)) {
                    initUsing = l;
                    break;
                }
            }

            if (initUsing == null) {
                // An unknown name throws before any globals or the player change.
                throw new System.Exception("Level Init Not Set: " + initStatus);
            }
        }


        //set a global variable (CurrentLevel and CurrentLevelParam) in PlayMakerGlobals
        HutongGames.PlayMaker.FsmVariables globals = PlayMakerGlobals.Instance.Variables;
        globals.GetFsmString("CurrentLevel").Value = Application.loadedLevelName;
        globals.GetFsmString("CurrentLevelParam").Value = initStatus;
        
        //set up player and parent- in addition to position and rotation
        GameObject player = GlobalData.Player;
        
        if (CameraEffects.Current != null) {
            CameraEffects.Current.ClearTriggers();
        }
        
        initUsing.FSM.FsmVariables.GetFsmString("RunParam").Value = runparam;
        initUsing.FSM.SendEvent("Run");

        Transform levelinit = initUsing.transform;
        if (this.ParentPlayer != null) {
            player.transform.parent = this.ParentPlayer;
        }
        Debug.Log("Setting player start position to: " + levelinit.position );
        player.transform.position = levelinit.position;
        if (!initUsing.LeaveRotation) {
            player.transform.rotation = levelinit.rotation;
        }

        // Restores the tag LevelSwapper clears when a load starts.
        player.tag = "Player";

    }

    /// <summary>
    /// Runs on each later scene load and passes this object to LevelSwapper.Init.
    /// </summary>
    void OnLevelWasLoaded(int level) {
        LevelSwapper.Init(this);
    }
}
