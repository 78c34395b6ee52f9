/*
 * Moves this rig so the tracked Eye lines up with the parent's position and yaw. It recenters two
 * frames after start, after each level load, and whenever the Recenter input or any controller
 * trigger is pressed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class ViveCameraController : MonoBehaviour
{
    public Transform Eye;

    public void Recenter()
    {
        // Yaw is corrected first, because rotating moves the Eye; the position offset is then
        // measured afterwards. Example: Eye yaw 100 and parent yaw 30 rotate the rig by -70.
        float offset_y = Eye.eulerAngles.y - transform.parent.eulerAngles.y;
        transform.Rotate(0, -offset_y, 0, Space.World);

        Vector3 offset_pos = Eye.position - transform.parent.position;
        // The offset includes height, so the Eye ends at the parent's full position, not just its
        // horizontal spot.
        transform.Translate(-offset_pos, Space.World);
    }

    IEnumerator Start()
    {
        for (int i = 0; i < 2; i++)
        {
            yield return new WaitForEndOfFrame();
        }

        Recenter();
    }

    void OnLevelWasLoaded(int level)
    {
        StartCoroutine(CameraFix());
    }
    /// <summary>
    /// The Eye is switched off for one fixed update, then on again before recentering.
    /// </summary>
    IEnumerator CameraFix()
    {
        Eye.gameObject.SetActive(false);
        yield return new WaitForFixedUpdate();
        Eye.gameObject.SetActive(true);
        Recenter();
    }

    void Update()
    {
        if (Input.GetButtonDown("Recenter") || Input.GetAxis("Recenter") > 0.8f || SteamControllerRelay.GetAnyPressDown(SteamVR_Controller.ButtonMask.Trigger))
        {
            Recenter();
        }
    }
}
