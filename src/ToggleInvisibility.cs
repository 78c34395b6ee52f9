/*
 * Sets, clears or flips the Visible flag of the target's InvisibleModel, adding the component if
 * it is missing, and finishes in the same frame.
 */
using HutongGames.PlayMaker;

[ActionCategory(ActionCategory.Rendering)]
[Tooltip("Toggles visibility of the object - it\'s still rendered")]
public class ToggleInvisibility : FsmStateAction
{
	public enum Mode
	{
		Visible,
		Invisible,
		Toggle
	}

	public Mode mode;
	public FsmOwnerDefault gameObject;
	public FsmBool DisableColliders; 

	public override void Reset()
	{
		gameObject = null;
		// Reset leaves DisableColliders unchanged.
		this.mode = ToggleInvisibility.Mode.Toggle;
	}

	public override void OnEnter()
	{
		UnityEngine.GameObject ownerDefaultTarget = base.Fsm.GetOwnerDefaultTarget(this.gameObject);
		if (ownerDefaultTarget != null)
		{
			InvisibleModel model = ownerDefaultTarget.GetComponent<InvisibleModel>();
			if (model == null)
				model = ownerDefaultTarget.AddComponent<InvisibleModel>();
			// DisableColliders is copied on each run with a target, so the last action to run
			// decides it.
			model.DisableColliders = DisableColliders.Value;
			switch (this.mode)
			{
			case ToggleInvisibility.Mode.Visible:
				model.Visible = true;
				break;
			case ToggleInvisibility.Mode.Invisible:
				model.Visible = false;
				break;
			case ToggleInvisibility.Mode.Toggle:
				model.Visible = !model.Visible;
				break;
			}
		}
		base.Finish();
	}
}
