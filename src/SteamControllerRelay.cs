/*
 * One instance sits on each tracked controller. Each frame it publishes that device, its touchpad
 * position and its touchpad movement into static fields for its side, so other code can poll
 * either hand without a reference. Static helpers test a button on every stored device, pick the
 * larger touchpad value per axis, and pulse haptics on both hands. The Controllers array holds the
 * left device in slot 0 and the right in slot 1.
 */
using UnityEngine;

public class SteamControllerRelay : MonoBehaviour
{
    public enum Controller
    {
        Left, Right
    }

    public Controller ControllerType;

    public static SteamVR_Controller.Device LeftController;
    public static SteamVR_Controller.Device RightController;

    public static Transform LeftControllerTransform;
    public static Transform RightControllerTransform;

    /// <summary>
    /// Starts empty so the static helpers loop over nothing until the first Awake sizes it to two
    /// slots.
    /// </summary>
    public static SteamVR_Controller.Device[] Controllers = new SteamVR_Controller.Device[0];

    private SteamVR_TrackedObject trackedObj;

    private Vector2 LastTouchpadAxis;

    public static Vector2 LeftAxisDelta;
    public static Vector2 RightAxisDelta;
    public static Vector2 LeftAxis;
    public static Vector2 RightAxis;

    void Awake()
    {
        // Only the first instance allocates the array, so the second one does not discard a device
        // already stored.
        if (Controllers.Length == 0)
        {
            Controllers = new SteamVR_Controller.Device[2];
        }

        trackedObj = GetComponent<SteamVR_TrackedObject>();

        if (ControllerType == Controller.Left)
        {
            LeftControllerTransform = transform;
        }
        else
        {
            RightControllerTransform = transform;
        }
    }

    // Update is called once per frame
    void Update()
    {
        var device = SteamVR_Controller.Input((int)trackedObj.index);

        var axisValue = device.GetAxis(Valve.VR.EVRButtonId.k_EButton_SteamVR_Touchpad);

        Vector2 axisDelta = Vector2.zero;
        // On the frame the touch starts the delta stays zero, so the jump from the last released
        // position is ignored. While touching, delta is previous minus current: moving from 0.2 to
        // 0.5 on x gives -0.3.
        if (device.GetTouchDown(SteamVR_Controller.ButtonMask.Touchpad))
        {
            axisDelta = Vector2.zero;
        }
        else if (device.GetTouch(SteamVR_Controller.ButtonMask.Touchpad))
        {
            axisDelta = LastTouchpadAxis - axisValue;
        }

        LastTouchpadAxis = axisValue;

        if (ControllerType == Controller.Left)
        {
            Controllers[0] = LeftController = device;

            LeftAxisDelta = axisDelta;
            LeftAxis = axisValue;
        } else
        {
            Controllers[1] = RightController = device;

            RightAxisDelta = axisDelta;
            RightAxis = axisValue;
        }
    }

    /// <summary>
    /// These six helpers return true if any stored device reports the given state for the button
    /// mask. Empty slots are skipped, and the left device is checked first.
    /// </summary>
    public static bool GetAnyTouchDown(ulong id)
    {
        foreach (var controller in Controllers)
        {
            if (controller == null) continue;
            if (controller.GetTouchDown(id))
            {
                return true;
            }
        }
        return false;
    }
    public static bool GetAnyTouch(ulong id)
    {
        foreach (var controller in Controllers)
        {
            if (controller == null) continue;
            if (controller.GetTouch(id))
            {
                return true;
            }
        }
        return false;
    }
    public static bool GetAnyTouchUp(ulong id)
    {
        foreach (var controller in Controllers)
        {
            if (controller == null) continue;
            if (controller.GetTouchUp(id))
            {
                return true;
            }
        }
        return false;
    }
    public static bool GetAnyPressDown(ulong id)
    {
        foreach (var controller in Controllers)
        {
            if (controller == null) continue;
            if (controller.GetPressDown(id))
            {
                return true;
            }
        }
        return false;
    }
    public static bool GetAnyPress(ulong id)
    {
        foreach (var controller in Controllers)
        {
            if (controller == null) continue;
            if (controller.GetPress(id))
            {
                return true;
            }
        }
        return false;
    }
    public static bool GetAnyPressUp(ulong id)
    {
        foreach (var controller in Controllers)
        {
            if (controller == null) continue;
            if (controller.GetPressUp(id))
            {
                return true;
            }
        }
        return false;
    }

    public static Vector2 GetMaxTouchpadDelta()
    {
        // Each axis is chosen independently and ties go to the right hand: left (0.3, -0.1) and
        // right (-0.2, 0.4) give (0.3, 0.4).
        var x = Mathf.Abs(LeftAxisDelta.x) > Mathf.Abs(RightAxisDelta.x)
            ? LeftAxisDelta.x
            : RightAxisDelta.x;
        var y = Mathf.Abs(LeftAxisDelta.y) > Mathf.Abs(RightAxisDelta.y)
            ? LeftAxisDelta.y
            : RightAxisDelta.y;

        return new Vector2(x, y);
    }
    public static Vector2 GetMaxTouchpadPos()
    {
        var x = Mathf.Abs(LeftAxis.x) > Mathf.Abs(RightAxis.x)
            ? LeftAxis.x
            : RightAxis.x;
        var y = Mathf.Abs(LeftAxis.y) > Mathf.Abs(RightAxis.y)
            ? LeftAxis.y
            : RightAxis.y;

        return new Vector2(x, y);
    }

    /// <summary>
    /// Pulses each hand whose device has been stored; a hand not seen yet is skipped.
    /// </summary>
    public static void HapticBoth(ushort duration)
    {
        if (LeftController != null)
        {
            LeftController.TriggerHapticPulse(duration, Valve.VR.EVRButtonId.k_EButton_SteamVR_Touchpad);
        }
        if (RightController != null)
        {
            RightController.TriggerHapticPulse(duration, Valve.VR.EVRButtonId.k_EButton_SteamVR_Touchpad);
        }
    }
}
