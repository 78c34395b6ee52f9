// Stand-in for the Exploder plug-in's ExploderObject; no fragments: objects tagged "Exploder" in Radius are switched off on its next Update.
using System.Collections.Generic;
using UnityEngine;

public class ExploderObject : MonoBehaviour
{
    public const string Tag = "Exploder";
    public float Radius;
    readonly List<GameObject> pending = new List<GameObject>();

    public void Explode()
    {
        foreach (GameObject go in GameObject.FindGameObjectsWithTag(Tag))
        {
            if (Vector3.Distance(go.transform.position, transform.position) <= Radius && !pending.Contains(go)) pending.Add(go);
        }
    }

    void Update()
    {
        foreach (GameObject go in pending)
        {
            if (go != null) go.SetActive(false);
        }
        pending.Clear();
    }
}
