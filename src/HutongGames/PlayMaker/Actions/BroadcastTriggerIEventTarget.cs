/*
 * Fans one state entry out to every IEventTarget component under the Root owner. Subscribers of a
 * CallbackEventSource, for example, run synchronously before the action finishes.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Events)]
    [Tooltip("Triggers external event targets")]
    public class BroadcastTriggerIEventTarget : FsmStateAction
	{
		[RequiredField]
        public FsmOwnerDefault Root;

        /// <summary>
        /// Triggers every event target on Root and its children.
        /// </summary>
        public override void OnEnter()
        {
			// GetComponentsInChildren skips inactive GameObjects by default, so targets under
			// disabled objects are not triggered.
			foreach (IEventTarget target in Fsm.GetOwnerDefaultTarget(Root).GetComponentsInChildren<IEventTarget>())
				target.Trigger();
			Finish();
        }
	}
}
