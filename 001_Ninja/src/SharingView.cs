/*
 * Share popup that slides up from below the screen and slides back down on hide. Sharing sends the
 * screenshot to the Android share API with a localized title, reports the event, and swaps the
 * button for a pulsing tap icon. The screenshot object is destroyed with the view.
 */
using System;
using UnityEngine;

public class SharingView : ViewController
{
    public UIWidget window;
    public UISprite shareButton;
    public GameObject shareIOsImage;
    public GameObject shareAndroidImage;
    public UISprite tapIcon;
    [NonSerialized]
    public ScreenshotInfo screenshotInfo;
    [NonSerialized]
    public string eventName;
    Vector3 orgPosition;

    Vector3 hidePosition
    {
        get
        {
            // One screen height in pixels below the rest position. For example, with Screen.height
            // 1080, y drops by 1080 local units.
            return orgPosition + Vector3.down * Screen.height;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Captured in Awake, before any ShowAnimation moves the window, so it is the laid-out rest
        // position.
        orgPosition = window.transform.localPosition;
    }
    public override void Init()
    {
        base.Init();
        tapIcon.gameObject.SetActive(false);
        // Init always shows the Android image and hides the iOS one.
        shareIOsImage.SetActive(false);
        shareAndroidImage.SetActive(true);
    }

    protected override void ShowAnimation()
    {
        window.transform.localPosition = hidePosition;
        LeanTween.moveLocal(window.gameObject, orgPosition, ShowTime).setOnComplete(OnShown);
    }

    protected override void HideAnimation()
    {
        LeanTween.moveLocal(window.gameObject, hidePosition, ShowTime).setOnComplete(OnHidden);
    }

    public void OnShareClicked()
    {
        // The title key is built from eventName. For example, "Victory" gives
        // "ID_Text_ShareTitle_Victory".
        var title = LocalizationManager.GetLocalizedString("ID_Text_ShareTitle_" + eventName);
        var tags = "#ninjadudegame https://game-studio.example/ninja-dude-vs-zombies-2";
        AndroidNativeAPI.shareImage(screenshotInfo.Path, title, tags);
        DevToDev.CustomEventParams eventParams = new DevToDev.CustomEventParams();
        eventParams.AddParam("EventName", eventName);
        DevToDev.Analytics.CustomEvent("Share", eventParams);
        shareButton.gameObject.SetActive(false);
        tapIcon.gameObject.SetActive(true);
        // Ignores the time scale so the icon keeps pulsing while the game is paused.
        Tweeners.TweenUIWidgetAlpha(tapIcon, 0, 1, 0.5f).setLoopPingPong().setIgnoreTimeScale(true);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (screenshotInfo.gameObject != null)
            Destroy(screenshotInfo.gameObject);
    }

}
