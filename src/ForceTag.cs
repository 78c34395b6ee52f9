using UnityEngine;

/// <summary>
/// Runs in edit mode too, so the tag is reapplied as soon as the inspector value changes.
/// </summary>
[ExecuteInEditMode]
public class ForceTag : MonoBehaviour {
	// The tag that can be assigned in the inspector
	public string Tag = "Untagged";

	// Update is called once per frame
	[ExecuteInEditMode]
	void Update () {
		// make sure the tag is different
		if (tag != Tag) {
			// Assigning an undefined tag name makes Unity throw, so Tag must exist in the tag
			// list.
			tag = Tag;
		}
	}
}
