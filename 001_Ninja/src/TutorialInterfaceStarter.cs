/*
 * Names the "TutorialInterfaceWindow" view in the "Tutorial" group. SetupModels passes no data and
 * only checks the view's type.
 */
using System;

public class TutorialInterfaceStarter : IWindowStarter
{
    public string GetGroup()
    {
        return "Tutorial";
    }

    public string GetName()
    {
        return "TutorialInterfaceWindow";
    }

    public void SetupModels(ViewController viewController)
    {
        try
        {
            // A mismatched view is logged rather than thrown, so window creation goes on.
            TutorialInterfaceWindow tutorialInterfaceWindow = (TutorialInterfaceWindow)viewController;
        }
        catch (InvalidCastException ex)
        {
            UnityEngine.Debug.Log(ex.Message);
            UnityEngine.Debug.LogError("You choose not right window. Please, take a Tutorial window!");
        }
    }
}
