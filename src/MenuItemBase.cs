/// <summary>
/// Contract for menu entries: selectability, select and move handling, text, optional description.
/// </summary>
public abstract class MenuItemBase
{
	public abstract bool Selectable { get; }
	public abstract void OnSelect();
	public abstract void OnMove(int delta);
	public abstract string GenerateText();
	public virtual string GenerateDescription()
	{
		return string.Empty;
	}
}
