/*
 * Sends FSM events when a VisibilityDetector reports its object becoming visible or invisible, and
 * stores the latest value. OnEnter subscribes to change events and reads the current state either
 * immediately or, if the detector's data is not yet reliable, by polling in OnUpdate. OnExit and
 * Reset unsubscribe.
 */
using UnityEngine;
using HutongGames.PlayMaker;

[ActionCategory(ActionCategory.Renderer)]
[HutongGames.PlayMaker.Tooltip("Sends events when the object becomes visible and invisible")]
public class VisibilityDetectorEvents : FsmStateAction
{
	[RequiredField]
	[CheckForComponent(typeof(VisibilityDetector))]
	public FsmOwnerDefault gameObject;
	public FsmEvent OnBecameVisible;
	public FsmEvent OnBecameInvisible;

	public FsmBool FireEventsOnEnter;
	public FsmBool FireEventsEveryFrame;

	[UIHint(UIHint.Variable)]
	public FsmBool StoreVisibility;

	private VisibilityDetector detector;

	bool testVisibility = false;

	public override void Reset()
	{
		// Unsubscribes before detector is cleared, since afterwards the handler could no longer be
		// removed.
		UnregisterEvents();

		gameObject = null;
		OnBecameInvisible = null;
		OnBecameVisible = null;
		StoreVisibility = null;

		detector = null;
		testVisibility = false;
	}

	public override void OnEnter()
	{
		//Clear any existing detector
		detector = null;
		//Find the detector
		UnityEngine.GameObject go = base.Fsm.GetOwnerDefaultTarget(gameObject);
		if (go != null)
		{
			detector = go.GetComponent<VisibilityDetector>();
		}
		if (detector != null)
		{
			//Register events (even if we do a check once based on visibility)
			detector.OnVisibilityChange += detector_OnVisibilityChange;
			if (detector.VisibilityInfoReliable)
				FetchVisibilityInfo();
			else
				testVisibility = true;
		}
	}

	public override void OnUpdate()
	{
		// Polling stops after the first reliable read unless FireEventsEveryFrame is set, in which
		// case the current state is read again every frame.
		if(detector != null && (testVisibility || FireEventsEveryFrame.Value))
		{
			if (detector.VisibilityInfoReliable)
			{
				FetchVisibilityInfo();
				testVisibility = false;
			}
		}
	}

	void FetchVisibilityInfo()
	{
		// With FireEventsOnEnter the current state is sent as an event even though it did not
		// change; otherwise it is only stored.
		if (FireEventsOnEnter.Value)
		{
			TriggerEvent(detector.Visible);
		}
		else
		{
			StoreVisibility.Value = detector.Visible;
		}
	}

	void detector_OnVisibilityChange(bool visible, VisibilityDetector source)
	{
		TriggerEvent(visible);
	}

	void TriggerEvent(bool visible)
	{
		Fsm.Event(visible ? OnBecameVisible : OnBecameInvisible);
		StoreVisibility.Value = visible;
	}

	public override void OnExit()
	{
		UnregisterEvents();
	}

	void UnregisterEvents()
	{
		if (detector != null)
		{
			detector.OnVisibilityChange -= detector_OnVisibilityChange;
		}
	}
}
