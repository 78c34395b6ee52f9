/*
 * Exposes a C# event that Trigger raises with this component as the source; with no subscribers,
 * Trigger does nothing.
 */
using UnityEngine;

public class CallbackEventSource : MonoBehaviour, IEventTarget
{
    public delegate void EventSourceCallback(IEventTarget source);
    public event EventSourceCallback Callback;

    public void Trigger()
    {
        if (Callback != null)
            Callback(this);
    }
}
