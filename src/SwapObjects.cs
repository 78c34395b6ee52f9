/*
 * Keeps one object of a pool active at a time and moves to another on each Trigger. The next one
 * is either the next allowed object in pool order or a random allowed one other than the current.
 * With Keyed set, an object is allowed only when its SwappableObject key is in AllowedKeys. Key
 * edits are batched and reported through OnKeysChanged in the next Update.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Set the Object Pool, and define them what you want to swap with each other
/// Then call Trigger to change which object is active
/// </summary>
public class SwapObjects : MonoBehaviour, IEventTarget {

    public bool AutoFetchChildren = true;
    public bool ObjectPoolIsExcludeList = true;
    public List<GameObject> ObjectPool = new List<GameObject>();

    public List<string> AllowedKeys = new List<string>();

    public string ActiveKey {
        get;
        private set;
    }

    public bool Randomized;
    public bool StartInvisible;
    public bool Keyed;

    /// <summary>
    /// The active pool member, or null before the first successful Trigger.
    /// </summary>
    GameObject currentActive;

    public delegate void SwapObjectsEvent(SwapObjects source);
    public event SwapObjectsEvent OnKeysChanged;

    bool keysChanged;

    public void AddKey(string key) {
        if (!AllowedKeys.Contains(key)) {
            keysChanged = true;
            AllowedKeys.Add(key); 
        }
    }

    public void RemoveKey(string key) {
        if (AllowedKeys.Contains(key)) {
            keysChanged = true;
            AllowedKeys.Remove(key);
        }
    }

    public void ClearKeys() {
        if (AllowedKeys.Count > 0) {
            keysChanged = true;
            AllowedKeys.Clear();
        }
    }

    public void SetKeys(List<string> keys) {
        // Copies the list and always flags a change, even when the keys are the same.
        AllowedKeys = new List<string>(keys);
        keysChanged = true;
    }

	// Use this for initialization
	void Start () {
        if (AutoFetchChildren) {
            int poolCount = ObjectPool.Count;
            for (int i = 0; i < this.transform.childCount; i++) {
                GameObject child = this.transform.GetChild(i).gameObject;
                if (!ObjectPool.Contains(child)) {
                    ObjectPool.Add(child);
                }
            }

            if (ObjectPoolIsExcludeList) {
                // Drops the inspector entries, leaving only children that were not listed: pool
                // [A] with children A, B, C ends as [B, C].
                ObjectPool.RemoveRange(0, poolCount);
            }
        }
	
        foreach (GameObject g in ObjectPool) {
            g.SetActive(false);
        }

        if (!StartInvisible) {
            // With StartInvisible the whole pool stays inactive until the first Trigger.
            Trigger();
        }
	}

    public void Trigger() {
        GameObject nextActive = null;
        if (Randomized) {
            List<GameObject> possibilities = new List<GameObject>();
            foreach (GameObject g in ObjectPool) {
                if (g == currentActive) {
                    continue;
                }else {
                    if (IsAllowed(g)) {
                        possibilities.Add(g);
                    }
                }
            }
            if (possibilities.Count > 0) {
                nextActive = possibilities[UnityEngine.Random.Range(0, possibilities.Count)];
            }
        }else {
            // With no current object IndexOf gives -1, so the search starts at index 0; with pool
            // [A, B, C] and B active, it checks C, then A.
            int index = ObjectPool.IndexOf(currentActive) + 1;
            for (int i = 0; i < ObjectPool.Count; i++) {
                GameObject g = ObjectPool[(i+index)%ObjectPool.Count];
                if (g == currentActive) {
                    continue;
                } else {
                    if (IsAllowed(g)) {
                        nextActive = g;
                        break;
                    }
                }
            }
        }

        // If nothing else is allowed, the current object stays active and ActiveKey keeps its
        // value.
        if (nextActive != null) {
            if (currentActive != null) {
                currentActive.SetActive(false);
            }

            currentActive = nextActive;

            currentActive.SetActive(true);

            SwappableObject so = currentActive.GetComponent<SwappableObject>();
            if (so == null) {
                ActiveKey = string.Empty;
            } else {
                ActiveKey = so.Key;
            }
        }
    }

    bool IsAllowed(GameObject o) {
        if (!Keyed) {
            return true;
        }

        if (AllowedKeys.Count == 0) {
            return false;
        }

        // A "*" key allows every object; an object without SwappableObject passes only if
        // AllowedKeys holds string.Empty.
        if (AllowedKeys.Contains("*")) {
            return true;
        }

        SwappableObject so = o.GetComponent<SwappableObject>();
        if (so == null) {
            return AllowedKeys.Contains(string.Empty);
        } else {
            return AllowedKeys.Contains(so.Key);
        }
    }

    void Update() {
        // Several key edits in one frame raise a single event here.
        if (keysChanged) {
            if (OnKeysChanged != null) {
                OnKeysChanged(this);
            }
            keysChanged = false;
        }
    }
}
