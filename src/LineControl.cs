/*
 * Slides a line in from 50 units above or below its place over two seconds, then removes its
 * rigidbody and collider. Pulses carry a spawned prefab end to end over eight seconds, and Hide
 * shrinks the line for a second before destroying it.
 */
using UnityEngine;
using System.Collections;

public class LineControl : MonoBehaviour {
	public GameObject Pulse_prefab;

	private IEnumerator Start() {
		Transform linemesh = transform.Find("LineMesh");
		float fromY = Random.value < 0.5f ? -50.0f : 50.0f;
		for (float f = 0; f < 1.0f; f += Time.deltaTime / 2.0f) {
			linemesh.transform.localPosition = new Vector3(0, Mathf.SmoothStep(fromY, 0, f), 0);
			yield return new WaitForEndOfFrame();
		}
		linemesh.transform.localPosition = Vector3.zero;

		// Without the collider the line no longer gets triggers, so a LineBlock can remove it only
		// during the slide-in.
		Destroy(GetComponent<Rigidbody>());
		Destroy(GetComponent<Collider>());
	}

	private void OnTriggerEnter(Collider c) {
		if (c.gameObject.name == "LineBlock")
			Destroy(gameObject);
	}

	public void LinePulse() {
		// Run by the LineInit parent, so a pulse still ends if a LineBlock removes this line.
		GetComponentInParent<LineInit>().StartCoroutine(DoLinePulse());
	}
	private IEnumerator DoLinePulse() {
		// Counts pulses in flight; the count is decremented when this pulse ends.
		LineInit.PulseCount++;

		Transform t = ((GameObject)Instantiate(Pulse_prefab)).transform;
		AudioSource taudio = t.GetComponent<AudioSource>();

		bool dir = Random.value < 0.5f;
		Vector3 s = transform.Find(dir ? "EndA" : "EndB").position;
		Vector3 e = transform.Find(dir ? "EndB" : "EndA").position;

		bool stopChecking = false;

		// Travel takes about eight seconds, since f grows by deltaTime/8 each frame.
		for (float f = 0; f < 1; f += Time.deltaTime / 8.0f) {
			t.transform.position = Vector3.Lerp(s, e, f);
			
			if (!taudio.isPlaying && Vector3.Distance(t.transform.position, PlayerHead.Position) < 3.0f)
				taudio.Play();

			// Audio starts when the pulse comes within 3 units of the head. After the first stop,
			// a later restart is no longer stopped.
			if (!stopChecking && taudio.isPlaying && Vector3.Distance(t.transform.position, PlayerHead.Position) > 3.0f) {
				taudio.Stop();
				stopChecking = true;
			}

			yield return new WaitForEndOfFrame();
		}

		Destroy(t.gameObject);

		LineInit.PulseCount--;
	}

	public void Hide() {
		StartCoroutine(HideCo());
	}
	private IEnumerator HideCo() {
		for (float f = 0; f < 1.0; f += Time.deltaTime) {
			// Scales x and z from 1 to 0 while y stays at 1.
			transform.localScale = new Vector3(1 - f, 1, 1 - f);
			yield return new WaitForEndOfFrame();
		}

		Destroy(gameObject);
	}
}
