// Stand-in for the Oculus Utilities' OVRCameraRig; the game only looks it up as a marker component.
using UnityEngine;

public class OVRCameraRig : MonoBehaviour
{
}
