/*
 * Changes the current player's health once: it assigns, adds or subtracts Amount directly, or
 * calls Hurt or Die, then finishes.
 */
using UnityEngine;

using HutongGames.PlayMaker;

[ActionCategory(ActionCategory.Character)]
public class SetPlayerHealth : FsmStateAction {

	public enum Mode
	{
		Set,
		Add,
		Sub,
		/// <summary>
		/// Hurt goes through PlayerInteraction.Hurt instead of writing Health.
		/// </summary>
		Hurt,
		Die
	}
	public Mode mode;
	public FsmFloat Amount;
	public override void OnEnter()
	{
		switch (mode)
		{
			case Mode.Set:
			PlayerInteraction.Current.Health = Amount.Value;
			break;
			case Mode.Add:
			PlayerInteraction.Current.Health += Amount.Value;
			break;
			case Mode.Sub:
			PlayerInteraction.Current.Health -= Amount.Value;
			break;
			case Mode.Hurt:
			PlayerInteraction.Current.Hurt(Amount.Value);
			break;
			case Mode.Die:
			// Amount is not used for Die.
			PlayerInteraction.Current.Die();
			break;
		}		
		Finish();
	}
}
