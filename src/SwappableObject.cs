/*
 * Gives a swappable object a key; Active also needs active parents.
 */
using UnityEngine;

public class SwappableObject : MonoBehaviour {

    public string Key;

    public bool Active {
        get {
            return this.gameObject.activeInHierarchy;
        }
    }
}
