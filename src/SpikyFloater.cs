/*
 * Plays a random clip on start. Each physics step nudges the body toward a point 1.5 units along
 * the player's gaze when more than 1 unit away, and away from it when closer than 0.5, with 0.4 of
 * random jitter. Between 0.5 and 1 unit it drifts.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpikyFloater : MonoBehaviour {
	public List<AudioClip> Sounds;

	private void Start() {
		GetComponent<AudioSource>().clip = Sounds.PickRandom();
		GetComponent<AudioSource>().Play();
	}

	private void FixedUpdate() {
		#region Floaty movements
		var targetPos = PlayerHead.Position + (PlayerHead.LookDir * 1.5f);
		var distanceToTarget = Vector3.Distance(transform.position, targetPos);
		// This vector points from the target to the object, which is why the pull toward the
		// target uses -0.1.
		var directionToTarget = (transform.position - targetPos).normalized + (Random.onUnitSphere * 0.4f);

		if (distanceToTarget > 1)
			GetComponent<Rigidbody>().AddForce(directionToTarget * -0.1f, ForceMode.VelocityChange);
		if (distanceToTarget < 0.5f)
			GetComponent<Rigidbody>().AddForce(directionToTarget * 0.1f, ForceMode.VelocityChange);
		#endregion
	}
}
