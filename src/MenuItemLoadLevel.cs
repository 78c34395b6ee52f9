/*
 * An always-selectable entry that asks the current MenuController to load LevelName with Param. In
 * generated level menus, LevelName is the last # target and Param is the text after @.
 */
using UnityEngine;

public class MenuItemLoadLevel : MenuItemBase
{
	string Text;
	string Desc;
	string LevelName;
	string Param;

	public MenuItemLoadLevel(string Text, string LevelName, string Param = "", string Desc = "")
	{
		this.Text = Text;
		this.LevelName = LevelName;
		this.Param = Param;
		this.Desc = Desc;
	}

	public override bool Selectable
	{
		get { return true; }
	}

	public override void OnSelect()
	{
		MenuController.Current.LoadLevel(LevelName, Param);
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
