/// <summary>
/// A menu entry that opens the menu named TargetMenu through the current MenuController. It is
/// selectable only while MenuData has a menu of that name.
/// </summary>
public class MenuItemSubmenu : MenuItemBase
{
	string Text;
	string TargetMenu;
	string Desc;

	public MenuItemSubmenu(string Text, string TargetMenu, string Desc = "")
	{
		this.Text = Text;
		this.TargetMenu = TargetMenu;
		this.Desc = Desc;
	}

	public override bool Selectable
	{
		get { return MenuData.HasMenu(TargetMenu); }
	}

	public override void OnSelect()
	{
		MenuController.Current.OpenMenu(TargetMenu);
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
