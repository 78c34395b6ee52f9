/*
 * Named player spawn point whose FSM LevelInit runs; can keep the player's rotation.
 */
using UnityEngine;

public class LevelStartingPoint : MonoBehaviour {
    public string Name;
    public PlayMakerFSM FSM;
    public bool LeaveRotation;
}
