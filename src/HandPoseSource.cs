/*
 * Hands this transform and its rotation source to the hand target for its side on start, and tells
 * that target when it is destroyed so the resting pose can come back.
 */
using UnityEngine;

public class HandPoseSource : MonoBehaviour {
	public HandPoseTarget.Hand Side;
	public Transform HandRotSource;

	void Start() {
		if (HandPoseTarget.LeftHand == null) return;
		if (Side == HandPoseTarget.Hand.Left)
			HandPoseTarget.LeftHand.SetSource(transform, HandRotSource);
		else
			HandPoseTarget.RightHand.SetSource(transform, HandRotSource);
	}
	void OnDestroy() {
		if (HandPoseTarget.LeftHand == null) return;
		if (Side == HandPoseTarget.Hand.Left)
			HandPoseTarget.LeftHand.SourceRemoved(transform);
		else
			HandPoseTarget.RightHand.SourceRemoved(transform);
	}
}
