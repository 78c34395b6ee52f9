/*
 * Hides a renderer by swapping all its shared materials for the global invisible material, then
 * swaps the cached originals back. Motion effects on the object are disabled while it is hidden.
 */
using UnityEngine;

public class InvisibleToggle : MonoBehaviour{

    private Material[] baseMaterials;
    private Material[] invisibleMaterials;
    private Renderer r;
    private AmplifyMotionObject amplify;
    private bool initialized;

    void Init() {
        amplify = GetComponent<AmplifyMotionObject>();
        r = GetComponent<Renderer>();
        // Cached once, on first use, so later swaps restore the materials present at that moment.
        baseMaterials = r.sharedMaterials;
        invisibleMaterials = new Material[baseMaterials.Length];
        for (int i = 0; i < baseMaterials.Length; i++) {
            invisibleMaterials[i] = GlobalData.Data.InvisibleMaterial;
        }
        initialized = true;
    }

    public bool Visible {
        set {
            if (!initialized) Init();

            // Swaps happen only on real transitions, so setting the same value twice leaves
            // materials and the motion effect unchanged.
            if (Visible && !value) {
                r.sharedMaterials = invisibleMaterials;
                if (amplify) amplify.enabled = false;
            }

            if (!Visible && value) {
                r.sharedMaterials = baseMaterials;
                if (amplify) amplify.enabled = true;
            }
        }
        // Only the first shared material is compared, so visibility is read from material slot 0
        // alone.
        get { return r.sharedMaterial != GlobalData.Data.InvisibleMaterial; }
    }
}
