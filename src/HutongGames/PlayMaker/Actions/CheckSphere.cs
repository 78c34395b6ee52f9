/*
 * Counts colliders that overlap a sphere at Position with Radius and whose tag matches
 * CheckForTag. It stores the count and sends OnColliderPresent or OnNothingPresent, once or on
 * every update when EveryFrame is set.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Physics)]
        [Tooltip("Checks if there are any colliders in a sphere")]
	public class CheckSphere : FsmStateAction
	{
		public FsmVector3 Position;
		public FsmFloat Radius;
		[UIHint(UIHint.Tag)]
		public FsmString CheckForTag;
		public FsmEvent OnColliderPresent;
		public FsmEvent OnNothingPresent;
		[UIHint(UIHint.Variable)]
		public FsmInt StoreNumberOfObjects;
		public bool EveryFrame;

		public override void OnEnter()
		{
			DoCheckSphere();
			if (!EveryFrame)
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
			DoCheckSphere();
		}

		void DoCheckSphere()
		{
			var hitColliders = Physics.OverlapSphere(Position.Value, Radius.Value);
			var count = 0;
			foreach (var obj in hitColliders)
			{
				// Colliders with other tags are ignored, while several matching colliders on one
				// object are each counted, so one object can add more than 1.
				if (obj.CompareTag(CheckForTag.Value))
					count++;
			}
			StoreNumberOfObjects.Value = count;

			// One of the two events is sent on every check, so with EveryFrame on it repeats each
			// frame.
			Fsm.Event(count > 0 ? OnColliderPresent : OnNothingPresent);
		}
	}
}
