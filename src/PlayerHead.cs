/*
 * Gives static access to the position and forward direction of the most recently awakened head,
 * combined into HeadRay for gaze raycasts.
 */
using UnityEngine;

public class PlayerHead : MonoBehaviour
{
    public static Ray HeadRay
    {
        get { return new Ray(Position, LookDir); }
    }

    public static Vector3 Position
    {
        get { return thisobj.transform.position; }
    }

    public static Vector3 LookDir
    {
        get { return thisobj.transform.forward; }
    }

    static PlayerHead thisobj;

    void Awake()
    {
        thisobj = this;
    }
}
