/*
 * A view that records in player info that it has been shown once it initialises; each of its two
 * buttons opens an external page in the browser and then closes the window.
 */
using UnityEngine;

public class AllSkinsOpenedView : ViewController
{
    protected readonly string fbURL = "https://www.facebook.com/examplegamepage";
    protected readonly string tweetURL = "https://twitter.com/ExampleStudio/status/100000000000000000";

    public override void Init()
    {
        base.Init();

        PlayerController.Instance.PlayerInfo.AllSkinsOpenedViewShowed = true;
    }

    public void OnOpenFBLinkClick()
    {
        Application.OpenURL(fbURL);
        Close();
    }

    public void OnOpenTweetLinkClick()
    {
        Application.OpenURL(tweetURL);
        Close();
    }
}
