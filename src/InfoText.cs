/*
 * Shows frame-timing statistics in a sibling TextMesh, cycled by the F key or Trigger; each frame
 * feeds a 240-entry ring of frame times, a windowed FPS and two slow-frame counters.
 */
using UnityEngine;
 
public class InfoText : MonoBehaviour, IEventTarget {

	private enum Modes {
		Off,
		FPS,
		Detailed,
		TERM
	};
	private Modes mode = Modes.Off;
	private float updateRate = 4.0f;
 
	private TextMesh tmesh;
	
	private int frameCount = 0;
	private float dt = 0.0f;
	private float fps = 0.0f;

	private int deltaTimesIndex;
	private float[] deltaTimes;

	private int dropCount;

	private float dTmax;
	private float dTmin;
	private int dT16count;
	private int dT13count;	
	
	void Start() {
		tmesh = GetComponent<TextMesh>();
		deltaTimes = new float[240];
		deltaTimesIndex = 0;
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.F)) {
			Trigger();
		}

		frameCount++;
		dt += Time.deltaTime;
		// With updateRate 4 the FPS refreshes every 0.25 s; subtracting the interval keeps the
		// overshoot, so a dt of 0.26 carries 0.01 into the next window.
		if (dt > 1.0f / updateRate) {
			fps = frameCount / dt ;
			frameCount = 0;
			dt -= 1.0f / updateRate;
		}

		deltaTimes[deltaTimesIndex] = Time.deltaTime;
		deltaTimesIndex++;
		deltaTimesIndex %= deltaTimes.Length;

		// The thresholds are one frame at 60 Hz and at 75 Hz; neither counter is ever reset.
		if (Time.deltaTime > 0.016666668f) {
			dT16count++;
		}

		if (Time.deltaTime > 0.013333334f) {
			dT13count++;
		}

		// Every 10 frames the min and max are rescanned over the whole ring and turned into
		// milliseconds.
		if (deltaTimesIndex % 10 == 0) {
			dTmin = float.MaxValue;
			dTmax = float.MinValue;

			foreach (float f in deltaTimes) {
				dTmin = Mathf.Min(dTmin, f);
				dTmax = Mathf.Max(dTmax, f);
			}

			dTmax *= 1000f;
			dTmin *= 1000f;
		}

		switch (mode) {
		case Modes.Off:
			tmesh.text = string.Empty;
			break;
		case Modes.FPS:
			tmesh.text = "FPS: " + fps;
			break;
		case Modes.Detailed:
			tmesh.text = "FPS: " + fps + 
				"\ndT: " + Time.deltaTime * 1000f + " ms" +
				"\ndT max: " + dTmax + " ms" +
				"\ndT min: " + dTmin + " ms" +
				"\n# dT>16.6ms: " + dT16count +
				"\n# dT>13.3ms: " + dT13count +
				"\n";
			break;
		}
	}

	/// <summary>
	/// Switches to the next mode.
	/// </summary>
	public void Trigger() {
		mode = (Modes)((int)mode + 1);
		// TERM only marks the count, so the modes wrap Off, FPS, Detailed, Off.
		mode = (Modes)((int)mode % (int)Modes.TERM);
	}
}
