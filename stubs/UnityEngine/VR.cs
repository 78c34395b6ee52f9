// Stand-in for the engine's VR layer (UnityEngine.VR), written from the game's calls: no headset unless the host loads a
// device; tracked poses are what the host sets, seen from the origin that Recenter moves.
using System.Collections.Generic;

namespace UnityEngine.VR
{
    public enum VRDeviceType { None, Stereo, Split, Oculus }
    public enum VRNode { LeftEye, RightEye, CenterEye, Head }

    public static class VRSettings
    {
        static bool on;

        // Host side (settable in the engine of that time): the device in use; VR can only be enabled with one.
        public static VRDeviceType loadedDevice { get; set; }
        public static bool enabled { get { return on && loadedDevice != VRDeviceType.None; } set { on = value; } }
        public static float renderScale { get; set; } = 1f;
        public static bool showDeviceView { get; set; } = true;

        internal static void Reset()
        {
            on = false;
            loadedDevice = VRDeviceType.None;
            renderScale = 1f;
            showDeviceView = true;
        }
    }

    public static class VRDevice
    {
        public static bool isPresent { get { return VRSettings.loadedDevice != VRDeviceType.None; } }
    }

    public static class InputTracking
    {
        static readonly Dictionary<VRNode, Vector3> positions = new Dictionary<VRNode, Vector3>();
        static readonly Dictionary<VRNode, Quaternion> rotations = new Dictionary<VRNode, Quaternion>();
        static Vector3 originPos;
        static Quaternion originRot = Quaternion.identity;

        // Host side: the raw tracked pose of a node.
        public static void SetLocalPose(VRNode node, Vector3 position, Quaternion rotation)
        {
            positions[node] = position;
            rotations[node] = rotation;
        }

        // The head's current position and heading (yaw only) become the new origin.
        public static void Recenter()
        {
            positions.TryGetValue(VRNode.Head, out originPos);
            Quaternion r = rotations.TryGetValue(VRNode.Head, out Quaternion q) ? q : Quaternion.identity;
            originRot = Quaternion.Euler(0f, r.eulerAngles.y, 0f);
        }

        public static Vector3 GetLocalPosition(VRNode node)
        {
            return Quaternion.Inverse(originRot) * ((positions.TryGetValue(node, out Vector3 p) ? p : Vector3.zero) - originPos);
        }

        internal static void Reset()
        {
            positions.Clear();
            rotations.Clear();
            originPos = Vector3.zero;
            originRot = Quaternion.identity;
        }
    }
}
