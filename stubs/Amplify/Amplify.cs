// Stand-ins for Amplify Color and Amplify Motion components; they hold what the game sets.
using UnityEngine;

public class AmplifyColorEffect : MonoBehaviour
{
    public bool UseVolumes;
    public Transform TriggerVolumeProxy;
}

public class AmplifyMotionEffect : MonoBehaviour
{
    public float MotionScale;
}

public class AmplifyMotionObject : MonoBehaviour
{
}
