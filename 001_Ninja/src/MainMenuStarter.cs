/*
 * Tells the window manager to open "MainMenuWindow" in group "Game" and passes the game controller
 * and optional score result into the created MainMenuView.
 */
using Engine.Source.Commons.Components;
using Engine.Source.Components.Gui;

public class MainMenuStarter : IWindowStarter
{
    Ninja.Game gameController;
    ScoreCalculate scoreCalculate;

    /// <summary>
    /// Leaves both values null for the view.
    /// </summary>
    public MainMenuStarter()
    {
    }

    public MainMenuStarter(Ninja.Game gameController, ScoreCalculate scoreCalculate = null)
    {
        this.gameController = gameController;
        this.scoreCalculate = scoreCalculate;
    }

    public string GetGroup()
    {
        return "Game";
    }

    public string GetName()
    {
        return "MainMenuWindow";
    }
    
    public void SetupModels(ViewController viewController)
    {
        (viewController as MainMenuView).gameController = gameController;
        (viewController as MainMenuView).scoreCalculate = scoreCalculate;
    }
}
