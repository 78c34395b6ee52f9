using UnityEngine;

[AddComponentMenu("ForceField/Chaotic")]
public class ForceField_Chaotic : MonoBehaviour, IForceField {
	/// <summary>
	/// Needs no object info, so the control passes only attenuation data.
	/// </summary>
	public bool NeedsObjectInfo {
		get { return false; }
	}

	/// <summary>
	/// Body is empty, so this field currently adds no force.
	/// </summary>
	public void CalculateForce (ForceFieldObject.ForceData forceData, ForceFieldControl.AttenuationInfo attenuation, ForceFieldControl.ObjectInfo objectInfo) {
	}
}
