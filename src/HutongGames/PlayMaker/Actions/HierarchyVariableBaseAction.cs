/*
 * Base for actions that read or write values on the nearest HierarchyVariables found on the target
 * or its parents. Subclasses put their work in DoVariableAction and call DoFetchHierachy first,
 * which keeps the found component unless DontCacheHierarchy is set. The lookup can also run in
 * Awake, or later in Start through a helper component.
 */
namespace HutongGames.PlayMaker.Actions
{
	public abstract class HierarchyVariableBaseAction : FsmStateAction
	{
		[RequiredField]
		public FsmOwnerDefault gameObject;
		[RequiredField]
		public FsmString Name;
		public FsmBool FetchHierarchyOnAwake;
		public FsmBool FetchHierarchyOnStart;
		public FsmBool DontCacheHierarchy;

		protected HierarchyVariables hv;

		public override void Awake ()
		{
			if (FetchHierarchyOnAwake.Value && UnityEngine.Application.isPlaying) {
				DoFetchHierachy ();
			}
			if (FetchHierarchyOnStart.Value && UnityEngine.Application.isPlaying) {
				// The helper component calls back into DoFetchHierachy from its own Start and then
				// removes itself.
				Owner.AddComponent<HierarchyFixedUpdateFetchDelay> ().callback = this;
			}
		}

		public bool EveryFrame;

		public override void OnEnter()
		{
			DoVariableAction ();
			
			if (!EveryFrame)
				Finish();
		}
		public override void OnUpdate()
		{	
			DoVariableAction ();
		}

		public abstract void DoVariableAction();

		
		public bool DoFetchHierachy()
		{

			// Clearing the cached component forces a new search on every call.
			if (DontCacheHierarchy.Value) {
				hv = null;
			}
			if (hv != null) return true;
			var o = Fsm.GetOwnerDefaultTarget (gameObject);
			// Returns false when no component is found, and each subclass then skips its read or
			// write.
			if (o == null) return false;

			hv = o.GetComponentInParent<HierarchyVariables> ();
			if (hv == null) {
				LogWarning ("HierarchyVariables not found.");
				return false;
			}
			return true;
		}
	}
}
