/*
 * Snaps this transform each LateUpdate to the pose in EyesPosition.
 */
using UnityEngine;

public class PositionToEyesPosition : MonoBehaviour 
{
	void LateUpdate () 
    {
        transform.position = EyesPosition.Position;
        transform.rotation = EyesPosition.Rotation;
	}
}
