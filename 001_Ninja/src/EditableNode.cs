/// <summary>
/// Holds two flags, selected and opened, that other code sets directly.
/// </summary>
public class EditableNode
{
	public bool	selected;
	public bool	opened;
}
