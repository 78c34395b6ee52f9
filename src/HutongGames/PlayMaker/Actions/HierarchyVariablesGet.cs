/*
 * Four actions copy a hierarchy variable into an FSM variable; they differ only in the type used
 * for the lookup, which also picks the per-type table.
 */
using System;
namespace HutongGames.PlayMaker.Actions
{
	[Tooltip ("Get the value of a Bool Variable from hierarchy.")]
	[ActionCategory (ActionCategory.Variable)]
	public class GetHierarchyBool : HierarchyVariableBaseAction
	{
		[UIHint (UIHint.Variable)]
		[RequiredField]
		public FsmBool Store;

		[RequiredField]
		public FsmBool Default;

		public override void DoVariableAction ()
		{
			if (DoFetchHierachy()) {
				// When no HierarchyVariables is found, Store keeps its old value; when one is
				// found but the name was never set as a bool, Store receives Default.
				Store.Value = hv.GetVal<bool> (Name.Value, Default.Value);
			}
		}
	}
	[Tooltip ("Get the value of a Float Variable from hierarchy.")]
	[ActionCategory (ActionCategory.Variable)]
	public class GetHierarchyFloat : HierarchyVariableBaseAction
	{
		[UIHint (UIHint.Variable)]
		[RequiredField]
		public FsmFloat Store;
		[RequiredField]
		public FsmFloat Default;

		public override void DoVariableAction ()
		{
			if (DoFetchHierachy()) {
				// Only values written as float are found here: after SetHierarchyInt writes
				// "score" as 5, this returns Default for "score".
				Store.Value = hv.GetVal<float> (Name.Value, Default.Value);
			}
		}
	}
	[Tooltip ("Get the value of a Int Variable from hierarchy.")]
	[ActionCategory (ActionCategory.Variable)]
	public class GetHierarchyInt : HierarchyVariableBaseAction
	{
		[UIHint (UIHint.Variable)]
		[RequiredField]
		public FsmInt Store;
		[RequiredField]
		public FsmInt Default;

		public override void DoVariableAction ()
		{
			if (DoFetchHierachy()) {
				// With EveryFrame set, this read repeats on each update, so Store follows later
				// writes to the same name.
				Store.Value = hv.GetVal<int> (Name.Value, Default.Value);
			}
		}
	}
	[Tooltip ("Get the value of a String Variable from hierarchy.")]
	[ActionCategory (ActionCategory.Variable)]
	public class GetHierarchyString : HierarchyVariableBaseAction
	{
		[UIHint (UIHint.Variable)]
		[RequiredField]
		public FsmString Store;

		[RequiredField]
		public FsmString Default;

		public override void DoVariableAction ()
		{
			if (DoFetchHierachy()) {
				// A string set to null is stored and returned as null rather than replaced by
				// Default, because the name exists.
				Store.Value = hv.GetVal<string> (Name.Value, Default.Value);
			}
		}
	}

}
