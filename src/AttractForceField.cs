using UnityEngine;

/// <summary>
/// Pulls rigidbodies inside the trigger towards the transform, proportional to their distance
/// </summary>
public class AttractForceField : MonoBehaviour 
{
    public float Strength;

    void OnTriggerStay(Collider c)
    {
        if(c.attachedRigidbody)
        {
            // The force grows with distance: at 2 units with Strength 5 the force is 10.
            c.attachedRigidbody.AddForce((transform.position - c.attachedRigidbody.transform.position) * Strength);
        }
    }
}
