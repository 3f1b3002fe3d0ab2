/// <summary>
/// Class FailNetworkStarter.
/// </summary>
public class FailNetworkStarter : IWindowStarter
{
	private Ninja.Game gameController;

	public FailNetworkStarter (Ninja.Game gameController)
	{
		this.gameController = gameController;
	}

	#region IWindowStarter implementation

	public string GetGroup ()
	{
		return "Net";
	}

	public string GetName ()
	{
		return "FailNetwork";
	}

	/// <summary>
	/// Hands the game controller to the view. The cast expects a FailNetworkView; any other view
	/// type makes it null and the assignment throws.
	/// </summary>
	public void SetupModels (ViewController viewController)
	{
		(viewController as FailNetworkView).gameController = gameController;
	}

	#endregion
}
