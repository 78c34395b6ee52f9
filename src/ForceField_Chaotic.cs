using UnityEngine;

[AddComponentMenu("ForceField/Chaotic")]
public class ForceField_Chaotic : MonoBehaviour, IForceField {
	/// <summary>
	/// The strength of the force.
	/// </summary>
	public float Strength = 1f;

	/// <summary>
	/// Needs no object info, so the control passes only attenuation data.
	/// </summary>
	public bool NeedsObjectInfo {
		get { return false; }
	}

	/// <summary>
	/// Adds a force whose direction wanders over time.
	/// </summary>
	public void CalculateForce (ForceFieldObject.ForceData forceData, ForceFieldControl.AttenuationInfo attenuation, ForceFieldControl.ObjectInfo objectInfo) {
		Vector3 direction = new Vector3(Mathf.PerlinNoise(Time.time, 0f), Mathf.PerlinNoise(Time.time, 10f), Mathf.PerlinNoise(Time.time, 20f)) - Vector3.one * 0.5f;
		forceData.force += Vector3.Scale(direction * Strength, attenuation.forceStrength);
	}
}
