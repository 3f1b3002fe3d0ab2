/*
 * Names the PVPUnlock window in the Tutorial group for window creation; SetupModels passes no data
 * to the view.
 */
using UnityEngine;

public class PVPUnlockStarter : IWindowStarter
{
    #region Variables
    #endregion
    #region IWindowStarter implementation
    public PVPUnlockStarter()
    {
    }

    public string GetGroup()
    {
        return "Tutorial";
    }

    public string GetName()
    {
        return "PVPUnlock";
    }

    public void SetupModels(ViewController viewController)
    {

    }
    #endregion
}
