/*
 * Pulls a rigidbody each physics step toward a point a fixed distance along the player's head ray,
 * and plays a sound plus a particle burst when it crosses the height of a sibling surface.
 * SetColor moves the material tint, particle start colour and light colour and intensity together.
 * FadeColor and Disappear run as coroutines, and Disappear destroys the object once audio and
 * particles have died out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Floater : MonoBehaviour {
	public float AttractForce;
	public float MinMagnitude;
	public float Distance;
	public string EmitSurfaceName;
	private Transform EmitSurface;
	public Color ActiveColor;
	public List<AudioClip> PierceSoundClips;
	public GameObject RoomObject;

	private float origLightIntensity;
	private float currentSide;

	/// <summary>
	/// Mathf.Sign gives +1 at equal heights, so this returns only -1 or +1. With no surface found
	/// it returns the stored side, so no crossing is ever detected.
	/// </summary>
	private float CalcSide() {
		if (EmitSurface)
			return Mathf.Sign(transform.position.y - EmitSurface.transform.position.y);
		else
			return currentSide;
	}
	private void Awake() {
		GetComponent<ParticleSystem>().enableEmission = false;
		// Looks the surface up among the parent's children, so the object must have a parent.
		EmitSurface = transform.parent.Find(EmitSurfaceName);
		currentSide = CalcSide();
		// Captured before SetColor runs, because SetColor scales the intensity by alpha. Reading
		// it afterwards would compound that scaling.
		origLightIntensity = GetComponent<Light>().intensity;
		SetColor(ActiveColor);
	}
	private IEnumerator Start() {
		// The first effect fires one fixed step after start.
		yield return new WaitForFixedUpdate();
		EmitEffect();
	}

	private void FixedUpdate () {
		var cr = PlayerHead.HeadRay;
		Vector3 to = cr.origin + cr.direction * Distance;
		var force = to - transform.position;
		// The pull is proportional to the offset: an offset of 2 units with AttractForce 3 gives a
		// force of 6.
		force *= AttractForce;
		
		// This is a speed floor. With MinMagnitude 2 and speed 0.5, velocity is scaled by 4. Zero
		// speed is left alone, which also avoids dividing by zero.
		if (GetComponent<Rigidbody>().velocity.magnitude > 0)
			if (GetComponent<Rigidbody>().velocity.magnitude < MinMagnitude)
				GetComponent<Rigidbody>().velocity *= (MinMagnitude / GetComponent<Rigidbody>().velocity.magnitude);

		GetComponent<Rigidbody>().AddForce(force);

		var newSide = CalcSide();
		if (currentSide != newSide) {
			EmitEffect();
			currentSide = newSide;
		}
	}
	private void EmitEffect() {//at point
		IndependentSound.PlayAt(PierceSoundClips.PickRandom(), transform.position, 0.5f, 1f, RoomObject, false, "FloaterSound", 8, 0f, 0f);
		
		// Burst size is speed × 40, clamped to 0..250: speed 3 emits 120 particles and speed 10
		// emits 250.
		GetComponent<ParticleSystem>().Emit((int)Mathf.Clamp(GetComponent<Rigidbody>().velocity.magnitude * 40, 0, 250));
	}

	public void FadeColor(Color target) {
		StartCoroutine(FadeColorAnim(target));
	}
	public void Disappear() {
		StartCoroutine(DisappearAnim());
	}
	private IEnumerator DisappearAnim() {
		StartCoroutine(FadeColorAnim(Color.clear));

		#region Fade Audio
		float vorig = GetComponent<AudioSource>().volume;
		// Linear fade of the volume to zero over about four seconds. The colour fade started above
		// runs alongside it for one second.
		for (float f = 0; f < 1.0f; f += Time.deltaTime / 4.0f) {
			GetComponent<AudioSource>().volume = Mathf.Lerp(vorig, 0.0f, f);
			yield return new WaitForEndOfFrame();
		}
		#endregion
		// Destruction waits until every emitted particle has expired.
		while (GetComponent<ParticleSystem>().particleCount > 0)
			yield return new WaitForEndOfFrame();

		Destroy(gameObject);
	}
	private IEnumerator FadeColorAnim(Color target) {
		// Each fade starts from ActiveColor, not the colour shown right now. ActiveColor changes
		// only when a fade completes.
		Color source = ActiveColor;

		for (float f = 0; f < 1.0f; f += Time.deltaTime) {
			SetColor(Color.Lerp(source, target, f));
			yield return new WaitForEndOfFrame();
		}

		SetColor(ActiveColor = target);
	}
	private void SetColor(Color c) {
		// Tint alpha is halved, particles are 30% toward white with the same alpha, and light
		// intensity follows alpha, so Color.clear turns the light off.
		GetComponent<Renderer>().material.SetColor("_TintColor", new Color(c.r, c.g, c.b, c.a * 0.5f));
		GetComponent<ParticleSystem>().startColor = Color.Lerp(c, new Color(1, 1, 1, c.a), 0.3f);
		GetComponent<Light>().color = c;
		GetComponent<Light>().intensity = c.a * origLightIntensity;
	}
}
