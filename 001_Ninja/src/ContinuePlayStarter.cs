/// <summary>
/// Class ContinuePlayStarter.
/// </summary>
public class ContinuePlayStarter : IWindowStarter
{
	#region IWindowStarter implementation

	public string GetGroup ()
	{
		return "Game";
	}

	public string GetName ()
	{
		return "ContinuePlayWindow";
	}

	/// <summary>
	/// Needs no setup: the view reads the player's gold, the cost and ad availability itself in
	/// Init.
	/// </summary>
	public void SetupModels (ViewController viewController)
	{
		
	}

	#endregion
}
