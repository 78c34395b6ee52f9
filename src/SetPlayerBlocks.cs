/*
 * Sets or clears the player's static movement permissions for walk, fall, turn, jump and aim, with
 * one BlockType per ability, then finishes.
 */
using HutongGames.PlayMaker;

[ActionCategory(ActionCategory.Character)]
	public class SetPlayerBlocks : FsmStateAction
	{
	public enum BlockType
	{
		/// <summary>
		/// Keeps the permission's current value.
		/// </summary>
		Leave,
		Block,
		Unblock
	}
		public BlockType Walk;
		public BlockType Fall;
		public BlockType Turn;
		public BlockType Jump;
		public BlockType Aim;
	public override void Reset ()
	{
		Walk = BlockType.Leave;
		Fall = BlockType.Leave;
		Turn = BlockType.Leave;
		Jump = BlockType.Leave;
		Aim = BlockType.Leave;
	}
		public override void OnEnter ()
		{
		// Block writes false and Unblock writes true; each field holds one value, so at most one
		// of its two checks applies and the order of the checks does not matter.
		if (Walk == BlockType.Block)
			PlayerControl.CanWalk = false;
		if (Fall == BlockType.Block)
			PlayerControl.CanFall = false;
		if (Turn == BlockType.Block)
			PlayerControl.CanTurn = false;
		if (Jump == BlockType.Block)
			PlayerControl.CanJump = false;
		if (Aim == BlockType.Block)
			PlayerControl.CanAim = false;
		if (Walk == BlockType.Unblock)
			PlayerControl.CanWalk = true;
		if (Fall == BlockType.Unblock)
			PlayerControl.CanFall = true;
		if (Turn == BlockType.Unblock)
			PlayerControl.CanTurn = true;
		if (Jump == BlockType.Unblock)
			PlayerControl.CanJump = true;
		if (Aim == BlockType.Unblock)
			PlayerControl.CanAim = true;
			// Finishes at once; the permissions stay as set after the state exits.
			Finish ();
		}
	}
