/// <summary>
/// Class FailTapStarter.
/// </summary>
public class FailTapStarter : IWindowStarter
{
	protected Ninja.Game gameController;

	public FailTapStarter (Ninja.Game gameController)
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
		return "FailTapWindow";
	}

	/// <summary>
	/// Passes the game controller to the FailTapView. The view's Init dereferences it, so it must
	/// be set before Init runs.
	/// </summary>
	public void SetupModels (ViewController viewController)
	{
		(viewController as FailTapView).gameController = gameController;
	}

	#endregion
}
