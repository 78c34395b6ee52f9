/*
 * Computes the mean world position of a set of transforms and writes it to Result. It runs once on
 * entering the state, or on every update when EveryFrame is set. When FetchChildren is on, the
 * array is rebuilt on each entry from Parent's direct children, replacing any list set in the
 * inspector.
 */
using UnityEngine;
using HutongGames.PlayMaker;

[ActionCategory(ActionCategory.Vector3), HutongGames.PlayMaker.Tooltip("Calculates average position of the objects")]
public class AveragePosition : FsmStateAction
{
    [UIHint(UIHint.Variable)] public FsmVector3 Result;
    public bool EveryFrame;
    public FsmGameObject Parent;
    public Transform[] objects;
    public bool FetchChildren = true;

    public override void OnEnter()
    {
        if (FetchChildren)
        {
            // Parent must hold a GameObject here. Only direct children are collected, not
            // grandchildren.
            var o = Parent.Value.transform;
            objects = new Transform[o.childCount];
            for(int i = 0; i < objects.Length; i++)
                objects[i] = o.GetChild(i);
        }

        if (!EveryFrame)
        {
            Result.Value = Calculate();
            Finish();
        }
    }

    public override void OnUpdate()
    {
        Result.Value = Calculate();
    }

    private Vector3 Calculate()
    {
        var result = Vector3.zero;
        var initialized = 0;
        // Null entries are skipped and only the non-null transforms are counted toward the
        // divisor; with none, the result is zero.
        foreach (var o in objects)
        {
            if (o != null)
            {
                result += o.position;
                initialized++;
            }
        }

        // For example, children at (0,0,0) and (2,4,0) sum to (2,4,0), and dividing by 2 gives
        // (1,2,0).
        return initialized > 0 ? result / initialized : result;
    }

}
