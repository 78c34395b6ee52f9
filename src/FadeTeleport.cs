/*
 * When a Player-tagged collider enters, hands it this target for teleporting and starts the white
 * teleport camera animation.
 */
using UnityEngine;

public class FadeTeleport : MonoBehaviour {

    public Transform Target;

    void OnTriggerEnter(Collider c) {
        if (c.tag != "Player") {
            return;
        }

        c.GetComponent<PlayerInteraction>().TeleportTarget = this.Target;

        CameraEffects.TriggerAnimation("WhiteTeleport");
    }
}
