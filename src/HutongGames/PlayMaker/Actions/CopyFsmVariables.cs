/*
 * Pushes this FSM's bool variables into a target FSM by name, once on entry or on every update
 * when everyFrame is set. Only bool variables are copied. A missing target object or FSM turns the
 * step into a no-op.
 */
using System;
using HutongGames.PlayMaker;
using UnityEngine;
using Object = UnityEngine.Object;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.StateMachine)]
	[Tooltip("Copy Fsm Variables")]
    public class CopyFsmVariables : FsmStateAction
    {
        [RequiredField]
		[Tooltip("The GameObject that owns the FSM")]
        public FsmOwnerDefault targetFsmOwner;

		[UIHint(UIHint.FsmName)]
		[Tooltip("Optional name of FSM on Game Object")]
        public FsmString fsmName;
        
        [Tooltip("Repeat every frame.")]
        public bool everyFrame;
        
        public override void Reset()
        {
            targetFsmOwner = null;
            fsmName = string.Empty;
        }

        public override void OnEnter()
        {
            DoCopyVariables();

            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            DoCopyVariables();
        }

        void DoCopyVariables()
        {
            var target = Fsm.GetOwnerDefaultTarget(targetFsmOwner);
            if(target == null) return;
            
            // fsmName picks which FSM on the target receives the values; Reset sets it to an empty
            // string.
            var target_fsm = ActionHelpers.GetGameObjectFsm(target, fsmName.Value);
            if(target_fsm == null) return;

            var boolVariables = Fsm.Variables.BoolVariables;
            foreach (var t in boolVariables)
            {
                // Lookup is by name and type on each copy. A bool IsOpen here overwrites a bool
                // IsOpen there, but an int IsOpen in the target is left untouched, as are target
                // bools with no match here.
                var variable = target_fsm.FsmVariables.FindFsmBool(t.Name);
                if (variable != null)
                    variable.Value = t.Value;
            }
        }
    }
}
