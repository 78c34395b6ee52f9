/*
 * Randomizes an object's local position, Euler rotation and scale once at Start, then animates
 * each channel every fixed step around that pose. Init applies an InitType to each channel and to
 * its speed, then records the results as base values. FixedUpdate passes each enabled channel
 * through UpdateVar, which adds a pattern to the base and keeps the running phase in a per-channel
 * offset passed by ref. The Set methods move a base and restart its phase.
 */
using UnityEngine;

public class TransformUpdate : MonoBehaviour {
	public enum InitType {
		Off,
		Set,
		SetBidir,
		Add,
		Sub,
		AddSub,
		Mul,
		Div,
		OnSphere,
		InSphere
	}

	public enum UpdateType {
		Off,
		Const,
		Sine,
		Triangle,
		Sawtooth,
		PerlinNoise,
		RandomNoise,
		RandomOnSphere,
		RandomInSphere
	}
	
	public float GlobalMagnitude = 1f;
	public float GlobalSpeed = 1f;
	
	public Vector3 PositionInitMagnitude, RotationInitMagnitude, ScaleInitMagnitude;
	
	public InitType PositionInit, RotationInit, ScaleInit;
	public InitType PositionSpeedInit, RotationSpeedInit, ScaleSpeedInit;
	
	public UpdateType PositionUpdate, RotationUpdate, ScaleUpdate;
	
	public Vector3 PositionSpeed, RotationSpeed, ScaleSpeed;
	public Vector3 PositionMagnitude, RotationMagnitude, ScaleMagnitude;

	/// <summary>
	/// Patterns are added to these local values, not to the current transform.
	/// </summary>
	[HideInInspector]
	public Vector3 BasePos, BaseRot, BaseScale;
	
	private Vector3 PositionOff, RotationOff, ScaleOff;

	public float perlinSeed;

	void Start() {
		Init();
	}

	public void SetPosition(Vector3 position) {
		// The world position is set but the local one is stored as base, and the phase restarts at
		// zero.
		transform.position = position;
		BasePos = transform.localPosition;
		PositionOff = Vector3.zero;
	}

	public void SetRotation(Quaternion rotation) {
		transform.rotation = rotation;
		BaseRot = transform.localEulerAngles;
		RotationOff = Vector3.zero;
	}

	public void SetScale(Vector3 scale) {
		transform.localScale = scale;
		BaseScale = transform.localScale;
		ScaleOff = Vector3.zero;
	}

	void Init() {
		transform.localPosition = InitVal(PositionInit, transform.localPosition, PositionInitMagnitude);
		transform.localEulerAngles = InitVal(RotationInit, transform.localEulerAngles, RotationInitMagnitude);
		transform.localScale = InitVal(ScaleInit, transform.localScale, ScaleInitMagnitude);

		BasePos = transform.localPosition;
		BaseRot = transform.localEulerAngles;
		BaseScale = transform.localScale;

		// A per-instance row for Perlin sampling, so objects with the same settings move
		// differently.
		perlinSeed = UnityEngine.Random.Range(0f, 1024f);
		
		// Speeds are randomized using the channel's animation magnitude as range; Set with
		// magnitude (2,0,0) gives an x speed between 0 and 2.
		PositionSpeed = InitVal(PositionSpeedInit, PositionSpeed, PositionMagnitude);
		RotationSpeed = InitVal(RotationSpeedInit, RotationSpeed, RotationMagnitude);
		ScaleSpeed = InitVal(ScaleSpeedInit, ScaleSpeed, ScaleMagnitude);
	}
	
	Vector3 InitVal(InitType type, Vector3 orig, Vector3 magnitude) {
		switch (type) {
		case InitType.Off:
			return orig;

		case InitType.Set:
			return UnityExtend.Random(magnitude, false);

		case InitType.SetBidir:
			return UnityExtend.Random(magnitude, true);

		case InitType.Add:
			return orig + UnityExtend.Random(magnitude, false);

		case InitType.Sub:
			return orig - UnityExtend.Random(magnitude, false);
			
		case InitType.AddSub:
			return orig + UnityExtend.Random(magnitude, true);
			
		case InitType.Mul:
			return UnityExtend.MultiplyComponents(orig, UnityExtend.Random(magnitude, false));

		case InitType.Div:
			return UnityExtend.DivideComponents(orig, UnityExtend.Random(magnitude, false));
			
		case InitType.InSphere:
			return orig + UnityExtend.MultiplyComponents(UnityEngine.Random.insideUnitSphere, magnitude);

		case InitType.OnSphere:
			return orig + UnityExtend.MultiplyComponents(UnityEngine.Random.onUnitSphere, magnitude);

		default:
			return Vector3.zero;
		}
	}
	
	/// <summary>
	/// Because this runs in FixedUpdate, the Time.deltaTime read in UpdateVar is the fixed
	/// timestep.
	/// </summary>
	void FixedUpdate() {
		if (PositionUpdate != UpdateType.Off) {
			transform.localPosition = UpdateVar(PositionUpdate, 
				transform.localPosition, 
				PositionSpeed * GlobalSpeed, 
				PositionMagnitude * GlobalMagnitude, 
				BasePos, 
				ref PositionOff);
		}
		
		if (RotationUpdate != UpdateType.Off) {
			transform.localEulerAngles = UpdateVar(RotationUpdate, 
				transform.localEulerAngles,
				RotationSpeed * GlobalSpeed, 
				RotationMagnitude * GlobalMagnitude, 
				BaseRot, 
				ref RotationOff);
		}
		
		if (ScaleUpdate != UpdateType.Off) {
			transform.localScale = UpdateVar(ScaleUpdate, 
				transform.localScale,
				ScaleSpeed * GlobalSpeed, 
				ScaleMagnitude * GlobalMagnitude, 
				BaseScale, 
				ref ScaleOff);
		}
	}

	/// <summary>
	/// Wraps each offset into 0 to twice the magnitude, one full triangle period, and gives 0 on a
	/// zero-magnitude axis; magnitude 2 and offset 5 wrap to 1.
	/// </summary>
	Vector3 LimitOffset(Vector3 offset, Vector3 magnitude) {
		return new Vector3(
			magnitude.x == 0f ? 0f : Mathf.Repeat(offset.x, magnitude.x*2f),
			magnitude.y == 0f ? 0f : Mathf.Repeat(offset.y, magnitude.y*2f),
			magnitude.z == 0f ? 0f : Mathf.Repeat(offset.z, magnitude.z*2f));
	}
	
	Vector3 UpdateVar(UpdateType type, Vector3 orig, Vector3 speed, Vector3 magnitude, Vector3 baseval, ref Vector3 offset) {
		Vector3 rndOnSphere;
		switch (type) {
		// Const never wraps, so the value drifts from base without bound at speed units per
		// second.
		case UpdateType.Const:
			offset += speed * Time.deltaTime;
			orig = baseval + offset;
			break;
			
		// Repeat ramps from 0 to magnitude and jumps back; with magnitude 2, offset 3 wraps to 3
		// and then gives 1.
		case UpdateType.Sawtooth:
			offset += speed * Time.deltaTime;
			offset = LimitOffset(offset, magnitude);
			orig = baseval + 
				new Vector3(
					magnitude.x == 0f ? 0f : Mathf.Repeat(offset.x, magnitude.x),
					magnitude.y == 0f ? 0f : Mathf.Repeat(offset.y, magnitude.y),
					magnitude.z == 0f ? 0f : Mathf.Repeat(offset.z, magnitude.z)
				);
			break;
			
		// PingPong rises to magnitude and falls back over the wrapped span of twice the magnitude;
		// magnitude 2 and offset 3 give 1.
		case UpdateType.Triangle:
			offset += speed * Time.deltaTime;
			offset = LimitOffset(offset, magnitude);
			orig = baseval + 
				new Vector3(
					magnitude.x == 0f ? 0f : Mathf.PingPong(offset.x, magnitude.x),
					magnitude.y == 0f ? 0f : Mathf.PingPong(offset.y, magnitude.y),
					magnitude.z == 0f ? 0f : Mathf.PingPong(offset.z, magnitude.z)
				);
			break;
			
		// Speed is in cycles per second, turned into radians and wrapped to one turn; a speed of
		// 0.5 adds π per second.
		case UpdateType.Sine:
			offset += speed * 2f * Mathf.PI * Time.deltaTime;
			offset = LimitOffset(offset, Vector3.one * Mathf.PI * 2f);
			orig = baseval + 
				new Vector3(
					Mathf.Sin(offset.x) * magnitude.x,
					Mathf.Sin(offset.y) * magnitude.y,
					Mathf.Sin(offset.z) * magnitude.z);
			break;
			
		// The offset is not wrapped here; Perlin values near 0 to 1 put the result mostly between
		// base and base plus magnitude.
		case UpdateType.PerlinNoise:
			offset += speed * Time.deltaTime;
			orig = baseval + 
				new Vector3(
					Mathf.PerlinNoise(offset.x, perlinSeed) * magnitude.x,
					Mathf.PerlinNoise(offset.y, perlinSeed) * magnitude.y,
					Mathf.PerlinNoise(offset.z, perlinSeed) * magnitude.z);
			break;
			
		// The random cases ignore speed and offset and pick a fresh value each step, so the motion
		// jitters.
		case UpdateType.RandomNoise:
			orig = baseval +
			new Vector3(
				UnityEngine.Random.Range(-1f, 1f) * magnitude.x,
				UnityEngine.Random.Range(-1f, 1f) * magnitude.y,
				UnityEngine.Random.Range(-1f, 1f) * magnitude.z);
			break;
			
		case UpdateType.RandomOnSphere:
			rndOnSphere = UnityEngine.Random.onUnitSphere;
			orig = baseval +
				new Vector3(
					rndOnSphere.x * magnitude.x,
					rndOnSphere.y * magnitude.y, 
					rndOnSphere.z * magnitude.z);
			break;
			
		case UpdateType.RandomInSphere:
			rndOnSphere = UnityEngine.Random.insideUnitSphere;
			orig = baseval + new Vector3(rndOnSphere.x * magnitude.x, rndOnSphere.y * magnitude.y, rndOnSphere.z * magnitude.z);
			break;
		}
		
		return orig;
	}
}
