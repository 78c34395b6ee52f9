// Stand-in for the SteamVR plug-in's SteamVR_Controller; written from the game's calls, device state comes from the host.
using System;
using UnityEngine;
using Valve.VR;

/// <summary>
/// Device state comes only from the host's SetState and SetAxis, where the plug-in polls OpenVR for
/// each tracked device.
/// </summary>
public class SteamVR_Controller
{
    public class ButtonMask
    {
        public const ulong Touchpad = 1ul << (int)EVRButtonId.k_EButton_SteamVR_Touchpad;
        public const ulong Trigger = 1ul << (int)EVRButtonId.k_EButton_SteamVR_Trigger;
    }

    public class Device
    {
        // Host side: what the hardware reports now; the game sees it from the next query in a new frame.
        ulong livePressed, liveTouched;
        readonly Vector2[] liveAxis = new Vector2[5];
        ulong pressed, touched, prevPressed, prevTouched;
        readonly Vector2[] axis = new Vector2[5];
        int frame = -1;
        public int hapticPulses;
        public ushort lastHapticDuration;

        public void SetState(ulong pressedMask, ulong touchedMask)
        {
            livePressed = pressedMask;
            liveTouched = touchedMask;
        }

        public void SetAxis(EVRButtonId id, Vector2 value)
        {
            liveAxis[id - EVRButtonId.k_EButton_Axis0] = value;
        }

        // Like the plug-in, the previous state rolls over lazily on the first query of each new Time.frameCount.
        public void Update()
        {
            if (Time.frameCount == frame) return;
            frame = Time.frameCount;
            prevPressed = pressed;
            prevTouched = touched;
            pressed = livePressed;
            touched = liveTouched;
            Array.Copy(liveAxis, axis, axis.Length);
        }

        public bool GetPress(ulong mask) { Update(); return (pressed & mask) != 0; }
        public bool GetPressDown(ulong mask) { Update(); return (pressed & mask) != 0 && (prevPressed & mask) == 0; }
        public bool GetPressUp(ulong mask) { Update(); return (pressed & mask) == 0 && (prevPressed & mask) != 0; }
        public bool GetTouch(ulong mask) { Update(); return (touched & mask) != 0; }
        public bool GetTouchDown(ulong mask) { Update(); return (touched & mask) != 0 && (prevTouched & mask) == 0; }
        public bool GetTouchUp(ulong mask) { Update(); return (touched & mask) == 0 && (prevTouched & mask) != 0; }

        public Vector2 GetAxis(EVRButtonId buttonId = EVRButtonId.k_EButton_SteamVR_Touchpad)
        {
            Update();
            uint i = (uint)(buttonId - EVRButtonId.k_EButton_Axis0);
            return i < axis.Length ? axis[i] : Vector2.zero;
        }

        /// <summary>
        /// Only counts the pulse and keeps its duration, ignoring the button id, where the plug-in
        /// sends the pulse to the controller through OpenVR.
        /// </summary>
        public void TriggerHapticPulse(ushort durationMicroSec = 500, EVRButtonId buttonId = EVRButtonId.k_EButton_SteamVR_Touchpad)
        {
            hapticPulses++;
            lastHapticDuration = durationMicroSec;
        }
    }

    static Device[] devices = new Device[16];

    public static Device Input(int deviceIndex)
    {
        return devices[deviceIndex] ?? (devices[deviceIndex] = new Device());
    }

    internal static void Reset()
    {
        devices = new Device[16];
    }
}
