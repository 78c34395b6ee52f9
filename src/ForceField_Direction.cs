using UnityEngine;

/// <summary>
/// Adds a constant force in the local direction.
/// </summary>
[AddComponentMenu("ForceField/Directional Force")]
public class ForceField_Direction : MonoBehaviour, IForceField {

	/// <summary>
	/// The strength of the force.
	/// </summary>
	public float Strength = 1f;

	/// <summary>
	/// No object info is needed by this field.
	/// </summary>
	public bool NeedsObjectInfo {
		get { return false; }
	}

	/// <summary>
	/// Adds the force along the field's forward.
	/// </summary>
	public void CalculateForce (ForceFieldObject.ForceData forceData, ForceFieldControl.AttenuationInfo attenuation, ForceFieldControl.ObjectInfo objectInfo) {
		forceData.force += Vector3.Scale(transform.forward * Strength, attenuation.forceStrength);
	}
}
