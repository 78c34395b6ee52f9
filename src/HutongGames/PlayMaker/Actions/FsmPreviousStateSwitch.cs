/*
 * Compares the name of this FSM's previously active state against a list and sends the paired
 * event for the first match, then finishes in the same frame.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Logic)]
    [Tooltip("Sends Events based on the current State of an FSM.")]
    public class FsmPreviousStateSwitch : FsmStateAction
    {
        [CompoundArray("State Switches", "Compare State", "Send Event")]
        public FsmString[] compareTo;
        public FsmEvent[] sendEvent;

        public override void Reset()
        {
            // Reset leaves one empty slot in each of the two parallel arrays, which the inspector
            // shows as one state/event pair.
            compareTo = new FsmString[1];
            sendEvent = new FsmEvent[1];
        }

        public override void OnEnter()
        {
            DoFsmStateSwitch();
            Finish();
        }

        void DoFsmStateSwitch()
        {
            var prevState = Fsm.PreviousActiveState == null ? null : Fsm.PreviousActiveState.Name;
            // With no previous state, no comparison is made and nothing is sent.
            if (prevState == null) return;

            // Names must match exactly with case-sensitive string equality, and when two entries
            // hold the same name the earlier one wins.
            for (int i = 0; i < compareTo.Length; i++) {
                if (prevState == compareTo[i].Value) {
                    Fsm.Event(sendEvent[i]);
                    return;
                }
            }
        }
    }
}
