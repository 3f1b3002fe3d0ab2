/// <summary>
/// Class ExitGameStarter.
/// </summary>
public class ExitGameStarter : IWindowStarter
{
	#region IWindowStarter implementation

	public string GetGroup ()
	{
		return "Game";
	}

	public string GetName ()
	{
		return "ExitGameWindow";
	}

	/// <summary>
	/// Needs no setup: the exit view pauses game time in Init and resumes it when destroyed.
	/// </summary>
	public void SetupModels (ViewController viewController)
	{
		
	}

	#endregion
}
