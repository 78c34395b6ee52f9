/*
 * Optionally overrides the VR render scale from a RenderScale file, then waits ten frames. For
 * Screen or OSVR displays it loads the next scene at once; otherwise it waits for the player to
 * hold Recenter. LateUpdate fills the image as the button is held, and a full fill recenters
 * tracking and loads the next scene once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.VR;
using System.IO;

public class SetupOculusCalibration : MonoBehaviour 
{
	float accumulator = 0.0f;
	public UnityEngine.UI.Image image;
	bool setupDone;

	IEnumerator Start()
	{
		try
		{
			if (File.Exists("RenderScale"))
			{
				string scalestr = File.ReadAllText("RenderScale");
				// A missing file is skipped; text that fails to parse throws, and the exception is
				// only logged.
				float scale = float.Parse(scalestr);

				Debug.Log("Overriding RenderScale to " + scale);

				VRSettings.renderScale = scale;
			}
		}
		catch(System.Exception ex)
		{
			Debug.Log("Exception when trying to set render scale: " + ex.ToString());
		}

		// Wait for the render to stabilize
		for(int i = 0 ; i < 10;i++)
			yield return new WaitForEndOfFrame();

		if (InputController.displayDeviceType == InputController.DisplayDeviceType.Screen ||
			InputController.displayDeviceType == InputController.DisplayDeviceType.OSVR)
		{
			Finish();
		}
	}

	void Finish()
	{
		Debug.Log("Loading next level");
		Application.LoadLevelAsync(Application.loadedLevel+1);
	}

	void LateUpdate()
	{
		if (Input.GetButton("Recenter") || Input.GetAxis("Recenter") > 0.8f || SteamControllerRelay.GetAnyPress(8589934592ul))
		{
			accumulator += Time.deltaTime * 1.0f;
		}
		else
		{
			// The fill drains twice as fast as it fills: a one-second hold fills it, and half a
			// second of release empties it.
			accumulator -= Time.deltaTime * 2.0f;
		}

		accumulator = Mathf.Clamp01(accumulator);

		image.fillAmount = accumulator;

		if (Mathf.Approximately(accumulator,1.0f) && !setupDone)
		{
			InputTracking.Recenter();

			Finish();
			setupDone = true;
		}
	}
}
