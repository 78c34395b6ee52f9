using UnityEngine;

/// <summary>
/// Copies the movement of the force field.
/// </summary>
[AddComponentMenu("ForceField/Copy Movement")]
public class ForceField_Move : MonoBehaviour, IForceField {
	/// <summary>
	/// This field never requests object info.
	/// </summary>
	public bool NeedsObjectInfo {
		get { return false; }
	}

	/// <summary>
	/// Empty body: no force is added.
	/// </summary>
	public void CalculateForce (ForceFieldObject.ForceData forceData, ForceFieldControl.AttenuationInfo attenuation, ForceFieldControl.ObjectInfo objectInfo) {

	}
}
