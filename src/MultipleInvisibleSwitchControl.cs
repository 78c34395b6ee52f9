/*
 * Configures a MultipleInvisibleSwitch on its target according to changeMode and listens to its
 * OnAllChanged while the state is active. It sends OnAllVisible or OnAllInvisible and finishes as
 * finishEvent chooses. The subscription is removed in OnExit and Reset through Unregister.
 */
using UnityEngine;

using HutongGames.PlayMaker;
[ActionCategory(ActionCategory.StateMachine)]
[HutongGames.PlayMaker.Tooltip("Controls an MultipleInvisibleSwitch")]
public class MultipleInvisibleSwitchControl : FsmStateAction {
	public enum ChangeMode 
	{
		/// <summary>
		/// Leaves the switch's settings as they are.
		/// </summary>
		Ignore,
		AllowAppear,
		AllowDisappear,
		DisappearAndDestroy,
		AllowAutoToggle
	};

	public enum FinishEvent
	{
		/// <summary>
		/// Finishes on entry only when neither event is set.
		/// </summary>
		ImmediatellyWhenNoEvents,
		OnAllVisible,
		OnAllInvisible,
		Never
	}
	
	[RequiredField]
	[CheckForComponent(typeof(MultipleInvisibleSwitch))]
	public FsmOwnerDefault gameObject;
	public ChangeMode changeMode;
	public FsmEvent OnAllVisible;
	public FsmEvent OnAllInvisible;
	private MultipleInvisibleSwitch current;
	public FinishEvent finishEvent;

	public override void Reset()
	{
		gameObject = null;
		changeMode = ChangeMode.Ignore;
		OnAllInvisible = null;
		OnAllVisible = null;
		Unregister ();
	}

	public override void OnEnter()
	{
		var o = Fsm.GetOwnerDefaultTarget (gameObject);
		// A missing target or switch finishes the action without subscribing.
		if (o == null) {
			Finish();
			return;
		}
		current = o.GetComponent<MultipleInvisibleSwitch> ();
		if (current == null) {
			Finish();
			return;
		}
		current.OnAllChanged += current_OnAllChanged;
		switch (changeMode)
		{
		case ChangeMode.AllowAppear:
			current.AutoToggle = false;
			current.ObjectsCanAppear = true;
			break;
		case ChangeMode.AllowDisappear:
			current.AutoToggle = false;
			current.ObjectsCanAppear = false;
			break;
		case ChangeMode.DisappearAndDestroy:
			// Only this mode turns destroy-on-disappear on; the other modes leave it as it is.
			current.SetDestroyOnDisappear(true);
			current.AutoToggle = false;
			current.ObjectsCanAppear = false;
			break;
		case ChangeMode.AllowAutoToggle:
			// Changes only AutoToggle and leaves ObjectsCanAppear as it was.
			current.AutoToggle = true;
			break;
		}
		if (finishEvent == FinishEvent.ImmediatellyWhenNoEvents && OnAllInvisible == null && OnAllVisible == null) {
			Finish();
		}
	}

	void current_OnAllChanged (bool allVisible, MultipleInvisibleSwitch source)
	{
		// The event is sent on every change, whatever finishEvent is.
		Fsm.Event(allVisible ? OnAllVisible : OnAllInvisible);
		if (finishEvent == FinishEvent.OnAllInvisible && !allVisible) {
			Finish();
		}
		if (finishEvent == FinishEvent.OnAllVisible && allVisible) {
			Finish();
		}
	}

	void Unregister()
	{
		// Does nothing when no switch is held, so Reset and OnExit can both call it.
		if (current != null) {
			current.OnAllChanged -= current_OnAllChanged;
			current = null;
		}
	}

	public override void OnExit ()
	{
		Unregister ();
	}
}
