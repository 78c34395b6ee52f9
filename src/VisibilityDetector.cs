using System.Collections.Generic;
using UnityEngine;

public class VisibilityDetector : MonoBehaviour 
{
    /// <summary>
    /// ViewanglePercent has no branch in Update, so Visible never changes in that mode.
    /// </summary>
    public enum DetectionType
    {
        /// <summary>
        /// Visibility is check via the objects bounds intersecting the view frustrum, requires 1 frame incl. physics process to be reliable 
        /// </summary>
        Bounds,
        /// <summary>
        /// Visibility is determined by the euler angle between the object and the viewing direction
        /// </summary>
        EulerAngle,

        ViewanglePercent
    }

    public DetectionType detectionType;

    /// <summary>
    /// By default, the detectors checks all members of the gameObject, but you may want to define a single, discriminating renderer
    /// </summary>
    public Renderer UseSpecificRenderer;

    /// <summary>
    /// Angle from the viewing direction beyond which a visible object is detected as invisible.
    /// Only used in euler angle detection.
    /// </summary>
    public float OffTriggerAngle;

    /// <summary>
    /// Angle from the viewing direction within which an invisible object is detected as visible.
    /// Only used in euler angle detection.
    /// </summary>
    public float OnTriggerAngle;

    /// <summary>
    /// If true, always updates the value of MinAngle -- does not improve performance by skipping calculations when the viewing angles are not relevant
    /// </summary>
    public bool AlwaysCalculateMinAngle;

    /// <summary>
    /// The visibility detector will only be updated each nth frame.
    /// </summary>
    public int UpdateSkip = 0;

    uint updateCounter;
    /// <summary>
    ///how often did the visibility detector count render events since start --needed for recognizing whether the result is already reliable
    /// </summary>
    uint NumberOfUpdates;

    bool lastWillRender = false;

    /// <summary>
    /// Event is invokeds when the visibility status changes
    /// </summary>
    public event VisibilityEvent OnVisibilityChange;

    public delegate void VisibilityEvent(bool visible, VisibilityDetector source);

    static uint updateOffsetCounter = 0;

    /// <summary>
    /// Whether the object is currently detected as visible.
    /// </summary>
    public bool Visible
    {
        get;
        private set;
    }

    /// <summary>
    /// If the detector was updated at least twice, information should be reliable.
    /// </summary>
    public bool VisibilityInfoReliable 
    {
        get
        {
            return NumberOfUpdates >= 2;
        }
    }

    /// <summary>
    /// The angle from the viewing forward direction that is closest to the object.
    /// </summary>
    public float MinAngle
    {
        get;
        private set;
    }

    bool CanUpdate
    {
        get
        {
            return updateCounter == 0;
        }
    }

    [HideInInspector]
    public bool WillRender;
    List<OnRenderRelay> detectors = new List<OnRenderRelay>();
    float minAngle = float.MaxValue; 

    /// <summary>
    /// Re-enabling resets reliability, so consumers wait for two fresh updates.
    /// </summary>
    void OnEnable()
    {
       NumberOfUpdates = 0;
    }

    void Awake()
    {
        if (UseSpecificRenderer == null)
        {
            foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
            {
                AddDetector(r);
            }
        }
        else
        {
            AddDetector(UseSpecificRenderer);
        }
        // Staggers detectors across frames: with UpdateSkip 3, successive detectors start with
        // counters 0, 1, 2, 0, ...
        if (UpdateSkip != 0)
            updateCounter = updateOffsetCounter++ % (uint)UpdateSkip;
        else
            updateCounter = 0;
    }

    void AddDetector(Renderer r)
    {
        OnRenderRelay rr = r.gameObject.GetComponent<OnRenderRelay>();
        if (rr == null)
            rr = r.gameObject.AddComponent<OnRenderRelay>();
        rr.OnRender += RenderInfo;
        detectors.Add(rr);
    }

    /// <summary>
    /// Method is called by the child renderers when they are rendered
    /// </summary>
    /// <param name="cam"></param>
    /// <param name="bounds"></param>
    public void RenderInfo(Camera cam, Bounds bounds)
    {
        //don't calculate anything if set to only all nth frames
        if (CanUpdate && cam.tag == "Observer")
        {
            bool calcAngles = AlwaysCalculateMinAngle;
            switch (detectionType)
            {
                case DetectionType.Bounds:
                    if (CameraEffects.Current == null || CameraEffects.Current.ObserverFrustrum == null || GeometryUtility.TestPlanesAABB(CameraEffects.Current.ObserverFrustrum, bounds))
                        WillRender = true;
                    break;
                case DetectionType.EulerAngle:
                    calcAngles = true;
                    break;
            }

            if (calcAngles)
            {
                // Keeps the smallest angle of all renderers seen in this update window.
                float angle = Vector3.Angle(Camera.current.transform.forward, (bounds.center - Camera.current.transform.position).normalized);
                if (angle < minAngle)
                {
                    minAngle = angle;
                }
            }
        }
    }

    void SendEvent()
    {
        if (OnVisibilityChange != null)
            OnVisibilityChange(Visible, this);
    }

    void Update()
    {
        // After an update the counter is reloaded with UpdateSkip and counted down, so updates
        // happen every UpdateSkip + 1 frames; with 0 it is every frame.
        if (CanUpdate)
        { 
            MinAngle = minAngle;
            switch (detectionType)
            {
                case DetectionType.Bounds:
                    Visible = WillRender;
                    if (WillRender != lastWillRender)
                        SendEvent();
                    lastWillRender = WillRender;
                    // WillRender is gathered from render callbacks and must be cleared so the next
                    // window starts unseen.
                    WillRender = false;
                    break;
                case DetectionType.EulerAngle:
                    // Using OffTriggerAngle above OnTriggerAngle gives hysteresis and avoids
                    // flicker at the edge.
                    if (Visible && minAngle > OffTriggerAngle)
                    {
                        Visible = false;
                        SendEvent();
                    }
                    if (!Visible && minAngle <= OnTriggerAngle)
                    {
                        Visible = true;
                        SendEvent();
                    }
                    break;
            }

            // Reset so a window with no render gives MaxValue, which reads as not visible in angle
            // mode.
            minAngle = float.MaxValue;
            NumberOfUpdates ++;
            updateCounter = (uint)UpdateSkip;
        }
        else
             updateCounter --;
    }

    void OnDestroy()
    {
        foreach(OnRenderRelay or in detectors)
        {
            or.OnRender -= RenderInfo;
        }
    }
}
