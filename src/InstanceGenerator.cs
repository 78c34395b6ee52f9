/*
 * Spawns bursts of BurstCount copies of obj: once in Awake if asked, then every Interval seconds,
 * and on each Trigger. MaxBursts counts the bursts left across all three sources, with -1 meaning
 * no limit.
 */
using UnityEngine;
using System.Collections;

public class InstanceGenerator : MonoBehaviour, IEventTarget {

    public GameObject obj;
    public GameObject parent;
    public bool SetLocalPosition;
    public Vector3 LocalPosition;

    public bool ImmediateFirstBurst;

    public float Interval;
    public bool RandomInterval;
    public float MaxInterval;

    public int BurstCount = 1;
    public int MaxBursts = -1;

    [HideInInspector]
    public bool BurstsEnabled = true;

    void Awake() {
        if (ImmediateFirstBurst) {
            InstantiateBurst();
        }
    }
    IEnumerator Start() {
        if (Interval > 0) {
            // With a positive limit the loop ends once the count hits zero; while BurstsEnabled is
            // false the timer keeps ticking but skips spawning.
            while (MaxBursts > 0 || MaxBursts == -1) {
                yield return new WaitForSeconds(Interval);
                if (BurstsEnabled) {
                    InstantiateBurst();
                }
            }
        }else {
            yield return new WaitForEndOfFrame();
        }
    }

    public void InstantiateBurst() {
        if (MaxBursts == 0) {
            return;
        }
        if (MaxBursts != -1) {
            MaxBursts--;
        }
        for (int i = 0; i < BurstCount; i++) {

            GameObject o = Instantiate(obj) as GameObject;
            if (parent) {
                o.transform.parent = parent.transform;
            }
            // LocalPosition is relative to the parent when one is set, otherwise to this generator
            // converted to world space; for example, (0,1,0) spawns one unit along its local up.
            if (SetLocalPosition) {
                if (parent) {
                    o.transform.localPosition = LocalPosition;
                }else {
                    o.transform.position = transform.TransformPoint(LocalPosition);
                }
            }
        }
    }

    public void Trigger() {
        InstantiateBurst();
    }
}
