/*
 * Writes the number of direct children of the target GameObject into storeResult, once on entry or
 * on every update when EveryFrame is set.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.GameObject)]
    [Tooltip("Gets the number of children that a GameObject has. EXTENDED")]
    public class GetChildCountEX : FsmStateAction
    {
        [RequiredField]
        [Tooltip("The GameObject to test.")]
        public FsmOwnerDefault gameObject;

        [RequiredField]
        [UIHint(UIHint.Variable)]
        [Tooltip("Store the number of children in an int variable.")]
        public FsmInt storeResult;

        public bool EveryFrame;

        public override void Reset()
        {
            gameObject = null;
            storeResult = null;
        }
        
        public override void OnEnter()
        {
            DoGetChildCount();

            if (!EveryFrame)
                Finish();
        }
        
        public override void OnUpdate()
        {
            DoGetChildCount();
        }
        
        void DoGetChildCount()
        {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            // A missing target leaves storeResult unchanged rather than setting it to zero.
            if (go == null) return;
            // Only immediate children count: an object with two children, one of which has three
            // of its own, stores 2.
            storeResult.Value = go.transform.childCount;
        }
    }
}
