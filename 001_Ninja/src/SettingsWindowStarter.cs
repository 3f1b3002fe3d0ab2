/// <summary>
/// Opens "SettingsWindow" in group "Game" and needs no model setup.
/// </summary>
public class SettingsWindowStarter : IWindowStarter
{
	public string GetGroup()
	{
		return "Game";
	}

	public string GetName()
	{
		return "SettingsWindow";
	}

	public void SetupModels(ViewController viewController)
	{
	}
}
