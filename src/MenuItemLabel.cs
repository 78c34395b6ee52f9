/// <summary>
/// A non-selectable menu entry whose text is wrapped in color and italic tags; select and move do
/// nothing.
/// </summary>
public class MenuItemLabel : MenuItemBase
{
	string Text;
	string Desc;

	public MenuItemLabel(string Text)
	{
		this.Text = "<color=#0005><i>" + Text + "</i></color>";
	}

	public override bool Selectable
	{
		get { return false; }
	}

	public override void OnSelect()
	{
	}

	public override void OnMove(int delta)
	{
	}

	public override string GenerateText()
	{
		return Text;
	}
}
