/*
 * Tells the windows manager to build the "TutorialDraggingHandWindow" view from the "Tutorial"
 * group. Once the view exists, it hands that view the stored options.
 */
using System;

public class TutorialDraggingHandStarter : IWindowStarter
{
    public TutorialDraggingHandStarter(TutorialDraggingHand.Options options)
    {
        this.options = options;
    }

    public string GetGroup()
    {
        return "Tutorial";
    }

    public string GetName()
    {
        return "TutorialDraggingHandWindow";
    }

    public void SetupModels(ViewController viewController)
    {
        try
        {
            // If the created view is some other type, the cast fails and the error is logged, so
            // the view is left without options.
            TutorialDraggingHandWindow tutorialDraggingHandWindow = (TutorialDraggingHandWindow)viewController;
            tutorialDraggingHandWindow.Options = this.options;
        }
        catch (InvalidCastException ex)
        {
            UnityEngine.Debug.Log(ex.Message);
            UnityEngine.Debug.LogError("You choose not right window. Please, take a Tutorial window!");
        }
    }
    private TutorialDraggingHand.Options options;
}
