/*
 * Runs an action's hierarchy lookup in Start, then removes itself.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;

public class HierarchyFixedUpdateFetchDelay : MonoBehaviour
{
	public HierarchyVariableBaseAction callback;
	
	void Start()
	{
		if (callback != null)
			callback.DoFetchHierachy ();
		Destroy (this);
	}
}
