using Engine.Source.Commons.Components;
using Engine.Source.Components.Gui;

/// <summary>
/// Opens the PvP lobby and passes it the game controller.
/// </summary>
public class LobbyStarter : IWindowStarter
{
    Ninja.Game gameController;

    public LobbyStarter(Ninja.Game gameController)
    {
        this.gameController = gameController;
    }

    public string GetGroup()
    {
        return "Game";
    }

    public string GetName()
    {
        return "LobbyWindow";
    }

    public void SetupModels(ViewController viewController)
    {
        (viewController as LobbyView).GameController = gameController;
    }
}
