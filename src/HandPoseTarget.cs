/*
 * Each instance registers itself as the static left or right hand in Awake and remembers the IK
 * effector target it began with. SetSource gives the effector, and for the left hand also the arm
 * bend goal, to an external transform and hides the resting hand. SourceRemoved restores both only
 * when the removed source is the latest one set, so an older source going away leaves a newer one
 * in place.
 */
using UnityEngine;
using RootMotion.FinalIK;

public class HandPoseTarget : MonoBehaviour {
	public Hand Side;

	/// <summary>
	/// The last instance to wake on each side is the one registered.
	/// </summary>
	public static HandPoseTarget LeftHand, RightHand;
	public Transform RestingHand;

	private FullBodyBipedIK body;

	private Transform originalEffector;
	private Transform lastSource;

	private void Awake() {
		body = GetComponentInParent<FullBodyBipedIK>();
		if (Side == Hand.Left) {
			LeftHand = this;
			originalEffector = body.solver.leftHandEffector.target;
		} else {
			RightHand = this;
			originalEffector = body.solver.rightHandEffector.target;
		}
	}

	public void SetSource(Transform source, Transform hand) {
		lastSource = source;
		RestingHand.gameObject.SetActive(false);

		if (Side == Hand.Left) {
			body.solver.leftHandEffector.target = hand;
			body.solver.leftArmChain.bendConstraint.bendGoal = hand;
		}
		else
			body.solver.rightHandEffector.target = hand;
	}
	public void SourceRemoved(Transform source) {
		if (source == lastSource) {
			lastSource = null;
			RestingHand.gameObject.SetActive(true);

			if (Side == Hand.Left) {
				body.solver.leftHandEffector.target = originalEffector;
				body.solver.leftArmChain.bendConstraint.bendGoal = originalEffector;
			}
			else
				body.solver.rightHandEffector.target = originalEffector;
		}
	}

	#region Hand enum
	public enum Hand {
		Left,
		Right
	}
	#endregion
}
