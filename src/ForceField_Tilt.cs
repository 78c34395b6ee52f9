using UnityEngine;

/// <summary>
/// Tilts the object in the specified direction.
/// </summary>
[AddComponentMenu("ForceField/Tilt Force")]
public class ForceField_Tilt : MonoBehaviour, IForceField {
	/// <summary>
	/// The strength of the force.
	/// </summary>
	public float Strength = 1f;

	/// <summary>
	/// This field never needs object info.
	/// </summary>
	public bool NeedsObjectInfo {
		get { return false; }
	}

	/// <summary>
	/// Tilts the object toward the field's forward.
	/// </summary>
	public void CalculateForce (ForceFieldObject.ForceData forceData, ForceFieldControl.AttenuationInfo attenuation, ForceFieldControl.ObjectInfo objectInfo) {
		forceData.forceTilt += Vector3.Scale(transform.forward * Strength, attenuation.forceStrength);
	}
}
