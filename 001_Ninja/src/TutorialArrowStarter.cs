/*
 * Carries the settings for one tutorial arrow window. The constructor packs its arguments into an
 * ArrowInfoContainer. GetGroup and GetName return the "Tutorial" group and window name, and
 * SetupModels hands the container to the created view controller.
 */
using UnityEngine;
using ModestTree.Zenject;

public class TutorialArrowStarter : IWindowStarter {

    TutorialArrowWindow.ArrowInfoContainer proxy;

    public TutorialArrowStarter(GameObject go, TutorialArrow.TypeOfDirection direction, string messageId,  int messageMaxWidth, bool useArrow, bool nonBlocking, bool useDarkHole,
                                float tweenTime = 0, float tweenDistanceInPix = 0, float holeSizeCoeff = 1.4f)
    {
        // The container takes tweenTime and tweenDistanceInPix before the three flags, unlike this
        // constructor's order.
        proxy = new TutorialArrowWindow.ArrowInfoContainer(go, direction, messageId, messageMaxWidth, tweenTime, tweenDistanceInPix, useArrow, nonBlocking, useDarkHole, holeSizeCoeff); 
    }

    #region IWindowStarter implementation

    public string GetGroup()
    {
        return "Tutorial";
    }

    public string GetName()
    {
        return "TutorialArrowWindow";
    }

    public void SetupModels(ViewController viewController)
    {
        try
        {
            // If the controller is not a TutorialArrowWindow, the cast throws and is logged
            // instead of rethrown. The window then never receives its container.
            TutorialArrowWindow window = (TutorialArrowWindow)viewController;
            window.ArrowProxy = proxy;
        }

        catch (System.InvalidCastException ex)
        {
            Debug.Log(ex.Message);
            Debug.LogError("You choose not right window. Please, take a Tutorial window!");
        }
    }
    #endregion
}
