/*
 * Coordinates a group of InvisibilitySwitch objects toward one common target: either all may
 * appear or all must disappear. Setting ObjectsCanAppear pushes the matching toggle mode to every
 * switch and records in SwitchedObjects those already in the target state. Each visibility change
 * from a switch adds that switch once it reaches the target. When every object is in the list,
 * OnAllChanged fires and, with AutoToggle, the target flips so the group starts going the other
 * way. Destroyed switches are dropped in the next FixedUpdate.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultipleInvisibleSwitch : MonoBehaviour 
{
    public delegate void MultipleInvisibilityEvent(bool allVisible, MultipleInvisibleSwitch source);

    public event MultipleInvisibilityEvent OnAllChanged;

    public bool AutoFetchObjects = true;

    public bool InitObjectsCanAppear;
    bool _ObjectsCanAppear;
    /// <summary>
    /// Are the objects visible or can they appear?
    /// </summary>
    public bool ObjectsCanAppear 
    { 
        get
        {
            return _ObjectsCanAppear;
        }
        set
        {
            // Init runs first so the objects list and event subscriptions exist even when this is
            // set before Start.
            Init();
            _ObjectsCanAppear = value;
            SwitchedObjects.Clear();
            foreach (InvisibilitySwitch o in Objects)
            {
                o.toggleMode = value ? InvisibilitySwitch.ToggleMode.Appear : InvisibilitySwitch.ToggleMode.Disappear;
                if (value == o.Visible && !SwitchedObjects.Contains(o))
                    SwitchedObjects.Add(o);
            }
        }  
    }

    public bool AutoToggle;
    List<InvisibilitySwitch> SwitchedObjects;
    bool lastAutoToggle;

    public List<InvisibilitySwitch> Objects = new List<InvisibilitySwitch>();
    bool initialized = false;

    void Start()
    {
        // If ObjectsCanAppear was already set from outside, Init has run and InitObjectsCanAppear
        // is not applied.
        if (!initialized)
        {
            Init();
            ObjectsCanAppear = InitObjectsCanAppear;
        }
    }

    void FixedUpdate()
    {
        CleanupCollection();
    }

    void Init()
    {
        if (initialized)
            return;
        if (AutoFetchObjects)
            Objects = new List<InvisibilitySwitch>(GetComponentsInChildren<InvisibilitySwitch>());

        SwitchedObjects = new List<InvisibilitySwitch>();
        foreach (InvisibilitySwitch o in Objects)
        {
            o.OnInvisibilityChange += OnInvisibilityToggled;
            o.OnDestroyed += OnDestroyed;
        }
        lastAutoToggle = AutoToggle;
        initialized = true;
    }

    List<InvisibilitySwitch> toRemove = new List<InvisibilitySwitch>();

    void OnDestroyed(InvisibilitySwitch source)
    {
        // Removal waits for CleanupCollection, so until the next FixedUpdate the counts still
        // include the destroyed switch.
        toRemove.Add(source);
    }

    void CleanupCollection()
    {
        if(toRemove.Count > 0)
        {
            foreach(InvisibilitySwitch g in toRemove)
            {
                SwitchedObjects.Remove(g);
                Objects.Remove(g);
            }
            toRemove.Clear();
        }
    }

    void OnInvisibilityToggled(bool visible, InvisibilitySwitch source)
    {
        // Example: with 3 objects already switched when AutoToggle is turned on, the next change
        // event flips the target at once.
        if (lastAutoToggle != AutoToggle)
        {
            lastAutoToggle = AutoToggle;
            //Alternating mode was just switched on
            if(SwitchedObjects.Count == Objects.Count && AutoToggle)
            {
                ObjectsCanAppear = !ObjectsCanAppear;
            }
        }
        // Changes away from the target, such as an object hiding while the target is Appear, do
        // not count.
        if (ObjectsCanAppear != visible)
            return;
        if (!SwitchedObjects.Contains(source))
        {
            SwitchedObjects.Add(source);
        }
        if (SwitchedObjects.Count == Objects.Count)
        {
            if (OnAllChanged != null)
                OnAllChanged(visible, this);

            if (AutoToggle)
                ObjectsCanAppear = !ObjectsCanAppear;
        }
    }

    public void SetDestroyOnDisappear(bool destroy)
    {
        foreach(InvisibilitySwitch o in Objects)
        {
            o.DestroyOnDisappear = destroy;
        }
    }

}
