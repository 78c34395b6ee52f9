/*
 * Starts a background colour fade to SetColor through CameraEffects and finishes the action once
 * BlendTime seconds have passed.
 */
using UnityEngine;
using HutongGames.PlayMaker;

[ActionCategory(ActionCategory.Camera), HutongGames.PlayMaker.Tooltip("Blends background color")]
public class CameraEffectBackgroundColor : FsmStateAction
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
		CameraEffects.FadeBackgroundColor(SetColor.Value, BlendTime.Value);
        // End time of the fade; e.g. entering at 5 s with BlendTime 2 keeps the state busy until
        // just after 7 s.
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
