using UnityEngine;

/// <summary>
/// Quickly make an object model invisible using this tool.
/// We store the previous materials and restore them afterwards.
/// </summary>
public class InvisibleModel : MonoBehaviour
{

	/// <summary>
	/// The visibility that was last set.
	/// </summary>
	private bool lastVisible = true;
    public bool DisableColliders;

    /// <summary>
    /// Get or set the visibility of the model object.
    /// </summary>
    public bool Visible {
        // A renderer without an InvisibleToggle gets one added on first use.
        set {
            lastVisible = value;
            foreach (Renderer renderer in GetComponentsInChildren<Renderer>()) {
                InvisibleToggle toggle = renderer.GetComponent<InvisibleToggle>();
                if (toggle == null) toggle = renderer.gameObject.AddComponent<InvisibleToggle>();
                toggle.Visible = value;
            }
            foreach (Collider c in gameObject.GetComponentsInChildren<Collider>()) {
                // A collider is switched off only when the model is hidden and DisableColliders is
                // set.
                c.enabled = value || !DisableColliders;
            }
        }
        get { return lastVisible; }
    }
}
