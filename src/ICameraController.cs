using UnityEngine;

/// <summary>
/// Empty component with no per-frame or start-up behaviour of its own.
/// </summary>
public class ICameraController : MonoBehaviour {

	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
