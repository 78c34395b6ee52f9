/*
 * Builds the player's camera rig at start from the prefab matching
 * InputController.displayDeviceType, parents it under the CameraHolder child and initialises
 * CameraEffects. Screen mode uses every camera in the prefab, while VR modes set aside a camera
 * whose name contains Observer and keep the rest.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RootMotion.FinalIK;
using UnityEngine.VR;
using UnityEngine.UI;

public class PlayerControl : MonoBehaviour {
    
	
    public static bool CanWalk;
    public static bool CanTurn;
    public static bool CanFall;

    public static bool CanJump;
    public static bool CanAim;

    public Vector3 CameraOffsetScreen;
	public Vector3 CameraOffsetVR;
    public Vector3 CameraOffset;

    public float cameraXturnLimit = 70f;
    float lastXrot = float.NaN;

    float cameraStabilization;

    public GameObject ScreenCamera_Prefab, ViveCamera_Prefab, RiftCamera_Prefab, OSVRCamera_Prefab;
	public LayerMask aimMask;

    CharacterMovement mov;
    Transform cameraHolder;
	Transform body;
    OVRCameraRig ovr;
    Camera[] cameras;
    Camera observerCamera;

    public Vector3 lookPoint;

    Vector3 smoothCameraPosition, velocityCameraPosition;
    float bodyToLookRotSpeed;
    
    void Awake()
    {
        // Kept across scene loads, so the same player and rig carry into each level.
        DontDestroyOnLoad(gameObject);
    }

    // Use this for initialization
    IEnumerator Start()
	{
		// The rotation is reset to identity so the rig is built unrotated, then restored.
		Quaternion rotation = transform.rotation;
		transform.rotation = Quaternion.identity;
        cameraHolder = transform.Find("CameraHolder");
		body = transform.Find("Body");

        GameObject gobj = null;
        switch (InputController.displayDeviceType)
        {
            case InputController.DisplayDeviceType.Screen:
                // Screen and VR modes differ in stabilization amount and in which offset is copied
                // into CameraOffset.
                cameraStabilization = 0.01f;
                gobj = Instantiate(ScreenCamera_Prefab);
                cameras = gobj.GetComponentsInChildren<Camera>();
                CameraOffset = CameraOffsetScreen;
                break;
            case InputController.DisplayDeviceType.Rift:
            case InputController.DisplayDeviceType.OSVR:
            case InputController.DisplayDeviceType.Vive:
                cameraStabilization = 0.2f;
                CameraOffset = CameraOffsetVR;
                if (InputController.displayDeviceType == InputController.DisplayDeviceType.Rift)
                {
                    gobj = Instantiate(RiftCamera_Prefab);
                    // Only the Rift prefab provides an OVRCameraRig reference.
                    ovr = gobj.GetComponentInChildren<OVRCameraRig>();
                }
                else if (InputController.displayDeviceType == InputController.DisplayDeviceType.Vive)
                {
                    gobj = Instantiate(ViveCamera_Prefab);
                }
                else
                {
                    gobj = Instantiate(OSVRCamera_Prefab);
                }
                List<Camera> cams = new List<Camera>();
                foreach (Camera c in gobj.GetComponentsInChildren<Camera>())
                {
                    // Matching is a substring test, so any camera whose name contains Observer is
                    // left out of cameras.
                    if (c.name.Contains("Observer"))
                    {
                        Debug.Log("Found Observer Camera");
                        observerCamera = c;
                    }
                    else
                        cams.Add(c);
                }
                cameras = cams.ToArray();
                break;
        }

        gobj.transform.parent = cameraHolder;
        // The instantiated prefab's own position becomes its offset inside CameraHolder, which is
        // unrotated at this point.
        gobj.transform.localPosition = gobj.transform.position;
        transform.rotation = rotation;

        // Runs once the rig is parented beneath this object.
        GetComponentInChildren<CameraEffects>().Init();

        // Start ends after waiting for one physics step.
        yield return new WaitForFixedUpdate();
    }
	
    

    void Update()
    {
    }
    
}
