// Stand-in for the SteamVR plug-in's SteamVR_TrackedObject; written from the game's calls, holds the device index only.
using UnityEngine;

public class SteamVR_TrackedObject : MonoBehaviour
{
    public enum EIndex
    {
        None = -1, Hmd, Device1, Device2, Device3, Device4, Device5, Device6, Device7, Device8,
        Device9, Device10, Device11, Device12, Device13, Device14, Device15
    }

    public EIndex index;
}
