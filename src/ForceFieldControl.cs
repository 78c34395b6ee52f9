using UnityEngine;

/// <summary>
/// Controls a force field. Keeps track of attenuation and delegates force calculations to the IForceField class.
/// </summary>
public class ForceFieldControl : MonoBehaviour {

	/// <summary>
	/// Whether this force field is enabled or not.
	/// </summary>
	public bool Enabled = true;

	/// <summary>
	/// Whether this force field overrides gravity or not.
	/// </summary>
	public bool CancelGravity = false;

	/// <summary>
	/// The active force field. This object needs to have a IForceField attached.
	/// </summary>
	public IForceField ActiveForceField = null;

	/// <summary>
	/// The active attenuation. This is needed to modify the force field over time and distance.
	/// </summary>
	public IForceAttenuation ActiveAttenuation = null;

	/// <summary>
	/// Indicates whether the attenuation info has changed, so it should be reset.
	/// </summary>
	private bool attenuationDirty;

	/// <summary>
	/// The attenuation information, which is sent to the force field to adjust force strength.
	/// </summary>
	private AttenuationInfo attenuationInfo;

	/// <summary>
	/// Object information about this force field and the affected object. Used by the attenuation curve for relative actions.
	/// </summary>
	private ObjectInfo objectInfo;

	void Awake () {
		attenuationInfo = new AttenuationInfo();
		objectInfo = new ObjectInfo();
		attenuationDirty = false;
		if (ActiveForceField == null) {
			ActiveForceField = GetComponent<IForceField>();
		}
		if (ActiveAttenuation == null) {
			ActiveAttenuation = GetComponent<IForceAttenuation>();
		}
	}

	/// <summary>
	/// Registers this field with the force field object of an entering rigidbody.
	/// </summary>
	void OnTriggerEnter (Collider other) {
		if (other.attachedRigidbody != null && other.attachedRigidbody.GetComponent<ForceFieldObject>() != null) {
			other.attachedRigidbody.GetComponent<ForceFieldObject>().Register(this);
		}
	}

	/// <summary>
	/// Unregisters this field from the force field object of a leaving rigidbody.
	/// </summary>
	void OnTriggerExit (Collider other) {
		if (other.attachedRigidbody != null && other.attachedRigidbody.GetComponent<ForceFieldObject>() != null) {
			other.attachedRigidbody.GetComponent<ForceFieldObject>().Unregister(this);
		}
	}

	/// <summary>
	/// Updates the force data.
	/// </summary>
	/// <param name="forceData"></param>
	public void UpdateForce (ForceFieldObject.ForceData forceData, Transform sourceObject) {
		// While disabled, or with no field attached, the force data is left untouched for this object.
		if (!Enabled || ActiveForceField == null) {
			// don't do anything, if there is no active field attached.
			return;
		}

		if (CancelGravity) {
			forceData.gravityStrength = 0f;
		}

		// Attenuation writes into the shared info, so it is restored to full strength (one) before
		// the next object is handled; otherwise one object's falloff would carry over to the next.
		if (attenuationDirty) {
			attenuationInfo.Reset();
			attenuationDirty = false;
		}

		// gather infos about the object
		if (ActiveForceField.NeedsObjectInfo ||
			ActiveAttenuation != null && ActiveAttenuation.NeedsObjectInfo) {
			// Position is relative to the field's centre, and size uses lossyScale so parent
			// scaling counts toward the field extent.
			objectInfo.relativePos = sourceObject.transform.position - transform.position;
			objectInfo.forceFieldSize = transform.lossyScale;
			objectInfo.objectTransform = sourceObject;
		}

		// calculate attenuation
		if (ActiveAttenuation != null) {
			if (ActiveAttenuation.NeedsObjectInfo) {
				// Object info is only filled in when some consumer asks for it, so a null is
				// passed here when the attenuation does not need it.
				ActiveAttenuation.CalculateAttenuation(attenuationInfo, objectInfo);
			}
			else {
				ActiveAttenuation.CalculateAttenuation(attenuationInfo, null);
			}
			// Marks the info for reset on the next call, since this call has changed it away from
			// its defaults.
			attenuationDirty = true;
		}

		// move the object!
		ActiveForceField.CalculateForce(forceData, attenuationInfo, objectInfo);
	}

	/// <summary>
	/// Used to store attenuation information.
	/// </summary>
	public class AttenuationInfo {
		public Vector3 forceStrength;
		public Vector3 torqueStrength;

		/// <summary>
		/// Creates the infos and sets them to their default values.
		/// </summary>
		public AttenuationInfo() {
			Reset();
		}

		/// <summary>
		/// Resets the attenuation info to their default values.
		/// </summary>
		public void Reset() {
			forceStrength = torqueStrength = Vector3.one;
		}
	}

	/// <summary>
	/// Used to provide the attenuation with some additional information.
	/// </summary>
	public class ObjectInfo {
		public Vector3 relativePos;
		public Vector3 forceFieldSize;
		public Transform objectTransform;
	}
}
