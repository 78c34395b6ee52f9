using UnityEngine;

/// <summary>
/// Attracts or repels the object in a spherical pattern.
/// </summary>
[AddComponentMenu("ForceField/Repel - Attract")]
public class ForceField_RepelAttract : MonoBehaviour, IForceField {
	/// <summary>
	/// The strength of the force.
	/// </summary>
	public float Strength = 1f;

	/// <summary>
	/// Needs the object's position relative to the field.
	/// </summary>
	public bool NeedsObjectInfo {
		get { return true; }
	}

	/// <summary>
	/// Pushes the object away from the centre; a negative strength pulls it in.
	/// </summary>
	public void CalculateForce (ForceFieldObject.ForceData forceData, ForceFieldControl.AttenuationInfo attenuation, ForceFieldControl.ObjectInfo objectInfo) {
		forceData.force += Vector3.Scale(objectInfo.relativePos.normalized * Strength, attenuation.forceStrength);
	}
}
