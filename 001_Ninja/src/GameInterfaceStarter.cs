/// <summary>
/// Class GameInterfaceStarter.
/// </summary>
public class GameInterfaceStarter : IWindowStarter
{
	protected Ninja.Game gameController;

	public GameInterfaceStarter (Ninja.Game gameController)
	{
		this.gameController = gameController;
	}

	#region IWindowStarter implementation

	public string GetGroup ()
	{
		return "Game";
	}

	public string GetName ()
	{
		return "GameInterfaceWindow";
	}

	/// <summary>
	/// Gives the created GameInterfaceView this starter's game controller. Any other view type
	/// makes the cast null and the assignment throws.
	/// </summary>
	public void SetupModels (ViewController viewController)
	{
		(viewController as GameInterfaceView).gameController = gameController;
	}

	#endregion
}
