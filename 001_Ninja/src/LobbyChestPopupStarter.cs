/// <summary>
/// Names the "LobbyChestPopup" window in the "Game" group and sets up no models.
/// </summary>
public class LobbyChestPopupStarter : IWindowStarter
{
	public string GetGroup()
	{
		return "Game";
	}

	public string GetName()
	{
		return "LobbyChestPopup";
	}

	public void SetupModels(ViewController viewController)
	{
		
	}
}
