/*
 * Forwards a trigger to every listed target in list order.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventSource : MonoBehaviour {
    public List<IEventTarget> Targets;

    protected void TriggerEvent() {
        foreach (IEventTarget target in Targets)
            target.Trigger();
    }
}
