/*
 * Deactivates, destroys, or deactivates the children of its GameObject at a moment picked by when.
 * Awake handles the immediate case. The Start coroutine waits out fixed updates, frames or seconds
 * before acting. The two trigger modes do nothing until Trigger is called, which can wait time
 * seconds first.
 */
using UnityEngine;
using System.Collections;

public class AutoDispose : MonoBehaviour, IEventTarget {

    public enum When {
        OnAwake,
        OnStart,
        AfterFixedUpdates,
        AfterFrames,
        AfterSeconds,
        AfterEventTrigger,
        AfterSecondsAfterEventTrigger
    }

    public enum Action {
        Deactivate,
        Destroy,
        DeactivateChildren
    }

    public When when;
    public Action action;
    /// <summary>
    /// Seconds for the timed modes; for the fixed-update and frame modes it is a count truncated
    /// toward zero, so 2.9 waits twice.
    /// </summary>
    public float time;

    void Awake() {
        if (when == When.OnAwake) {
            DoAction();
        }
    }

    IEnumerator Start() {
        bool doAction = true;
        switch (when) {
            case When.OnStart:
                break;

            case When.AfterFixedUpdates:
                for (int i = 0; i < (int)time; i++) {
                    yield return new WaitForFixedUpdate();
                }
                break;

            case When.AfterFrames:
                for (int i = 0; i < (int)time; i++) {
                    yield return new WaitForEndOfFrame();
                }
                break;

            case When.AfterSeconds:
                yield return new WaitForSeconds(time);
                break;

            // Trigger modes wait for Trigger; OnAwake also falls to default here, so the action
            // already done in Awake is not repeated at Start.
            case When.AfterEventTrigger:
            case When.AfterSecondsAfterEventTrigger:
            default:
                doAction = false;
                break;

        }

        if (doAction) {
            DoAction();
        }
    }

    void DoAction() {
        switch (action) {
            case Action.Deactivate:
                this.gameObject.SetActive(false);
                break;
            case Action.DeactivateChildren:
                // Only direct children are switched off; the object itself stays active.
                for (int i = 0; i < transform.childCount; i++) {
                    transform.GetChild(i).gameObject.SetActive(false);
                }
                break;
            case Action.Destroy:
                Destroy(this.gameObject);
                break;
        }
    }

    public void Trigger() {
        switch (when) {
            case When.AfterEventTrigger:
                DoAction();
                break;
            case When.AfterSecondsAfterEventTrigger:
                StartCoroutine(DoActionAfterSeconds());
                break;
            default:
                // Any other mode only warns and leaves the object as it is.
                Debug.LogWarning("AutoDispose Triggered, but mode not set to EventTrigger");
                break;
        }
    }

    IEnumerator DoActionAfterSeconds() {
        yield return new WaitForSeconds(time);
        DoAction();
    }
}
