/*
 * Static store for the chosen display device, input device and input mode. Setting the display
 * device turns Unity's VR support off for Screen and on for Rift; other types are only recorded.
 * Detection reports Rift whenever any VR device is present, and Screen otherwise.
 */
using UnityEngine;

/// <summary>
/// A static singleton that holds the active display and input devices
/// and makes them available to input-dependent scripts
/// </summary>
public class InputController : MonoBehaviour {
    public enum InputMode {
        AUTO,
        Classic,
        Keyhole,
        KeyholeSnap,
        Offset,
        OffsetSnap,
        Rubber
    }

    public enum DisplayDeviceType {
        AutoDetect,
        Screen,
        Rift,
        OSVR,
        Vive
    }

    public enum InputDeviceType {
        KeyboardMouse,
        Gamepad,
        Sixsense
    }

    public static DisplayDeviceType displayDeviceType {
        get;
        private set;
    }

    public static InputDeviceType inputDeviceType {
        get;
        private set;
    }

    public static InputMode ActiveInputMode {
        get;
        private set;
    }

    public static void SetDisplayDevice(DisplayDeviceType displayDevice) {
        switch (displayDevice) {
            case DisplayDeviceType.Screen:
                UnityEngine.VR.VRSettings.enabled = false;
                break;

            case DisplayDeviceType.Rift:
                UnityEngine.VR.VRSettings.enabled = true;
                break;
        }

        // Recorded for every value, including AutoDetect, OSVR and Vive, which leave the VR
        // setting as it was.
        displayDeviceType = displayDevice;
    }

    public static void SetInputDevice(InputDeviceType inputDevice) {
        inputDeviceType = inputDevice;
    }

    public static DisplayDeviceType DetectDisplayDevice() {
        // Any connected headset is reported as Rift, so a Vive or OSVR device is not told apart
        // here.
        if (UnityEngine.VR.VRDevice.isPresent) {
            return DisplayDeviceType.Rift;
        } else {
            return DisplayDeviceType.Screen;
        }
    }

    void Awake() {
    }

    void Update() {
       
    }
}
