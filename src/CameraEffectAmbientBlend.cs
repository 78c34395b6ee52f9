/*
 * Starts a CameraEffects fade of the ambient light toward SetColor over BlendTime seconds, then
 * keeps the action running until that time has passed.
 */
using UnityEngine;
using HutongGames.PlayMaker;

[ActionCategory(ActionCategory.Camera), HutongGames.PlayMaker.Tooltip("Blends background color")]
public class CameraEffectAmbientBlend : FsmStateAction
{
	public FsmColor SetColor;
	public FsmFloat BlendTime;

	float started;

	public override void Reset()
	{
		BlendTime = 1;
	    started = -1;
	}

	public override void OnEnter()
	{
		CameraEffects.FadeAmbientLight(SetColor.Value, BlendTime.Value);
        // started holds the end time, not the start: entering at 10 s with BlendTime 1 finishes on
        // the first update after 11 s.
        started = Time.time + BlendTime.Value;
	}

    public override void OnUpdate()
    {
        if (Time.time > started)
        {
            started = -1;
            Finish();
        }
    }

}
