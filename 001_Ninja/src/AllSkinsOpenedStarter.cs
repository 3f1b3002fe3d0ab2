/// <summary>
/// Window starter that names the AllSkinsOpenedWindow in the Game group and sets up no models.
/// </summary>
public class AllSkinsOpenedStarter : IWindowStarter
{
    public string GetGroup()
    {
        return "Game";
    }

    public string GetName()
    {
        return "AllSkinsOpenedWindow";
    }

    public void SetupModels(ViewController viewController)
    {
    }
}
