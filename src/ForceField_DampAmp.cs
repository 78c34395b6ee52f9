using UnityEngine;

/// <summary>
/// Amplifies or dampens the forcefield the object is currently in.
/// </summary>
[AddComponentMenu("ForceField/Dampen - Amplify Velocity")]
public class ForceField_DampAmp : MonoBehaviour, IForceField {
	/// <summary>
	/// Object info is never requested by this field.
	/// </summary>
	public bool NeedsObjectInfo {
		get { return false; }
	}

	/// <summary>
	/// Sets the forces.
	/// </summary>
	/// <param name="forceData"></param>
	/// <param name="attenuation"></param>
	/// <param name="objectInfo"></param>
	public void CalculateForce (ForceFieldObject.ForceData forceData, ForceFieldControl.AttenuationInfo attenuation, ForceFieldControl.ObjectInfo objectInfo) {

	}
}
