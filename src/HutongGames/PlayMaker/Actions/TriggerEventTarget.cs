using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Script)]
    [Tooltip("Triggers external event target")]
    public class TriggerEventTarget : FsmStateAction
    {
        [RequiredField]
        public FsmObject Target;

        public override void OnEnter()
        {
            IEventTarget et = Target.Value as IEventTarget;
            if(et != null)
                et.Trigger();
            Finish();
        }
    }
}
