/// <summary>
/// Weakens a force field over time or distance by writing into the attenuation info.
/// </summary>
public interface IForceAttenuation {
	bool NeedsObjectInfo { get; }
	void CalculateAttenuation(ForceFieldControl.AttenuationInfo attenuation, ForceFieldControl.ObjectInfo objectInfo);
}
