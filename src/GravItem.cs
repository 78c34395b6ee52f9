/*
 * Toggles whether an item counts as held by making its root Rigidbody kinematic, switching off
 * every collider under it and enabling its TransformUpdate, then raises OnHeldChange. Update fades
 * a shader visibility value toward on while Highlight is set and toward off otherwise.
 */
using UnityEngine;

public class GravItem : MonoBehaviour {

    public bool Active = true;
    public bool ReParent = true;
    public Transform ItemRoot;
    public Vector3 offset;

    private Transform parent;

    public bool Highlight;
    float highlightlerp;

    public delegate void GravItemEvent(GravItem source);
    public event GravItemEvent OnHeldChange;

    public bool Held {
        get {
            return ItemRoot.GetComponent<Rigidbody>().isKinematic;
        }
        set {
            // With ReParent the parent at pickup is saved and restored on release; without it,
            // release leaves the item at the scene root.
            if (ReParent) {
                if (value) {
                    parent = ItemRoot.parent;
                } else {
                    ItemRoot.parent = parent;
                }
            } else {
                if (!value) {
                    ItemRoot.parent = null;
                }
            }

            ItemRoot.GetComponent<Rigidbody>().isKinematic = value;
            foreach (Collider c in ItemRoot.GetComponentsInChildren<Collider>(true)) {
                c.enabled = !value;
            }

            TransformUpdate e = ItemRoot.GetComponent<TransformUpdate>();
            if (e != null) {
                e.enabled = value;
            }

            if (OnHeldChange != null)
                OnHeldChange(this);
        }
    }

    void Update() {
        highlightlerp += (Highlight?3:-3)*Time.deltaTime;
        highlightlerp = Mathf.Clamp01(highlightlerp);
        this.GetComponent<Renderer>().material.SetFloat("_Visibility", highlightlerp);

        // Cleared each frame, so the highlight fades out unless something sets it again before
        // every Update; a full fade takes a third of a second.
        Highlight = false;
    }
}
