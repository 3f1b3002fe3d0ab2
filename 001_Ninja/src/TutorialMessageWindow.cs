/*
 * Shows one localized tutorial message at the point given in Options, which must be set before
 * Init, as TutorialMessageStarter does. Init fills the label, applies the overflow setting, and
 * moves the label to Options.Point while keeping its z. Show scales the label from 3x to 1 while
 * fading it in, and hide shrinks it toward 0.3 while fading it to 0.01. Pause events hide the
 * label. UpdatePosition lets callers move it later.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialMessageWindow : ViewController
{
    public UILabel Message;
    public UISprite MessageImage;
    public List<UIWidget> AnchorUpdates;
    public UIWidget ColorWidget;

    /// <summary>
    /// A gap in UI units. Init multiplies it by the UI root's x scale, so a root scale of 0.0025
    /// makes it 0.0875 world units.
    /// </summary>
    float spaceArrowToMessage = 35;

    TutorialArrowWindow arrowWindow;
    public TutorialMessage.Options Options;

    float uiRootScale;

    protected bool prevInputState = false;

    protected string stringID = string.Empty;

    public string StringID
    {
        get { return stringID; }
        set { stringID = value; }
    }
	
    public override void Init ()
    {
        base.Init();
        GameTimeManager.OnGamePaused += OnPause;
        GameTimeManager.OnGameUnpaused += OnUnPause;

        ColorWidget.alpha = 0;
        Message.text = LocalizationManager.GetLocalizedString(Options.MessageId);
        // Runs after the text is assigned, so the anchors are computed against the filled label.
        AnchorUpdates.ForEach(x => x.UpdateAnchors());
        OpenSoundGroup = string.Empty;
        OpenSound = string.Empty;
        CloseSoundGroup = string.Empty;
        CloseSound = string.Empty;
        ShowTime = 0.25f;

        uiRootScale = InstancesManager.WindowsManager.UIRoot.transform.localScale.x;
        float defaultSpaceArrowToMessage = spaceArrowToMessage;
        spaceArrowToMessage *= uiRootScale;

        // Takes the world point but keeps the label's current z. It then moves the label down by
        // the image's local y; for example, an image at y 40 moves the label 40 down.
        Message.transform.position = Options.Point.Z(Message.transform.position.z);
        Message.transform.localPosition += Vector3.down * MessageImage.transform.localPosition.y;

        float previousMessageSizeX = Message.width;
        float previousMessageSizeY = Message.height;
        Message.overflowMethod = Options.OverflowMethod;
        // The width cap applies only with ResizeFreely. The Update calls refresh the sizes before
        // Resize reads the bounds.
        if (Message.overflowMethod == UILabel.Overflow.ResizeFreely)
        {
            Message.overflowWidth = Options.OverflowMaxSize;
        }
        Message.Update();
        MessageImage.Update();
        Resize();
	}

    void OnPause()
    {
        Message.gameObject.SetActive(false);
    }

    void OnUnPause()
    {
        Message.gameObject.SetActive(true);
    }

    /// <summary>
    /// Runs only when Options references an arrow window. When the difference exceeds the scaled
    /// spacing, the label moves by half the excess along the arrow's axis.
    /// </summary>
    void Resize()
    {
        if (Options.ArrowWindow != null)
        {
            Bounds arrowBounds = Options.ArrowWindow.Arrow.CalculateBounds();
            Vector3[] arrowCorners = Options.ArrowWindow.Arrow.worldCorners;

            Bounds messageBounds = Message.CalculateBounds();
            Bounds imageMessageBounds = MessageImage.CalculateBounds();
            Vector3[] messageImageCorners = MessageImage.worldCorners;

            float difference = 0;
            switch (Options.ArrowWindow.ArrowProxy.direction)
            {
                case TutorialArrow.TypeOfDirection.ToLeft:
                    break;
                case TutorialArrow.TypeOfDirection.ToRight:
                    break;
                case TutorialArrow.TypeOfDirection.ToTop:
                    break;
                case TutorialArrow.TypeOfDirection.ToBottom:
                    break;
            }

            if (difference > spaceArrowToMessage)
            {
                float valueToCenter = (difference - spaceArrowToMessage) / 2;
                switch (Options.ArrowWindow.ArrowProxy.direction)
                {
                    case TutorialArrow.TypeOfDirection.ToLeft:
                        Message.transform.position -= new Vector3(valueToCenter, 0, 0);
                        break;
                    case TutorialArrow.TypeOfDirection.ToRight:
                        Message.transform.position += new Vector3(valueToCenter, 0, 0);
                        break;
                    case TutorialArrow.TypeOfDirection.ToTop:
                        Message.transform.position += new Vector3(0, valueToCenter, 0);
                        break;
                    case TutorialArrow.TypeOfDirection.ToBottom:
                        Message.transform.position -= new Vector3(0, valueToCenter, 0);
                        break;
                }
                Message.Update();
                MessageImage.Update();
            }
        }
    }

    /// <summary>
    /// Over ShowTime (0.25 s), fades the label to full alpha while scaling it from 3x down to 1.
    /// OnShown is called at once.
    /// </summary>
    protected override void ShowAnimation()
    {
        if(Message != null)
        {
            Tweeners.TweenUIWidgetAlpha(Message, 1.0f, ShowTime);
            Message.transform.localScale = Vector3.one * 3f;
            LeanTween.scale(Message.gameObject, Vector3.one, ShowTime).setEase(LeanTweenType.easeOutQuart);
        }
        OnShown();
    }

    protected override void HideAnimation()
    {
        if(Message != null)
        {
            Tweeners.TweenUIWidgetAlpha(Message, 0.01f, ShowTime);
            Message.transform.localScale = Vector3.one;
            LeanTween.scale(Message.gameObject, Vector3.one * 0.3f, ShowTime);
        }
        OnHidden();
    }

    /// <summary>
    /// Moves the label to a new world point while keeping its z. Unlike Init, this does not apply
    /// the image offset again.
    /// </summary>
    public void UpdatePosition(Vector3 point)
    {
        Message.transform.position = point.Z(Message.transform.position.z);
    }

    /// <summary>
    /// Turns input back on for the exit window and saves the earlier ignoreAllEvents value to
    /// restore when it closes.
    /// </summary>
    public override void OnBackButton()
    {
        prevInputState = UICamera.ignoreAllEvents;
        UICamera.ignoreAllEvents = false;
        ViewController viewController = InstancesManager.WindowsManager.CreateWindow(new ExitGameStarter()).View;
        viewController.OnWindowClosed += OnQuitWindowClosed;
        viewController.Show();
    }

    void OnQuitWindowClosed(ViewController obj)
    {
        obj.OnWindowClosed -= OnQuitWindowClosed;
        UICamera.ignoreAllEvents = prevInputState;
    }

    /// <summary>
    /// Removes the static pause handlers that Init added.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameTimeManager.OnGamePaused -= OnPause;
        GameTimeManager.OnGameUnpaused -= OnUnPause;
    }
}
