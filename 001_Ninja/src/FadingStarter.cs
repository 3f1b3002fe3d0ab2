/// <summary>
/// Class FadingStarter.
/// </summary>
public class FadingStarter : IWindowStarter
{
	#region IWindowStarter implementation

	public string GetGroup ()
	{
		return "Game";
	}

	public string GetName ()
	{
		return "Fading";
	}

	/// <summary>
	/// No model is passed; the fading view closes itself one second after Init.
	/// </summary>
	public void SetupModels (ViewController viewController)
	{
		
	}

	#endregion
}
