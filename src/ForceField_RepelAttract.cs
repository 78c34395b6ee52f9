using UnityEngine;

/// <summary>
/// Attracts or repels the object in a spherical pattern.
/// </summary>
[AddComponentMenu("ForceField/Repel - Attract")]
public class ForceField_RepelAttract : MonoBehaviour, IForceField {
	/// <summary>
	/// This field never asks for object info.
	/// </summary>
	public bool NeedsObjectInfo {
		get { return false; }
	}

	/// <summary>
	/// Empty body: no force or torque is added.
	/// </summary>
	public void CalculateForce (ForceFieldObject.ForceData forceData, ForceFieldControl.AttenuationInfo attenuation, ForceFieldControl.ObjectInfo objectInfo) {

	}
}
