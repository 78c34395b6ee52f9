/*
 * Sets the centre of mass of the target's Rigidbody to center, once or on each update with
 * EveryFrame; the Rigidbody is looked up only on entry.
 */
using HutongGames.PlayMaker;
	public class SetCenterOfMass : FsmStateAction
	{
		public FsmOwnerDefault gameObject;
		public FsmVector3 center;
		public bool EveryFrame;

		UnityEngine.Rigidbody cRbody;
		
		public override void  OnEnter()
		{
			cRbody = Fsm.GetOwnerDefaultTarget(gameObject).GetComponent<UnityEngine.Rigidbody>();
			DoSet();
			
			if (!EveryFrame)
				Finish();
		}
		
		public override void  OnUpdate()
		{
			DoSet();
		}
		
		void  DoSet()
		{
			// A target without a Rigidbody leaves the field null, and nothing is set.
			if (cRbody != null) {
				cRbody.centerOfMass = center.Value;
			}
		}
	}
