/*
 * Asks CameraEffects to move the background colour blend toward SetBlend over BlendTime seconds,
 * and keeps the action active until that duration has elapsed.
 */
using UnityEngine;
using HutongGames.PlayMaker;

[ActionCategory(ActionCategory.Camera), HutongGames.PlayMaker.Tooltip("Blends background blend")]
public class CameraEffectBackgroundBlend : FsmStateAction
{
	public FsmFloat SetBlend;
	public FsmFloat BlendTime;

	float started;

	public override void Reset()
	{
		BlendTime = 1;
		SetBlend = 0;
		started = -1;
	}

	public override void OnEnter()
	{

		CameraEffects.FadeBackgroundColorBlend(SetBlend.Value, BlendTime.Value);
        // Stores the moment the fade should end; OnUpdate finishes once Time.time is strictly past
        // it, so a BlendTime of 0 still waits one update.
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
