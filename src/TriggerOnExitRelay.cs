/*
 * Exposes OnTriggerExit as a public delegate, so code without its own trigger callbacks, such as
 * TriggerEventEX, receives it.
 */
using HutongGames.PlayMaker.Actions;
using UnityEngine;

public class TriggerOnExitRelay : MonoBehaviour
{
    public delegate void TriggerEvent(Collider c);

    public TriggerOnExitRelay.TriggerEvent onExit;

    private void OnTriggerExit(Collider c)
    {
        if (this.onExit != null)
        {
            this.onExit(c);
        }
    }
}
