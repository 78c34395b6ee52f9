using UnityEngine;

/// <summary>
/// Adds a constant force in the local direction.
/// </summary>
[AddComponentMenu("ForceField/Directional Force")]
public class ForceField_Direction : MonoBehaviour, IForceField {

	/// <summary>
	/// No object info is needed by this field.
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
