using UnityEngine;

/// <summary>
/// Keeps track of where our player's eyes are at. The position of the head's root object must be replicated for this to be remote position.
/// </summary>
public class EyesPosition : MonoBehaviour
{
    public static Vector3 Position { get; private set; }
    public static Quaternion Rotation { get; private set; }

    /// <summary>
    /// Runs in LateUpdate so it holds the final pose for the frame. Code that reads it in Update
    /// sees the previous frame.
    /// </summary>
    void LateUpdate()
    {
        Position = transform.position;
        Rotation = transform.rotation;
    }
}
