using UnityEngine;

/// <summary>
/// Spinning force field.
/// </summary>
[AddComponentMenu("ForceField/Spin")]
public class ForceField_Spin : MonoBehaviour, IForceField {
	/// <summary>
	/// Object info is never requested here.
	/// </summary>
	public bool NeedsObjectInfo {
		get { return false; }
	}

	/// <summary>
	/// Empty body: adds no torque.
	/// </summary>
	public void CalculateForce (ForceFieldObject.ForceData forceData, ForceFieldControl.AttenuationInfo attenuation, ForceFieldControl.ObjectInfo objectInfo) {

	}
}
