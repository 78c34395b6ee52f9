/*
 * A menu entry with fixed text and description that hands its MenuAction to the current
 * MenuController when selected. It is always selectable and ignores moves.
 */
using System;
using UnityEngine;

public class MenuItemAction : MenuItemBase
{
	MenuController.MenuAction Action;
	string Text;
	string Desc;

	public MenuItemAction(string Text, MenuController.MenuAction Action, string Desc = "")
	{
		this.Text = Text;
		this.Action = Action;
		this.Desc = Desc;
	}

	public override bool Selectable
	{
		get { return true; }
	}

	public override void OnSelect()
	{
		MenuController.Current.Action(Action);
	}

	public override void OnMove(int delta)
	{
	}

	public override string GenerateText()
	{
		return Text;
	}

	public override string GenerateDescription()
	{
		return Desc;
	}
}
