/*
 * Fades the fog start and end distances to FogStart and FogEnd over BlendTime seconds, then
 * finishes once that time is up.
 */
using UnityEngine;
using HutongGames.PlayMaker;

[ActionCategory(ActionCategory.Camera), HutongGames.PlayMaker.Tooltip("Blends background blend")]
public class CameraEffectFogDistanceBlend : FsmStateAction
{
	public FsmFloat FogStart;
	public FsmFloat FogEnd;
	public FsmFloat BlendTime;

	float started;

	public override void Reset()
	{
		BlendTime = 1;
		FogStart = 0;
        FogEnd = 100;
		started = -1;
	}

	public override void OnEnter()
	{
		CameraEffects.FadeFogDistance(FogStart.Value, FogEnd.Value, BlendTime.Value);
		// The action finishes on the first update with Time.time past this value, so the state
		// stays occupied for roughly the whole fade.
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
