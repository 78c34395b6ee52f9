/*
 * On collision, damages the PlayerInteraction on the hitting collider's attached Rigidbody, so any
 * collider under the player's body counts.
 */
using UnityEngine;

public class HurtPlayer : MonoBehaviour {

    public float Damage;

    void OnCollisionEnter(Collision c) {
        if (c.collider.attachedRigidbody) {
            PlayerInteraction objectInteraction = c.collider.attachedRigidbody.GetComponent<PlayerInteraction>();
            if (objectInteraction) {
                objectInteraction.Hurt(Damage);
            }
        }
    }
}
