/*
 * Sends OnFadedOut or OnFadedIn depending on whether the current CameraEffects instance reports
 * being faded out. The check runs once on entry, or on every update when EveryFrame is set.
 */
using System;
using UnityEngine;
using HutongGames.PlayMaker;

[ActionCategory(ActionCategory.Camera), HutongGames.PlayMaker.Tooltip("Checks if the camera is faded out")]
public class CheckCameraFade : FsmStateAction
{
	public FsmEvent OnFadedOut;
	public FsmEvent OnFadedIn;
	public Boolean EveryFrame;

	public override void Reset()
	{
		OnFadedIn= null;
		OnFadedOut = null;
		EveryFrame = false;
	}

	public override void OnEnter()
	{
		DoCheckFade();

		if (!EveryFrame)
		{
			Finish();
		}
	}

	public override void OnUpdate()
	{
		DoCheckFade();
	}

	private void DoCheckFade()
	{
	    // Exactly one of the two events is chosen per check, so with EveryFrame on, the same event
	    // is sent again each frame.
	    Fsm.Event(CameraEffects.Current.FadedOut ? OnFadedOut : OnFadedIn);
	}

}
