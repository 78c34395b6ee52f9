// Stand-in for the Oculus Utilities' OVRManager and OVRDisplay; written from the game's calls, recentring is counted.
using UnityEngine;

public class OVRManager : MonoBehaviour
{
    public static OVRManager instance { get; private set; }
    public static OVRDisplay display { get; private set; }

    void Awake()
    {
        if (instance != null && instance != this)
        {
            enabled = false;
            Destroy(this);
            return;
        }
        instance = this;
        if (display == null) display = new OVRDisplay();
    }

    internal static void Reset()
    {
        instance = null;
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
