/*
 * Briefly hides the view with fog. It records the current fog distances and colour, then fades the
 * distances to 0 and the background colour to SwapColor over BlendTime. Once that time has passed,
 * it raises the PlayerVisionInterrupted global event and starts fading back to the recorded
 * values.
 */
using UnityEngine;
using HutongGames.PlayMaker;

[ActionCategory(ActionCategory.Camera)]
public class FogSwap : FsmStateAction
{
	public FsmColor SwapColor;
	public FsmFloat BlendTime;
	public FsmEvent OnSwap;

    float started;

	private float prevFogStart;
	private float prevFogEnd;
	private Color prevFogColor;

	public override void Reset()
	{
		BlendTime = 1;
		OnSwap = null;
        started = -1;
	}

	public override void OnEnter()
	{
		// These must be captured before the fades start, or the restore would return to partly
		// faded values.
		prevFogStart = CameraEffects.Current.FogStartDistance;
		prevFogEnd = CameraEffects.Current.FogEndDistance;
		prevFogColor = CameraEffects.Current.BackgroundFogColor;

		CameraEffects.FadeFogDistance(0, 0, BlendTime.Value);
        CameraEffects.FadeBackgroundColor(SwapColor.Value, BlendTime.Value);

        started = Time.time + BlendTime.Value;
	}

    public override void OnUpdate()
    {
        if (Time.time > started)
        {
            started = -1;

			GlobalEvent.Trigger(GlobalEventList.Event.PlayerVisionInterrupted);

			// The fade back is only started; the action finishes in this same update, without
			// waiting BlendTime a second time.
			CameraEffects.FadeFogDistance(prevFogStart, prevFogEnd, BlendTime.Value);
            CameraEffects.FadeBackgroundColor(prevFogColor, BlendTime.Value);

			Finish();
        }
    }
}
