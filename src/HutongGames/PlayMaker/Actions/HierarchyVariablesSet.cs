/*
 * Four actions write an FSM value into the named hierarchy variable of the matching type, adding
 * the entry or overwriting it.
 */
using System;
namespace HutongGames.PlayMaker.Actions
{
	[Tooltip ("Set the value of a Bool Variable from hierarchy.")]
	[ActionCategory (ActionCategory.Variable)]
	public class SetHierarchyBool : HierarchyVariableBaseAction
	{
		[RequiredField]
		public FsmBool Value;

		public override void DoVariableAction ()
		{
			if (DoFetchHierachy()) {
				// Writing a bool leaves any int, float or string of the same name untouched,
				// because each type has its own table.
				hv.SetVal<bool>(Name.Value, Value.Value);
			}
		}
	}
	[Tooltip ("Set the value of a Float Variable from hierarchy.")]
	[ActionCategory (ActionCategory.Variable)]
	public class SetHierarchyFloat : HierarchyVariableBaseAction
	{
		[RequiredField]
		public FsmFloat Value;
		
		public override void DoVariableAction ()
		{
			if (DoFetchHierachy()) {
				// A float written here is not visible to GetHierarchyInt under the same name.
				hv.SetVal<float>(Name.Value, Value.Value);
			}
		}
	}
	[Tooltip ("Set the value of a Int Variable from hierarchy.")]
	[ActionCategory (ActionCategory.Variable)]
	public class SetHierarchyInt : HierarchyVariableBaseAction
	{
		[RequiredField]
		public FsmInt Value;
		
		public override void DoVariableAction ()
		{
			if (DoFetchHierachy()) {
				// If no HierarchyVariables is found, nothing is written and no error is raised
				// beyond the warning from the lookup.
				hv.SetVal<int>(Name.Value, Value.Value);
			}
		}
	}
	
	[Tooltip ("Set the value of a String Variable from hierarchy.")]
	[ActionCategory (ActionCategory.Variable)]
	public class SetHierarchyString : HierarchyVariableBaseAction
	{
		
		
		[RequiredField]
		public FsmString Value;
		
		public override void DoVariableAction ()
		{
			if (DoFetchHierachy()) {
				// With EveryFrame set, the value is written again on each update.
				hv.SetVal<string>(Name.Value, Value.Value);
			}
		}
	}
	
	
}
