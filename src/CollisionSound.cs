using UnityEngine;
using System.Collections.Generic;
/*
 * Play a random sound on collision in relation to the relative velocity between the objects
 */
public class CollisionSound : MonoBehaviour 
{
	public List<AudioClip> Sounds;
	public Vector2 PitchMap;
	public float VelocityDiv = 10;
	
	void OnCollisionEnter (Collision c)
	{
		// Speed is mapped to pitch: with VelocityDiv 10 and speed 5, pitch is halfway from
		// PitchMap.x to PitchMap.y; 10 or more gives PitchMap.y.
		GetComponent<AudioSource>().pitch = Mathf.Lerp(PitchMap.x, PitchMap.y, Mathf.Clamp01(c.relativeVelocity.magnitude/VelocityDiv));
		// An empty Sounds list makes this index throw.
		GetComponent<AudioSource>().clip = Sounds[Random.Range(0, Sounds.Count)];
		GetComponent<AudioSource>().Play();		
	}
}
