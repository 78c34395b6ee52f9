/*
 * Debounces a bool: OutputBool takes InputBool's value only after the input has held a value
 * different from the output for DelayBeforeOn (turning true) or DelayBeforeOff (turning false),
 * counted in fixed-update steps. On each flip it sends OnTrue or OnFalse.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory (ActionCategory.Logic)]
	[Tooltip ("Smooths out a bool - needs to be in certain state for certain period of time to flip.")]
	public class SmoothBool : FsmStateAction
	{
		public FsmFloat DelayBeforeOn;
		public FsmFloat DelayBeforeOff;
		public FsmBool InputBool;
		public FsmBool OutputBool;
		public FsmEvent OnTrue;
		public FsmEvent OnFalse;
		
		public override void Awake ()
		{
			base.Awake ();
			// Makes the FSM call OnFixedUpdate, where all the timing is done.
			Fsm.HandleFixedUpdate = true;
		}

		bool lastInput;
		/// <summary>
		/// A value of zero or less means no timer is running.
		/// </summary>
		float changeTimeout = float.MinValue;
		public override void Reset ()
		{
			OnTrue = null;
			OnFalse = null;
			DelayBeforeOff = 1;
			DelayBeforeOn = 1;
			changeTimeout = float.MinValue;
		}
		public override void OnEnter ()
		{
			// Starting from the current input means a mismatch already present on entry starts no
			// timer until the input changes.
			lastInput = InputBool.Value;
		}

		public override void OnFixedUpdate ()
		{
			if (lastInput != InputBool.Value) {
				// value changed
				if (InputBool.Value != OutputBool.Value) {
					// set a timer
					changeTimeout = InputBool.Value ? DelayBeforeOn.Value : DelayBeforeOff.Value;
				} else {
					// stop a timer
					changeTimeout = -1;
				}
			}
			if (changeTimeout > 0) {
				// With DelayBeforeOn 1 and fixedDeltaTime 0.02, the input must stay true for 50
				// fixed steps before the output turns true.
				changeTimeout -= Time.fixedDeltaTime;
				// A delay of zero or less never starts a timer at 790, so the output does not
				// flip.
				if (changeTimeout <= 0) {
					// flip state
					OutputBool.Value = InputBool.Value;
					// The event matches the new output.
					Fsm.Event (OutputBool.Value ? OnTrue : OnFalse);
				}
			}
			lastInput = InputBool.Value;
		}
	}
}
