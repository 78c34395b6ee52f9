/*
 * On Awake, records this position as GlobalData.PlayerReference.
 */
using UnityEngine;

public class StartPosition : MonoBehaviour {

    void Awake() {
        GlobalData.PlayerReference = this.transform.position;
    }
}
