/*
 * Forwards each render callback of this object's Renderer to subscribers such as
 * VisibilityDetector, passing the current camera and the renderer's world bounds.
 */
using UnityEngine;

public class OnRenderRelay : MonoBehaviour 
{
    public bool LogRendering;

    public delegate void RenderEvent(Camera cam, Bounds bounds);

    public event RenderEvent OnRender;

    Renderer r;

    void Start()
    {
        r = GetComponent<Renderer>();
    }

	void OnWillRenderObject()
    {
        if (OnRender != null)
            OnRender(Camera.current, r.bounds);
    }
}
