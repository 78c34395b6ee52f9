/*
 * Changes an object's visibility only while the VisibilityDetector on the same object reports it
 * unseen, so appearing and disappearing happen out of view. Awake subscribes to the detector and
 * gets or adds an InvisibleModel, which receives the resulting Visible value. The toggle mode
 * decides whether an unseen moment shows, hides or flips the object. Changing the mode can apply
 * it at once if the matching Instantly flag is set, and it waits across frames until the
 * detector's data is reliable. Listeners hear about visibility flips and destruction through the
 * two events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InvisibilitySwitch : MonoBehaviour 
{
    public bool DisableColliders;
    public bool DestroyOnDisappear;
    public bool AppearInstantly = true;
    public bool DisappearInstantly = true;

    /// <summary>
    /// The Invisibility in case that the active VisbilityDedector is set to Visible
    /// </summary>
    public ToggleMode InitToggleMode;


    /// <summary>
    /// What to do, when the object disappears
    /// </summary>
    public enum ToggleMode
    {
        Appear,
        Disappear,
        Toggle
    }

    ToggleMode _toggleMode;

    public bool Visible;

    VisibilityDetector visibility;

    InvisibleModel invisibleToggle;

    bool waitingForReliableData = false;

    public event InvisibilityEvent OnInvisibilityChange;

    public event VoidEvent OnDestroyed;

    public delegate void InvisibilityEvent(bool visible, InvisibilitySwitch source);

    public delegate void VoidEvent(InvisibilitySwitch source);

    public ToggleMode toggleMode
    {
        get
        {
            return _toggleMode;
        }
        set
        {
            if (value != _toggleMode)
            {
                _toggleMode = value;
                // Toggle is never applied instantly; it only acts on the next report of the object
                // becoming unseen.
                if (value == ToggleMode.Appear && AppearInstantly || value == ToggleMode.Disappear && DisappearInstantly)
                {
                    if (visibility.VisibilityInfoReliable)
                    {
                        // The current reading is replayed as if it were a change event, so nothing
                        // happens here if the object is currently seen.
                        OnVisibilityChange(visibility.Visible, visibility);
                    }
                    else
                    {
                        StartCoroutine(WaitForReliableData());
                    }
                }
            }
        }
    }

    void Awake()
    {

        visibility = GetComponent<VisibilityDetector>();
        visibility.OnVisibilityChange += OnVisibilityChange;
        invisibleToggle = GetComponent<InvisibleModel>();
        if(invisibleToggle == null)
        { 
            invisibleToggle = gameObject.AddComponent<InvisibleModel>();
        }
        invisibleToggle.Visible = Visible;
        invisibleToggle.DisableColliders = DisableColliders;
        _toggleMode = InitToggleMode;

    }

    void OnVisibilityChange(bool visible, VisibilityDetector source)
    {
        // Reports of becoming seen are ignored. Example: in Toggle mode with Visible true, the
        // first unseen report hides the object and the next one shows it again.
        if (!visible)
        {
            bool lastVisibility = Visible;
            switch (toggleMode)
            {
                case ToggleMode.Toggle:
                    Visible = !Visible;
                    break;
                case ToggleMode.Appear:
                    Visible = true;
                    break;
                case ToggleMode.Disappear:
                    Visible = false;
                    break;
            }
            if (lastVisibility != Visible && OnInvisibilityChange != null)
            {
                OnInvisibilityChange(Visible, this);
            }
            // Destroying takes the place of the model update, and OnInvisibilityChange has already
            // fired before it.
            if (!Visible && DestroyOnDisappear)
                Destroy(gameObject);
            else
                invisibleToggle.Visible = Visible;
            
        }
    }

    IEnumerator WaitForReliableData()
    {
        // The flag keeps repeated mode changes from starting several waiting coroutines.
        if (waitingForReliableData)
            yield break;
        waitingForReliableData = true;
        do
        {
            yield return new WaitForEndOfFrame();
        }
        while (!visibility.VisibilityInfoReliable);
        OnVisibilityChange(visibility.Visible, visibility);
        waitingForReliableData = false;
    }

    void OnDestroy()
    {
        if (OnDestroyed != null)
            OnDestroyed(this);
    }
}
