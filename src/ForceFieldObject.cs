using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Used to control a rigidbody. Integrates the forces passed by the forcefields and applies it after all forcefields have been updated.
/// </summary>
public class ForceFieldObject : MonoBehaviour {

	private ForceData forceData;
	private List<ForceFieldControl> forceFields;

	void Awake () {
		forceData = new ForceData();
		forceFields = new List<ForceFieldControl>();
	}

	/// <summary>
	/// Runs once per physics step: force data is cleared first, then every registered field adds to
	/// it in registration order, and the result is applied to the rigidbody.
	/// </summary>
	void FixedUpdate () {
		Rigidbody body = GetComponent<Rigidbody>();
		// first reset and precreate force data
		forceData.Reset(body.useGravity);

		// update all forcefields
		foreach (ForceFieldControl ffc in forceFields) {
			ffc.UpdateForce(forceData, transform);
		}

		// apply the integrated forces
		body.AddForce(Vector3.Scale(forceData.force, forceData.forceStrength));
		body.AddTorque(Vector3.Scale(forceData.torque, forceData.torqueStrength));
		body.AddTorque(Vector3.Cross(transform.up, forceData.forceTilt));
		if (body.useGravity) {
			// the engine already adds one full gravity
			body.AddForce(Physics.gravity * (forceData.gravityStrength - 1f), ForceMode.Acceleration);
		}
		Vector3 velocity = Vector3.Scale(body.velocity, forceData.velocityMod);
		body.position += forceData.velocityAdd * Time.fixedDeltaTime;

		// apply the limits
		Vector3 max = forceData.velocityMax;
		velocity = new Vector3(Mathf.Clamp(velocity.x, -max.x, max.x), Mathf.Clamp(velocity.y, -max.y, max.y), Mathf.Clamp(velocity.z, -max.z, max.z));
		body.velocity = Vector3.ClampMagnitude(velocity, forceData.velocityMagnitudeMax);
	}

	/// <summary>
	/// Registers a force field controler.
	/// </summary>
	/// <param name="forceField"></param>
	public void Register(ForceFieldControl forceField) {
		// No duplicate check; a field registered twice is applied twice per step.
		forceFields.Add(forceField);
	}

	/// <summary>
	/// Unregisters a force field controler.
	/// </summary>
	/// <param name="forceField"></param>
	public void Unregister(ForceFieldControl forceField) {
		forceFields.Remove(forceField);
	}

	/// <summary>
	/// Stores force data.
	/// </summary>
	public class ForceData {
		public Vector3 force;
		public Vector3 forceTilt;
		public Vector3 torque;
		public Vector3 forceStrength;
		public Vector3 torqueStrength;
		public float gravityStrength;

		// combined factors
		public Vector3 velocityAdd;
		public Vector3 velocityMod;

		// individual limits
		private Vector3 velocityMax_intern;
		private float velocityMagnitudeMax_intern;
		private bool velocityMax_dirty, velocityMagnitudeMax_dirty;

		/// <summary>
		/// Auto-Number crunching properties.
		/// </summary>
		#region Number Cruncher
		public Vector3 velocityMax {
			get {
				return velocityMax_intern;
			}
			set {
				// The setter only ever tightens the limit: each field can lower the per-axis
				// maximum but never raise it. Example: current (5,9,9), assigned (7,3,9), result
				// (5,3,9).
				velocityMax_intern = new Vector3(Mathf.Min(velocityMax_intern.x, value.x), Mathf.Min(velocityMax_intern.y, value.y), Mathf.Min(velocityMax_intern.z, value.z));
				velocityMax_dirty = true;
			}
		}

		public float velocityMagnitudeMax {
			get {
				return velocityMagnitudeMax_intern;
			}
			set {
				// Same rule as velocityMax: the smallest magnitude limit set by any field wins.
				velocityMagnitudeMax_intern = Mathf.Min(velocityMagnitudeMax_intern, value);
				velocityMagnitudeMax_dirty = true;
			}
		}
		#endregion

		/// <summary>
		/// Constructor. Calls reset.
		/// </summary>
		public ForceData() {
			// Flags start dirty so the first Reset initialises both limits to unlimited.
			velocityMax_dirty = true;
			velocityMagnitudeMax_dirty = true;
			Reset(true);
		}

		/// <summary>
		/// Resets the necessary forces.
		/// </summary>
		/// <param name="gravity">If true, a full gravity modifier is added</param>
		public void Reset(bool gravity = true) {
			force = forceTilt = torque = Vector3.zero;
			forceStrength = torqueStrength = velocityMod = Vector3.one;
			velocityAdd = Vector3.zero;
			// With gravity off on the rigidbody, gravity strength starts at zero so fields scale
			// nothing.
			gravityStrength = gravity ? 1f : 0f;

			// Limits are only reset to "unlimited" (float.MaxValue) when a field changed them
			// since the last reset, which skips the assignment on steps where nothing set a limit.
			if (velocityMagnitudeMax_dirty) {
				velocityMagnitudeMax_intern = float.MaxValue;
				velocityMagnitudeMax_dirty = false;
			}
			if (velocityMax_dirty) {
				velocityMax_intern = Vector3.one * float.MaxValue;
				velocityMax_dirty = false;
			}
		}
	}
}
