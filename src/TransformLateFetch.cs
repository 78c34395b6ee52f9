/*
 * Copies this object's world and local position, rotation and Euler angles into read-only
 * properties in LateUpdate, so readers see the pose after the frame's Update calls; it also logs
 * the position every frame.
 */
using UnityEngine;

public class TransformLateFetch : MonoBehaviour {
	public Vector3 position {
		get;
		private set;
	}

	public Vector3 localPosition {
		get;
		private set;
	}

	public Quaternion rotation {
		get;
		private set;
	}

	public Quaternion localRotation {
		get;
		private set;
	}

	public Vector3 euler {
		get;
		private set;
	}

	public Vector3 localEuler {
		get;
		private set;
	}

	void LateUpdate() {
		position = transform.position;
		localPosition = transform.localPosition;
		rotation = transform.rotation;
		localRotation = transform.localRotation;
		euler = transform.eulerAngles;
		localEuler = transform.localEulerAngles;

		Debug.Log(position);
	}
}
