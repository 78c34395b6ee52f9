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
        /// This action only logs an error and pauses the editor; it triggers nothing.
        /// </summary>
        public override void OnEnter()
        {
			Debug.LogError("BroadcastTriggerEventTarget not implemented");
			Debug.Break();
        }
	}
}
