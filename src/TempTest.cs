using UnityEngine;

/// <summary>
/// Moves the object along -X at 1 unit per second.
/// </summary>
public class TempTest : MonoBehaviour 
{

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		transform.position += new Vector3(-1,0,0)*Time.deltaTime;
	}
}
