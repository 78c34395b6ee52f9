/*
 * Reads Held from the target's GravItem and sends OnHeld or OnNotHeld, once on entry or on every
 * update when EveryFrame is set.
 */
using UnityEngine;

using HutongGames.PlayMaker;
[ActionCategory(ActionCategory.StateMachine)]
[HutongGames.PlayMaker.Tooltip("Checks if the grav item is held")]
public class GravItemHeldStatus : FsmStateAction {

	[RequiredField]
	[CheckForComponent(typeof(GravItem))]
	public FsmOwnerDefault gameObject;
	public FsmEvent OnHeld;
	public FsmEvent OnNotHeld;

	public bool EveryFrame;


	public override void Reset()
	{
		OnHeld = null;
		OnNotHeld = null;
		gameObject = null;
		EveryFrame = false;
	}

	public override void OnEnter()
	{
		DoCheckFade();
		if(!EveryFrame)
			Finish();
	}

	public override void OnUpdate()
	{
		DoCheckFade();
	}
	
	void DoCheckFade()
	{	
		var go = Fsm.GetOwnerDefaultTarget (gameObject);
		// A missing target sends neither event.
		if (go == null)  return;
		var gi = go.GetComponent<GravItem> ();
		Fsm.Event (gi.Held ? OnHeld : OnNotHeld);
	}
}
