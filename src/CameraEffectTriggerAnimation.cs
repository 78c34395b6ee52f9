/*
 * Passes the Trigger string to CameraEffects.TriggerAnimation on entering the state and finishes
 * at once, without waiting for any animation.
 */
using UnityEngine;
using HutongGames.PlayMaker;

[ActionCategory(ActionCategory.Camera), HutongGames.PlayMaker.Tooltip("Blends background blend")]
public class CameraEffectTriggerAnimation : FsmStateAction
{
	public FsmString Trigger;

	public override void Reset()
	{
		Trigger = null;
	}

	public override void OnEnter()
	{
		CameraEffects.TriggerAnimation(Trigger.Value);
		Finish();
	}

}
