/*
 * Supplies the group "Tutorial" and the name "TutorialMessageWindow" for window creation, then
 * hands the stored Options to the created view. If the view is a different type, the cast fails
 * and errors are logged instead.
 */
using System;
using UnityEngine;

public class TutorialMessageStarter : IWindowStarter
{
    TutorialMessage.Options options;

    public TutorialMessageStarter(TutorialMessage.Options options)
    {
        this.options = options;
    }

    public string GetGroup()
    {
        return "Tutorial";
    }

    public string GetName()
    {
        return "TutorialMessageWindow";
    }

    public void SetupModels(ViewController viewController)
    {
        try
        {
            TutorialMessageWindow messageWindow = (TutorialMessageWindow)viewController;
            messageWindow.Options = options;
        }
        catch (InvalidCastException e)
        {
            Debug.Log(e.Message);
            Debug.LogError("You choose not right window. Please, take a Tutorial window!");
        }
    }
}
