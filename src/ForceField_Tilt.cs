using UnityEngine;

/// <summary>
/// Tilts the object in the specified direction.
/// </summary>
[AddComponentMenu("ForceField/Tilt Force")]
public class ForceField_Tilt : MonoBehaviour, IForceField {
	/// <summary>
	/// This field never needs object info.
	/// </summary>
	public bool NeedsObjectInfo {
		get { return false; }
	}

	/// <summary>
	/// Empty body: forceTilt is left as reset.
	/// </summary>
	public void CalculateForce (ForceFieldObject.ForceData forceData, ForceFieldControl.AttenuationInfo attenuation, ForceFieldControl.ObjectInfo objectInfo) {

	}
}
