/*
 * A menu entry whose label, description, selectability and select action are all delegates. Each
 * delegate is evaluated every time it is asked for, so text such as an on/off state follows the
 * current settings. Moves are ignored.
 */
using System;

public class MenuItemFunction : MenuItemBase
{
	private Func<string> funcText;
	private Func<string> funcDesc;
	private Func<bool> funcSelectable;
	private Action funcSelect;

	public MenuItemFunction(Func<string> funcText, Func<string> funcDesc, Action funcSelect, Func<bool> funcSelectable)
	{
		this.funcText = funcText;
		this.funcDesc = funcDesc;
		this.funcSelect = funcSelect;
		this.funcSelectable = funcSelectable;
	}

	public override bool Selectable
	{
		get { return funcSelectable(); }
	}

	public override void OnSelect()
	{
		funcSelect();
	}

	public override void OnMove(int delta)
	{
	}

	public override string GenerateText()
	{
		return funcText();
	}

	public override string GenerateDescription()
	{
		return funcDesc();
	}
}
