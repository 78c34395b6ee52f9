/*
 * Recenters the VR pose at start and whenever the Recenter button, a Recenter axis above 0.8 or
 * any Steam controller A press occurs, and toggles the headset mirror view with M through
 * Mirroring, a wrapper over VRSettings.showDeviceView.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.VR;

public class OculusCameraController : MonoBehaviour {

    public static bool Mirroring
    {
        get { return VRSettings.showDeviceView; }
        set { VRSettings.showDeviceView = value; }
    }

    static OculusCameraController thisobj;
  	OVRManager manager;
  	OVRCameraRig cameraRig;
    int qualitySetting;
	// Use this for initialization
	void Start () {
		thisobj = this;
		cameraRig = GetComponent<OVRCameraRig>();
		manager = GetComponent<OVRManager>();
		OVRManager.display.RecenterPose();
        qualitySetting = QualitySettings.GetQualityLevel();
	}
    // Update is called once per frame
    void Update()
    {
        if (Input.GetButtonDown("Recenter") || Input.GetAxis("Recenter") > 0.8f || SteamControllerRelay.GetAnyPress(SteamControllerInput.A))
            OVRManager.display.RecenterPose();

        if (Input.GetKeyDown(KeyCode.M))
        {
            Mirroring = !Mirroring;
        }

        // Compared with the previous frame's level, so the coroutine starts once per quality
        // change.
        int newqualitySetting = QualitySettings.GetQualityLevel();
        if (newqualitySetting != qualitySetting)
        {
            StartCoroutine(FixOVRCam());
        }
        qualitySetting = newqualitySetting;
    }

    private IEnumerator FixOVRCam()//must be delayed one update frame not to mess order of execution in OVRManager
    {
        yield return new WaitForFixedUpdate();
    }
}
