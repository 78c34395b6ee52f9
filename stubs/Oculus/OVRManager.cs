// Stand-in for the Oculus Utilities' OVRManager and OVRDisplay; written from the game's calls, recentring is counted.
using UnityEngine;

public class OVRManager : MonoBehaviour
{
    public static OVRDisplay display { get; private set; }

    void Awake()
    {
        if (display == null) display = new OVRDisplay();
    }

    internal static void Reset()
    {
        display = null;
    }
}

public class OVRDisplay
{
    public int recenterCount;

    public void RecenterPose()
    {
        recenterCount++;
    }
}
