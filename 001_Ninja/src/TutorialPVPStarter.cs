/*
 * Names the TutorialPVP window in the Tutorial group; SetupModels passes no data to the view.
 */
using UnityEngine;

public class TutorialPVPStarter : IWindowStarter
{
    #region Variables
    #endregion
    #region IWindowStarter implementation
    public TutorialPVPStarter()
    {
    }

    public string GetGroup()
    {
        return "Tutorial";
    }

    public string GetName()
    {
        return "TutorialPVP";
    }

    public void SetupModels(ViewController viewController)
    {

    }
    #endregion
}
