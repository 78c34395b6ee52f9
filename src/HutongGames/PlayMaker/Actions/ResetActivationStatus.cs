/*
 * Restores the recorded active state of each GameObject in a dictionary carried by a wrapped
 * object, then empties the dictionary so a later run has nothing left to restore.
 */
using System;
using System.Collections.Generic;
namespace HutongGames.PlayMaker.Actions
{
	[Tooltip ("Resets activation status for objects that were registered in the list")]
	[ActionCategory (ActionCategory.GameObject)]
	public class ResetActivationStatus : FsmStateAction
	{
		[RequiredField]
		[UIHint (UIHint.Variable)]
		public FsmObject RegisterToResetList;
		
		public override void OnEnter ()
		{
			if (RegisterToResetList.Value != null) {
				// Each key is an object and each value is the active flag it gets back.
				Dictionary<UnityEngine.GameObject, bool> dict = (RegisterToResetList.Value as UnityObjectWrapper).obj as Dictionary<UnityEngine.GameObject, bool>;
				UnityEngine.Debug.Log ("Dict keys: " + dict.Count);
				foreach (KeyValuePair<UnityEngine.GameObject, bool> pair in dict) {
					pair.Key.SetActive (pair.Value);
				}
				// Cleared after the loop, because changing a dictionary while enumerating it
				// throws.
				dict.Clear ();
			}
			Finish ();
		}
	}
}
