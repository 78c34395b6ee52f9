/// <summary>
/// A force field that ForceFieldControl delegates its force calculation to.
/// </summary>
public interface IForceField {
	bool NeedsObjectInfo { get; }
	void CalculateForce(ForceFieldObject.ForceData forceData, ForceFieldControl.AttenuationInfo attenuation, ForceFieldControl.ObjectInfo objectInfo);
}
