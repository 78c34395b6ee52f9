/*
 * Trigger runs three stages on successive calls: spawn, shake, hide. Spawning places spikers 20
 * units out, places lines at random radii, starts random pulses after ten lines and raises
 * OnTrigger when done. Hiding asks the pulse loop to stop, waits for it to clear stopPulsing,
 * hides each line one per fixed step, then raises OnTrigger again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LineInit : MonoBehaviour, IEventSource, IEventTarget {
	public GameObject Prefab, SpikerPrefab;
	public float MinDistance = 1.0f, MaxDistance = 3.0f;
	public int Count = 200;
	public int SpikerCount = 9;
	public float ShakeMagnitude;
	public float MonsterShakeTime = 10.0f;

	private int state = 0;
	public static int PulseCount = 0;
	private bool stopPulsing;

	private List<LineControl> Lines = new List<LineControl>();

	public event EventSourceEvent OnTrigger;

	private IEnumerator InitSpikes() {
		for (int i = 0; i < SpikerCount; i++) {
			// The position is in world space, and setting the parent afterward keeps that world
			// position.
			var go = (GameObject)Object.Instantiate(SpikerPrefab, Random.onUnitSphere * 20.0f, Random.rotationUniform);
			go.transform.parent = this.transform;
		}
		for (int i = 0; i < Count; i++) {
			if (i == 10) StartCoroutine(LinePulsing());
			var go = (GameObject)Object.Instantiate(Prefab);
			go.transform.parent = this.transform;
			go.transform.localPosition = Random.onUnitSphere * Random.Range(MinDistance, MaxDistance);
			go.transform.rotation = Random.rotationUniform;

			Lines.Add(go.GetComponent<LineControl>());

			// Yields after every even index: Count 200 gives 100 waits of at least 0.01 s.
			if ((i & 1) == 0)
				yield return new WaitForSeconds(0.01f);
		}
		if (OnTrigger != null) OnTrigger.Invoke(this);
	}

	private IEnumerator LinePulsing() {
		PulseCount = 0;
		while (true) {
			if (Lines.Count > 0) {
				// The integer Random.Range excludes its maximum, so each burst pulses 2 or 3
				// lines.
				int count = Random.Range(2, 4);
				for (int i = 0; i < count; i++) {
					var l = Lines.PickRandom();
					if (l != null) {
						l.LinePulse();
					}
				}
			}
			// Checked after a burst, so one more burst can run after a stop is requested.
			if (stopPulsing) break;
			yield return new WaitForSeconds(Random.Range(0.05f, 0.25f));
		}
		// Eight seconds matches a pulse's travel time in LineControl, so the last pulses have
		// about finished before HideSpikes continues.
		yield return new WaitForSeconds(8.0f);
		stopPulsing = false;
	}

	private IEnumerator MonsterShake() {
		Vector3 origPos = transform.localPosition;
		for(float f = 0; f < 1; f += Time.deltaTime / MonsterShakeTime) {
			// The sine envelope is zero at both ends and peaks mid-way: at f 0.5, sin(π/2) = 1
			// gives the full ShakeMagnitude.
			transform.localPosition = origPos + (Random.insideUnitSphere * Mathf.Sin(Mathf.Lerp(0.0f, Mathf.PI, f)) * ShakeMagnitude);
			yield return new WaitForEndOfFrame();
		}
		transform.localPosition = origPos;
	}

	private IEnumerator HideSpikes() {
		stopPulsing = true;
		while (stopPulsing)
			yield return new WaitForEndOfFrame();
		foreach (var spike in Lines) {
			if (spike != null) {
				spike.Hide();
				yield return new WaitForFixedUpdate();
			}
		}
		Debug.Log("Spikes hidden");
		if (OnTrigger != null) OnTrigger.Invoke(this);
	}

	public void Trigger() {
		// Post-increment advances the stage, so calls after the third do nothing.
		switch (state++) {
			case 0:
				StartCoroutine(InitSpikes());
				break;
			case 1:
				StartCoroutine(MonsterShake());
				break;
			case 2:
				StartCoroutine(HideSpikes());
				break;
		}
	}
}
