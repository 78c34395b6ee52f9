using UnityEngine;

/// <summary>
/// Sets the particle and volume colour every frame, in the editor as well.
/// </summary>
[ExecuteInEditMode]
public class FogOrb : MonoBehaviour 
{
	public Color Color;

	[ExecuteInEditMode]
	void Update()
	{
		// Change colors based on the color in the inspector
		GetComponentInChildren<ParticleSystem>().startColor = Color;
		GetComponentInChildren<SphereVolume>().volumeColor = Color;

		// Only in play mode, because Renderer.material creates a material instance.
		if (Application.isPlaying)
		{
			// Change highlight effect in a lighter version of the same color
			transform.Find("Shell").GetComponent<Renderer>().material.SetColor("_HighlightColor", Color.Lerp(Color, Color.white, 0.8f));
		}
	}
}
