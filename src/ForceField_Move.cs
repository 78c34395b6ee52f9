using UnityEngine;

/// <summary>
/// Copies the movement of the force field.
/// </summary>
[AddComponentMenu("ForceField/Copy Movement")]
public class ForceField_Move : MonoBehaviour, IForceField {
	private Vector3 lastPosition;
	private Vector3 velocity;

	void Start () {
		lastPosition = transform.position;
	}

	/// <summary>
	/// Measures the field's velocity over the last fixed step.
	/// </summary>
	void FixedUpdate () {
		velocity = (transform.position - lastPosition) / Time.fixedDeltaTime;
		lastPosition = transform.position;
	}

	/// <summary>
	/// This field never requests object info.
	/// </summary>
	public bool NeedsObjectInfo {
		get { return false; }
	}

	/// <summary>
	/// Carries the object along with the field's velocity.
	/// </summary>
	public void CalculateForce (ForceFieldObject.ForceData forceData, ForceFieldControl.AttenuationInfo attenuation, ForceFieldControl.ObjectInfo objectInfo) {
		forceData.velocityAdd += Vector3.Scale(velocity, attenuation.forceStrength);
	}
}
