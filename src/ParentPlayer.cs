/*
 * Reparents the player's transform under Parent's transform, then finishes.
 */
using HutongGames.PlayMaker;

[ActionCategory(ActionCategory.Character)]
	public class ParentPlayer : FsmStateAction
	{
	public FsmGameObject Parent;
	public override void OnEnter ()
	{
		GlobalData.Player.transform.parent = Parent.Value.transform;
		Finish ();
	}
	}
