/*
 * PlayMaker action that stores the reference transform's position in GlobalData (or clears it),
 * starts loading the named level, and stays in the state while loading.
 */
using UnityEngine;

[HutongGames.PlayMaker.ActionCategory(HutongGames.PlayMaker.ActionCategory.Logic)]
public class LevelSwap: HutongGames.PlayMaker.FsmStateAction {

    public HutongGames.PlayMaker.FsmString LevelName;
    public HutongGames.PlayMaker.FsmString LevelParam;
    public Transform playerReference;

    public override void OnEnter() {
        if (playerReference != null) {
            GlobalData.PlayerReference = playerReference.position;
        }else {
            GlobalData.PlayerReference = null;
        }
        LevelSwapper.StartLoadingLevel(LevelName.Value, LevelParam.Value);
    }

    public override void OnUpdate() {
        // LevelSwapper clears this flag after the new level's LevelInit has run.
        if (!LevelSwapper.LevelLoading) {
                Finish();
        }
    }
}
