/*
 * Extension helpers for Unity types: component search up the hierarchy, random list picks, named
 * child lookup, 2D rotation, per-axis vector arithmetic and randomness, character counting, and a
 * snapshot and restore of a Rigidbody's settings through RigidbodySetting.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public static class UnityExtend {
	public static T GetComponentInParent<T>(this GameObject obj) where T : Component
	{
		T comp = null;
		// Starts at the object itself and walks up through parents, returning the nearest match,
		// or null when none has one.
		for(var t = obj.transform; t!=null; t= t.parent) {
			comp = t.GetComponent<T>();
			if(comp != null)
				return comp;
		}
		return null;
	}

	public static T PickRandom<T>(this List<T> list) {
		// The integer Range excludes its maximum, so indices run 0 to Count - 1; on an empty list
		// index 0 is out of range and the indexer throws.
		return list [UnityEngine.Random.Range (0, list.Count)];
	}

	public static GameObject FindInChildren(this GameObject go, string name)
	{
		// Searches the object and its active descendants; First throws when no name matches and
		// otherwise returns the first in traversal order.
		return (from x in go.GetComponentsInChildren<Transform>()
			where x.gameObject.name == name
				select x.gameObject).First();
	}

	/// <summary>
	/// The angle is in radians, counterclockwise; (1, 0) rotated by π/2 gives (0, 1).
	/// </summary>
	public static Vector2 Rotate (this Vector2 v, float angle) {
		return new Vector2( v.x * Mathf.Cos(angle) - v.y * Mathf.Sin(angle), v.x * Mathf.Sin(angle) + v.y * Mathf.Cos(angle));
	}

	/// <summary>
	/// A plain copy of a body's settings; changing it affects nothing until LoadRigidbody writes it
	/// back.
	/// </summary>
	public class RigidbodySetting {
		public float angularDrag;
		public Vector3 angularVelocity;
		public Vector3 centerOfMass;
		public CollisionDetectionMode collisionDetectionMode;
		public RigidbodyConstraints constraints;
		public bool detectCollisions;
		public float drag;
		public bool freezeRotation;
		public Vector3 inertiaTensor;
		public Quaternion inertiaTensorRotation;
		public RigidbodyInterpolation interpolation;
		public bool isKinematic;
		public float mass;
		public float maxAngularVelocity;
		public float sleepAngularVelocity;
		public float sleepVelocity;
		public int solverIterationCount;
		public bool useConeFriction;
		public bool useGravity;
		public Vector3 velocity;
	}

	/// <summary>
	/// Each axis is drawn from 0 to its component, or from minus to plus that component when bidir
	/// is set.
	/// </summary>
	public static Vector3 Random(this Vector3 source, bool bidir) {
		return new Vector3(UnityEngine.Random.Range(bidir ? -source.x : 0f, source.x),
		                   UnityEngine.Random.Range(bidir ? -source.y : 0f, source.y),
		                   UnityEngine.Random.Range(bidir ? -source.z : 0f, source.z));
	}

	public static Vector3 MultiplyComponents(this Vector3 a, Vector3 b) {
		return new Vector3 (a.x * b.x, a.y * b.y, a.z * b.z);
	}

	/// <summary>
	/// Not an extension method; a zero component in b yields infinity or NaN on that axis,
	/// following float division.
	/// </summary>
	public static Vector3 DivideComponents(Vector3 a, Vector3 b) {
		return new Vector3 (a.x / b.x, a.y / b.y, a.z / b.z);
	}

	/// <summary>
	/// Counts occurrences of ch in one pass; an empty string gives 0.
	/// </summary>
	public static int Count(this string str, char ch) {
		int len = 0;
		foreach (char c in str) if (c == ch) len++;
		return len;
	}

	public static RigidbodySetting SaveRigidbody (Rigidbody rigidbody){
		// Reads every field of RigidbodySetting from the body, including its current linear and
		// angular velocity.
		return new RigidbodySetting () {
			angularDrag = rigidbody.angularDrag,
			angularVelocity = rigidbody.angularVelocity,
			centerOfMass = rigidbody.centerOfMass,
			collisionDetectionMode = rigidbody.collisionDetectionMode,
			constraints = rigidbody.constraints,
			detectCollisions = rigidbody.detectCollisions,
			drag = rigidbody.drag,
			freezeRotation = rigidbody.freezeRotation,
			inertiaTensor = rigidbody.inertiaTensor,
			inertiaTensorRotation = rigidbody.inertiaTensorRotation,
			interpolation = rigidbody.interpolation,
			isKinematic = rigidbody.isKinematic,
			mass = rigidbody.mass,
			maxAngularVelocity = rigidbody.maxAngularVelocity,
			sleepAngularVelocity = rigidbody.sleepAngularVelocity,
			sleepVelocity = rigidbody.sleepVelocity,
			solverIterationCount = rigidbody.solverIterationCount,
			useConeFriction = rigidbody.useConeFriction,
			useGravity = rigidbody.useGravity,
			velocity = rigidbody.velocity
		};
	}

	public static void LoadRigidbody (RigidbodySetting setting, Rigidbody rigidbody) {
		rigidbody.angularDrag = setting.angularDrag;
		rigidbody.angularVelocity = setting.angularVelocity;
		rigidbody.centerOfMass = setting.centerOfMass;
		rigidbody.collisionDetectionMode = setting.collisionDetectionMode;
		// freezeRotation goes before constraints, which hold any partial rotation freeze.
		rigidbody.freezeRotation = setting.freezeRotation;
		rigidbody.constraints = setting.constraints;
		rigidbody.detectCollisions = setting.detectCollisions;
		rigidbody.drag = setting.drag;
		rigidbody.inertiaTensor = setting.inertiaTensor;
		rigidbody.inertiaTensorRotation = setting.inertiaTensorRotation;
		rigidbody.interpolation = setting.interpolation;
		rigidbody.isKinematic = setting.isKinematic;
		rigidbody.mass = setting.mass;
		rigidbody.maxAngularVelocity = setting.maxAngularVelocity;
		rigidbody.sleepAngularVelocity = setting.sleepAngularVelocity;
		rigidbody.sleepVelocity = setting.sleepVelocity;
		rigidbody.solverIterationCount = setting.solverIterationCount;
		rigidbody.useConeFriction = setting.useConeFriction;
		rigidbody.useGravity = setting.useGravity;
		rigidbody.velocity = setting.velocity;
	}
}
