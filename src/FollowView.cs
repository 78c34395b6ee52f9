/*
 * Eases this object each late update toward a point Distance ahead of the player's head, and snaps
 * its rotation to the camera direction.
 */
using UnityEngine;

public class FollowView : MonoBehaviour {
	public float SmoothTime;
	public float Distance;

	private Vector3 posV, rotV;

	private void LateUpdate () {
		var dir = PlayerHead.Position + PlayerHead.LookDir * Distance;
		var dir2 = CameraEffects.Current.CameraDirection;

		transform.position = Vector3.SmoothDamp(transform.position, dir, ref posV, SmoothTime);
		transform.rotation = dir2;
	}
}
