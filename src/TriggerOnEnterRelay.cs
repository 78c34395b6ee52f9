/*
 * Exposes OnTriggerEnter as a public delegate, so code without its own trigger callbacks, such as
 * TriggerEventEX, receives it.
 */
using HutongGames.PlayMaker.Actions;
using UnityEngine;

public class TriggerOnEnterRelay : MonoBehaviour
{
    public delegate void TriggerEvent(Collider c);

    public TriggerOnEnterRelay.TriggerEvent onEnter;

    private void OnTriggerEnter(Collider c)
    {
        if (this.onEnter != null)
        {
            this.onEnter(c);
        }
    }
}
