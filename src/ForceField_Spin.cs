using UnityEngine;

/// <summary>
/// Spinning force field.
/// </summary>
[AddComponentMenu("ForceField/Spin")]
public class ForceField_Spin : MonoBehaviour, IForceField {
	/// <summary>
	/// The strength of the force.
	/// </summary>
	public float Strength = 1f;

	/// <summary>
	/// Object info is never requested here.
	/// </summary>
	public bool NeedsObjectInfo {
		get { return false; }
	}

	/// <summary>
	/// Adds the torque about the field's up.
	/// </summary>
	public void CalculateForce (ForceFieldObject.ForceData forceData, ForceFieldControl.AttenuationInfo attenuation, ForceFieldControl.ObjectInfo objectInfo) {
		forceData.torque += Vector3.Scale(transform.up * Strength, attenuation.torqueStrength);
	}
}
