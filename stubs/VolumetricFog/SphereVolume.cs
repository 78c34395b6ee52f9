// Stand-in for the volumetric fog plug-in's SphereVolume; holds the colour the game sets.
using UnityEngine;

public class SphereVolume : MonoBehaviour
{
    public Color volumeColor;
}
