using UnityEngine;
using HutongGames.PlayMaker;

[ActionCategory(ActionCategory.Transform)]
public class UnparentPlayer : FsmStateAction
{
	public FsmGameObject Parent;
	public override void OnEnter()
	{
		//N: This does not change the scale of the object. Bad side-effect: Dropped objects might not change scale with parent...
		GlobalData.Player.transform.parent = null;
		Finish();
	}
}
