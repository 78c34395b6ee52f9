using UnityEngine;
using HutongGames.PlayMaker;

/// <summary>
/// Empty component with no behaviour of its own.
/// </summary>
public class ConditionalObject : MonoBehaviour {

	// Use this for initialization
	void Awake () {
	
	}
	
}
