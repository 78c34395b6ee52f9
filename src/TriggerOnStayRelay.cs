/*
 * Exposes OnTriggerStay as a public delegate, so code without its own trigger callbacks, such as
 * TriggerEventEX, receives it.
 */
using HutongGames.PlayMaker.Actions;
using UnityEngine;

public class TriggerOnStayRelay : MonoBehaviour
{
    public delegate void TriggerEvent(Collider c);

    public TriggerOnStayRelay.TriggerEvent onStay;

    private void OnTriggerStay(Collider c)
    {
        if (this.onStay != null)
        {
            this.onStay(c);
        }
    }
}
