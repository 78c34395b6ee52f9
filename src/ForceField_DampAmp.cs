using UnityEngine;

/// <summary>
/// Amplifies or dampens the forcefield the object is currently in.
/// </summary>
[AddComponentMenu("ForceField/Dampen - Amplify Velocity")]
public class ForceField_DampAmp : MonoBehaviour, IForceField {
	/// <summary>
	/// The velocity factor: below 1 dampens, above 1 amplifies.
	/// </summary>
	public float Factor = 1f;

	/// <summary>
	/// Object info is never requested by this field.
	/// </summary>
	public bool NeedsObjectInfo {
		get { return false; }
	}

	/// <summary>
	/// Scales the velocity by the factor.
	/// </summary>
	/// <param name="forceData"></param>
	/// <param name="attenuation"></param>
	/// <param name="objectInfo"></param>
	public void CalculateForce (ForceFieldObject.ForceData forceData, ForceFieldControl.AttenuationInfo attenuation, ForceFieldControl.ObjectInfo objectInfo) {
		forceData.velocityMod = Vector3.Scale(forceData.velocityMod, Vector3.one + (Factor - 1f) * attenuation.forceStrength);
	}
}
