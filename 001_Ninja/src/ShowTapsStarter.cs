/*
 * Names the tap-hint window in the Game group and hands the running game controller to its view;
 * SetupModels assumes that view is a ShowTapsView.
 */
using UnityEngine;

public class ShowTapsStarter : IWindowStarter
{
	#region Variables 

    protected Ninja.Game gameController;

	#endregion

    public ShowTapsStarter(Ninja.Game gameController)
    {
        this.gameController = gameController;
    }

    #region IWindowStarter implementation
    public string GetGroup()
	{
		return "Game";
	}

	public string GetName()
	{
		return "ShowTapsWindow";
	}

	public void SetupModels(ViewController viewController)
	{
        (viewController as ShowTapsView).gameController = gameController;
    }
    #endregion
}
