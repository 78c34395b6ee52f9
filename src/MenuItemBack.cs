/*
 * An always-selectable entry that returns to the previous menu through the current MenuController.
 * Its label is "Back" unless other text is given.
 */
using UnityEngine;

public class MenuItemBack : MenuItemBase
{
	private string text;

	public MenuItemBack()
	{
		text = "Back";
	}
	public MenuItemBack(string text)
	{
		this.text = text;
	}

	public override bool Selectable
	{
		get { return true; }
	}

	public override void OnSelect()
	{
		MenuController.Current.GoBack();
	}

	public override void OnMove(int delta)
	{
	}

	public override string GenerateText()
	{
		return text;
	}
}
