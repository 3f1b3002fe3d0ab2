/*
 * Names the WaitNetwork window in the Net group; SetupModels passes no data to the view.
 */
using UnityEngine;

public class WaitNetworkStarter : IWindowStarter
{
    #region IWindowStarter implementation

    public WaitNetworkStarter()
    {
    }

    public string GetGroup()
    {
        return "Net";
    }

    public string GetName()
    {
        return "WaitNetwork";
    }

    public void SetupModels(ViewController viewController)
    {

    }
    #endregion
}
