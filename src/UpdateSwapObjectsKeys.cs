/*
 * Applies a comma-separated key list to the SwapObjects on the target, or on the target and all
 * its children, by replacing, adding or removing keys.
 */
using System;
using System.Collections.Generic;

using HutongGames.PlayMaker;
using UnityEngine;

[ActionCategory(ActionCategory.Object)]
[HutongGames.PlayMaker.Tooltip("Updates the keys of a swap objects target")]
public class UpdateSwapObjectsKeys : FsmStateAction
{
    public enum Mode
    {
        Set,
        Add,
        Remove
    }
    [CheckForComponent(typeof(SwapObjects))]
    [RequiredField]
    public FsmOwnerDefault gameObject;
    public FsmBool DoForAllChildren;
    public Mode mode;
    public FsmString CommaSeparatedKeys;

    public override void Reset()
    {
        gameObject = null;
        mode = Mode.Set;
        CommaSeparatedKeys = null;
    }

   
    public override void OnEnter()
    {
        // Returns without calling Finish when there are no keys or no target.
        if (CommaSeparatedKeys.Value == null)
            return;
        UnityEngine.GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
        if (go == null)
            return;
        if (DoForAllChildren.Value)
        {
            // GetComponentsInChildren also includes the target's own SwapObjects.
            IEnumerable<SwapObjects> fbs = go.GetComponentsInChildren<SwapObjects>();
            foreach (SwapObjects fb in fbs)
            {
                DoSetKeys(fb);
            }
        }
        else
        {
            SwapObjects fb = go.GetComponent<SwapObjects>();
            if (fb != null)
            {
                DoSetKeys(fb);
            }
        }

        Finish();
    }

    private void DoSetKeys(SwapObjects so)
    {
        // Set clears first, so a list with no usable keys leaves no keys at all.
        if(mode == Mode.Set)
        {
            so.ClearKeys();
        }

        // Example: " a, b,,c " splits into " a", " b" and "c " after the empty entry is dropped,
        // and trimming gives a, b and c; a part made only of spaces is skipped below.
        string[] splitted = CommaSeparatedKeys.Value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string s in splitted)
        {
            string trimmed = s.Trim();
            if (trimmed.Length == 0)
                continue;
            if (mode == Mode.Add || mode == Mode.Set)
                so.AddKey(trimmed);
            if (mode == Mode.Remove)
                so.RemoveKey(trimmed);
        }
    }
}
