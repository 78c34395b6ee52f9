/*
 * PlayMaker action that copies its death message, level to load and level parameter into the
 * PlayMaker globals DeathMessage, DeathLoadLevel and DeathLevelParam, then finishes at once.
 */
using UnityEngine;

[HutongGames.PlayMaker.ActionCategory(HutongGames.PlayMaker.ActionCategory.Logic)]
public class SetDeathData : HutongGames.PlayMaker.FsmStateAction {

    public HutongGames.PlayMaker.FsmString DeathMessage;
    public HutongGames.PlayMaker.FsmString LoadLevel;
    public HutongGames.PlayMaker.FsmString LevelParam;

    public override void OnEnter() {
        HutongGames.PlayMaker.FsmVariables vars = PlayMakerGlobals.Instance.Variables;
        vars.GetFsmString("DeathMessage").Value = DeathMessage.Value;
        vars.GetFsmString("DeathLoadLevel").Value = LoadLevel.Value;
        vars.GetFsmString("DeathLevelParam").Value = LevelParam.Value;
        Finish();
    }
}
