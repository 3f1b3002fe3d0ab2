/*
 * Base for screenshot cards. It spawns a card prefab under the game object, asks its
 * ScreenshotMaker to render once, and relays the maker's completion as OnMakeScreenshot.
 */
using UnityEngine;
using System;

public class ScreenshotInfo : MonoBehaviourEx
{
    public event Action OnMakeScreenshot;
    
    public ScreenshotMaker screenshotMaker;

    protected Ninja.Game gameController;

    public string Path
    {
        get { return screenshotMaker.Path; }
    }

    protected static GameObject InstantiatePrefab(Ninja.Game gameController, GameObject prefab)
    {
        GameObject obj = Instantiate<GameObject>(prefab);

        obj.transform.Reset(gameController.gameObject.transform);

        // The prefab's root must carry a ScreenshotInfo subclass, whose Init override runs here.
        ScreenshotInfo screenshotInfo = obj.GetComponent<ScreenshotInfo>();

        screenshotInfo.Init(gameController);
        
        return obj;
    }

    protected virtual void Init(Ninja.Game gameController)
    {
        this.gameController = gameController;
    }

    public void MakeScreenshot()
    {
        LayerHelper.SetLayerRecursive(gameObject, gameObject.layer);

        // Subscribing must come before activation, because activating the maker is what triggers
        // its capture.
        screenshotMaker.OnMakeScreenshot += ScreenshotMaker_OnMakeScreenshot;

        screenshotMaker.gameObject.SetActive(true);
    }

    void ScreenshotMaker_OnMakeScreenshot()
    {
        // Unsubscribing makes each MakeScreenshot call produce exactly one notification.
        screenshotMaker.OnMakeScreenshot -= ScreenshotMaker_OnMakeScreenshot;

        if (OnMakeScreenshot != null)
            OnMakeScreenshot();
    }
}
