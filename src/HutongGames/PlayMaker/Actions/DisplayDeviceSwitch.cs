/*
 * Sends the event paired with the first entry in devices equal to
 * InputController.displayDeviceType, then finishes. With no match, no event is sent.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Logic)]
    public class DisplayDeviceSwitch : FsmStateAction
    {
        /// <summary>
        /// devices and events are parallel arrays edited as one list, so entry i of one pairs with
        /// entry i of the other.
        /// </summary>
        [CompoundArray("Switches", "Device", "Event")]
        public InputController.DisplayDeviceType[] devices;

        public FsmEvent[] events;

        public override void OnEnter()
        {
            for(var i = 0; i < devices.Length; i++)
            {
                if (InputController.displayDeviceType != devices[i])
                    continue;

                Fsm.Event(events[i]);
                break;
            }
            Finish();
        }
    }
}
