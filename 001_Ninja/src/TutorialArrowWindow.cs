/*
 * Builds a tutorial pointer overlay around the target object held in ArrowProxy, which must be set
 * before Init reads it. Init uses that container to rotate or remove the arrow, to size and place
 * a blocker widget and an optional dark hole over the target, to place the Table holding the arrow
 * and message beside the target, and to fill in the message. In blocking mode on a World-layer
 * target, clicks reaching EventListener are replayed on the target's InputSink. Show and hide
 * scale the Table and fade the arrow and label. Pause events hide the Table until the game is
 * unpaused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TutorialArrowWindow : ViewController
{
    public UISprite Arrow;
    public UIWidget BlockedWidget;
    public BoxCollider BoxCollider;
    public UIEventListener EventListener;
    public List<UIWidget> BlockedWidgetAnchors;
    public UISprite Hole;
    public UITable Table;
    public UILabel MessageLabel;
    public UISprite MessageImage;
    public UIWidget bordersContainer;

    /// <summary>
    /// Settings for one pointer. They hold the target object, the arrow direction and the
    /// localization key (an empty key means no message). messageMaxWidth caps the label width only
    /// with ResizeFreely overflow. showTime is the duration used by the arrow bob and the hole
    /// fade, and tweenDistanceInPix is the bob distance. The flags choose the arrow, skipping the
    /// blocker and the dark hole. holeSizeCoeff scales the hole against the larger side of the
    /// target.
    /// </summary>
    public class ArrowInfoContainer
    {
        public GameObject gobject;
        public TutorialArrow.TypeOfDirection direction;
        public string messageId;
        public int messageMaxWidth;
        public float showTime;
        public float tweenDistanceInPix;
        public bool useArrow;
        public bool nonBlocking;
        public bool useDarkHole;
        public float holeSizeCoeff;

        public ArrowInfoContainer(GameObject gobject, TutorialArrow.TypeOfDirection direction, string messageId, int messageMaxWidth, float showTime, float tweenDistanceInPix, bool useArrow, bool nonBlocking, bool useDarkHole, float holeSizeCoeff)
        {
            this.gobject = gobject;
            this.direction = direction;
            this.messageId = messageId;
            this.messageMaxWidth = messageMaxWidth;
            this.showTime = showTime;
            this.tweenDistanceInPix = tweenDistanceInPix;
            this.useArrow = useArrow;
            this.nonBlocking = nonBlocking;
            this.useDarkHole = useDarkHole;
            this.holeSizeCoeff = holeSizeCoeff;
        }
    }
    
    private ArrowInfoContainer arrowProxy;

    public ArrowInfoContainer ArrowProxy
    {
        get { return arrowProxy; }
        set { arrowProxy = value; }
    }

    /// <summary>
    /// Static, so listeners hear about every instance. About one second after a blocking Init, it
    /// is raised with that window's panel depth.
    /// </summary>
    public static event Action<int> OnBlockerUsed;

    public event Action OnMissClick;
    public event Action OnArrowShown;

    /// <summary>
    /// The Hole's authored alpha, read before Init hides the hole, so that OnClick can fade back up
    /// to it.
    /// </summary>
    protected float holeAlpha;
    /// <summary>
    /// The Arrow's authored alpha, read before Init sets Arrow.alpha to 0. ShowAnimation fades both
    /// the arrow and the message label up to this value.
    /// </summary>
    float initialAlpha;
    float scale;
    Vector3[] cameraCorners;
    Bounds messageBounds;
    bool animationInProgress = false;
    /// <summary>
    /// The value of UICamera.ignoreAllEvents before the exit window opened, restored when that
    /// window closes.
    /// </summary>
    protected bool prevInputState;
	
	public override void Init ()
    {
        base.Init();

        // These static subscriptions are removed in OnDestroy.
        GameTimeManager.OnGamePaused += OnPause;
        GameTimeManager.OnGameUnpaused += OnUnPause;

        initialAlpha = Arrow.alpha;
        OpenSoundGroup = string.Empty;
        OpenSound = string.Empty;
        CloseSoundGroup = string.Empty;
        CloseSound = string.Empty;
        // The tweens below run in unscaled time, so the pointer keeps animating while the time
        // scale is zero.
        ignoreTimeScale = true;
        ShowTime = 0.25f;

        if (Hole != null)
        {
            holeAlpha = Hole.alpha;
        }

        // The Invisible direction removes the arrow entirely. The placement, show and hide code
        // that follows then sees Arrow as null and skips it, and ReturnTouchPointFromBounds uses
        // zero spacing.
        if (ArrowProxy.direction == TutorialArrow.TypeOfDirection.Invisible)
        {
            Destroy(Arrow.gameObject);
            Arrow = null;
        }

        {
            // The target's anchors are refreshed first, so the bounds and position read below
            // match its current layout.
            UIWidget widget = ArrowProxy.gobject.UIWidget();
            if (widget != null)
            {
                widget.ResetAndUpdateAnchorsRecursively();
            }
        }

        // Non-blocking mode destroys the BlockedWidget object and skips the blocker sizing, the
        // blocker placement and the OnBlockerUsed notice.
        if (ArrowProxy.nonBlocking)
        {
            DestroyColliders();
        }
        else
        {
            // Targets outside the World layer lose the collider and listener within this frame.
            // Only World targets get Click forwarding and a window name derived from the target.
            if (ArrowProxy.gobject.SceneLayer().style != SceneLayer.LayerType.World)
            {
                DestroyImmediate(BoxCollider);
                DestroyImmediate(EventListener);
            }
            else
            {
                EventListener.onClick += Click;
                name = ArrowProxy.gobject.name + "ArrowWindow";
            }
            // Sizing comes before positioning, because ApplyBlockedPosition scales the hole from
            // the width and height set here.
            ApplyBlockedColliders();
            ApplyBlockedPosition();
            // The panel depth is reported only if a listener and UIPanel both exist when the
            // one-second delay ends.
            LeanTween.delayedCall(
                    delegate
                    {
                        if (OnBlockerUsed != null && UIPanel != null)
                        {
                            OnBlockerUsed(UIPanel.depth);
                        }
                    }, 1
            );
        }
        
        if (Arrow != null)
        {
            // The arrow stays visible only with useArrow. Its alpha starts at 0 so that
            // ShowAnimation can fade it in.
            Arrow.gameObject.SetActive(arrowProxy.useArrow);
        }
        if (arrowProxy.useArrow && Arrow != null)
        {
            Arrow.alpha = 0;
            ApplyDirection(ArrowProxy.direction);
        }

        // Runs after the Invisible check, so a removed arrow adds no spacing to the offset.
        ApplyTouchPosition(ArrowProxy.gobject);

        if (Hole != null)
        {
            // The hole starts hidden, and OnClick reveals it.
            Hole.gameObject.SetActive(false);
        }

        // An empty messageId hides the label. Show and hide skip the label fade on the same test.
        if (!string.IsNullOrEmpty(ArrowProxy.messageId))
        {
            AddMessage();
        }
        else
        {
            MessageLabel.gameObject.SetActive(false);
        }
	}

    /// <summary>
    /// Stops the tweens on the arrow, the hole and this object. AddMessage's deferred clamp is
    /// registered on gameObject, so it is stopped here as well.
    /// </summary>
    protected override void DeInit(bool fromDestroy)
    {
        base.DeInit(fromDestroy);
        if (Arrow != null)
        {
            LeanTween.cancel(Arrow.gameObject);
        }
        if (Hole != null)
        {
            LeanTween.cancel(Hole.gameObject);
        }
        LeanTween.cancel(gameObject);
    }

    /// <summary>
    /// These empty overrides skip the base class's collider toggling for this window.
    /// </summary>
    protected override void DisableColliders()
    {
    }

    protected override void EnableColliders()
    {
    }

    /// <summary>
    /// The Table starts at three times its size and eases down to 1 over ShowTime (0.25 s), raising
    /// OnArrowShown when it completes. OnShown is called at once rather than after the tweens.
    /// </summary>
    protected override void ShowAnimation()
    {
        Table.transform.localScale = Vector3.one * 3f;
        LeanTween.scale(Table.gameObject, Vector3.one, ShowTime).setEase(LeanTweenType.easeOutQuart).setOnComplete(
                delegate
                {
                    if (OnArrowShown != null)
                    {
                        OnArrowShown();
                    }
                }
        ).setIgnoreTimeScale(ignoreTimeScale);

        if (arrowProxy.useArrow && Arrow != null)
            Tweeners.TweenUIWidgetAlpha(Arrow, initialAlpha, ShowTime).setIgnoreTimeScale(ignoreTimeScale);

        // The label fades to initialAlpha, which is the arrow's captured alpha and not the label's
        // own.
        if (!string.IsNullOrEmpty(ArrowProxy.messageId))
            Tweeners.TweenUIWidgetAlpha(MessageLabel, initialAlpha, ShowTime).setIgnoreTimeScale(ignoreTimeScale);

        OnShown();
    }

    /// <summary>
    /// Shrinks the Table toward 0.3 and fades the arrow and label to 0.01. OnHidden is called
    /// immediately rather than when the tweens finish.
    /// </summary>
    protected override void HideAnimation()
    {
        Table.transform.localScale = Vector3.one;
        LeanTween.scale(Table.gameObject, Vector3.one * 0.3f, ShowTime);
        
        if (arrowProxy.useArrow && Arrow != null)
            Tweeners.TweenUIWidgetAlpha(Arrow, 0.01f, ShowTime).setIgnoreTimeScale(ignoreTimeScale);

        if (!string.IsNullOrEmpty(ArrowProxy.messageId))
            Tweeners.TweenUIWidgetAlpha(MessageLabel, 0.01f, ShowTime).setIgnoreTimeScale(ignoreTimeScale);

        OnHidden();
    }
    
    /// <summary>
    /// Destroys the whole GameObject of the blocker widget.
    /// </summary>
    protected void DestroyColliders()
    {
        Destroy(BlockedWidget.gameObject);
    }

    /// <summary>
    /// Moves the Table to the target's position in this window's space, then offsets it locally
    /// away from the target. The offset is half the target's size plus half the arrow width.
    /// Example: a 200x100 target with a 60-wide arrow pointing ToBottom gives an offset of (0, 80,
    /// 0), so the Table sits above the target. Z is flattened to 0.
    /// </summary>
    void ApplyTouchPosition(GameObject go)
    {
        Vector3 touchOffset = ReturnTouchPointFromBounds(ArrowProxy.direction, GetProxyBoundsSize());
        Table.transform.position = GetProxyPosition();
        Table.transform.localPosition += touchOffset;
        Table.transform.localPosition = Table.transform.localPosition.Z(0);
        Table.transform.localScale = Vector3.one;
        Table.transform.localPosition = Table.transform.localPosition.Z(0);
    }

    /// <summary>
    /// A public hook to run placement again after the target moves or resizes.
    /// </summary>
    public void UpdatePosition(GameObject go)
    {
        ApplyTouchPosition(go);
    }

    /// <summary>
    /// The rotation is reset first so that repeated calls do not stack. ToBottom turns the arrow
    /// -90° about Z, ToTop +90° and ToLeft 180°. ToRight and any other value keep zero rotation.
    /// </summary>
    void ApplyDirection(TutorialArrow.TypeOfDirection arrowDirection)
    {
        Arrow.transform.rotation = Quaternion.Euler(Vector3.zero);
        switch (arrowDirection)
        {
            case TutorialArrow.TypeOfDirection.ToBottom:
                Arrow.transform.Rotate(Vector3.back * 90);
                break;
            case TutorialArrow.TypeOfDirection.ToTop:
                Arrow.transform.Rotate(Vector3.forward * 90);
                break;
            case TutorialArrow.TypeOfDirection.ToLeft:
                Arrow.transform.Rotate(Vector3.forward * 180);
                break;
        }
    }

    /// <summary>
    /// Ping-pongs the arrow between its current local position and a point tweenDistanceInPix back
    /// from the way it points. Example: ToBottom with a distance of 10 goes 10 up. Each leg takes
    /// showTime with sine easing.
    /// </summary>
    void ApplyMover()
    {
        Vector3 pos = Arrow.transform.localPosition;
        switch (ArrowProxy.direction)
        {
            case TutorialArrow.TypeOfDirection.ToBottom:
                pos += new Vector3(0, ArrowProxy.tweenDistanceInPix, 0);
                break;

            case TutorialArrow.TypeOfDirection.ToTop:
                pos -= new Vector3(0, ArrowProxy.tweenDistanceInPix, 0);
                break;

            case TutorialArrow.TypeOfDirection.ToLeft:
                pos += new Vector3(ArrowProxy.tweenDistanceInPix, 0, 0);
                break;

            case TutorialArrow.TypeOfDirection.ToRight:
                pos -= new Vector3(ArrowProxy.tweenDistanceInPix, 0, 0);
                break;
        }

        LeanTween.moveLocal(Arrow.gameObject, pos, ArrowProxy.showTime).setLoopPingPong().setEase(LeanTweenType.easeInOutSine).setIgnoreTimeScale(ignoreTimeScale);
    }

    /// <summary>
    /// Sizes the blocker to the target's bounds, truncated to ints; for example, 120.7x40.2 becomes
    /// 120x40.
    /// </summary>
    public void ApplyBlockedColliders()
    {
        Vector2 objectSize = GetProxyBoundsSize();
        BlockedWidget.width = (int)objectSize.x;
        BlockedWidget.height = (int)objectSize.y;
        BlockedWidgetAnchors.ForEach(x => ResetAndUpdateAnchors());
    }

    /// <summary>
    /// The position is assigned while the blocker uses the target's pivot, so the target's
    /// transform point maps to the matching pivot point of the blocker. The pivot then goes back to
    /// Center and z is zeroed.
    /// </summary>
    public void ApplyBlockedPosition()
    {
        BlockedWidget.pivot = GetProxyPivot();
        BlockedWidget.transform.position = GetProxyPosition(); 
        BlockedWidget.pivot = UIWidget.Pivot.Center;
        BlockedWidget.transform.localPosition = BlockedWidget.transform.localPosition.Z(0);

        if (Hole != null)
        {
            // The hole is scaled so that its sprite width in pixels, times the atlas pixelSize,
            // equals the blocker's larger side times holeSizeCoeff. Example: a 200x80 blocker, a
            // 100 px sprite, pixelSize 1 and a coefficient of 1.5 give a scale of 3.
            float max = Mathf.Max(BlockedWidget.width, BlockedWidget.height);
            Hole.transform.localScale = Vector3.one * (max / (Hole.GetAtlasSprite().width * Hole.atlas.pixelSize)) * arrowProxy.holeSizeCoeff;
        }
    }

    /// <summary>
    /// GUI targets report their widget's pivot. A null target is logged and returns Center, and so
    /// does any other layer.
    /// </summary>
    UIWidget.Pivot GetProxyPivot()
    {
        var gobject = ArrowProxy.gobject;
        if (gobject == null)
        {
            Debug.LogError(name + ": ArrowProxy.gobject is null");
            return UIWidget.Pivot.Center;
        }
        else if (gobject.SceneLayer().style == SceneLayer.LayerType.GUI)
        {
            UIWidget widget = gobject.UIWidget();
            return widget.pivot;
        }
        return UIWidget.Pivot.Center;
    }

    /// <summary>
    /// World targets use their collider bounds, or their renderer bounds if there is no collider.
    /// These are converted from world units at the target's depth to pixels through the layer
    /// camera. GUI targets use their BoxCollider size, or else the widget's calculated bounds. A
    /// null target or any other layer gives zero.
    /// </summary>
    Vector2 GetProxyBoundsSize()
    {
        var gobject = ArrowProxy.gobject;
        if (gobject == null)
        {
            Debug.LogError(name + ": ArrowProxy.gobject is null");
            return Vector2.zero;
        }
        
        if (gobject.SceneLayer().style == SceneLayer.LayerType.World)
        {
            Bounds colBounds = (gobject.GetComponent<Collider>() != null)? gobject.GetComponent<Collider>().bounds : gobject.GetComponent<Renderer>().bounds;
            return CMHelper.returnSizeInPixelsFromUnitsInDepth(gobject.SceneLayer().mainCamera, colBounds.size.x, colBounds.size.y, gobject.transform.position.z);
        }
        else if (gobject.SceneLayer().style == SceneLayer.LayerType.GUI)
        {

            BoxCollider boxCollider = gobject.GetComponent<BoxCollider>();
            if (boxCollider != null)
                return boxCollider.size;
            else
            {
                UIWidget widget = gobject.UIWidget();
                return widget.CalculateBounds().size;
            }
        }
        return Vector2.zero;
    }

    /// <summary>
    /// World targets add the BoxCollider center to the transform position, then convert the result
    /// from the target layer's camera to this window's layer camera. GUI targets use their raw
    /// world position. A null target gives zero.
    /// </summary>
    Vector3 GetProxyPosition()
    {
        if (ArrowProxy.gobject == null)
        {
            return Vector3.zero;
        }
        Vector3 ret = Vector3.zero;

        SceneLayer proxySceneLayer = ArrowProxy.gobject.SceneLayer();
        
        if (proxySceneLayer.style == SceneLayer.LayerType.World)
        {
            ret = ArrowProxy.gobject.transform.position;
            if (ArrowProxy.gobject.GetComponent<BoxCollider>() != null)
            {
                ret += (ArrowProxy.gobject.GetComponent<Collider>() as BoxCollider).center;
            }
            ret = ret.CamToCam_ConvertPosition(proxySceneLayer.mainCamera, gameObject.SceneLayer().mainCamera);
        }
        if (proxySceneLayer.style == SceneLayer.LayerType.GUI)
        {
            ret = ArrowProxy.gobject.transform.position;
        }

        return ret;
    }

    /// <summary>
    /// The offset from the target center is half the bounds on the pointing axis plus half the
    /// arrow width. The width is halved with integer division, so a width of 61 gives 30. Invisible
    /// or any unlisted direction gives zero.
    /// </summary>
    Vector3 ReturnTouchPointFromBounds(TutorialArrow.TypeOfDirection direction, Vector2 size)
    {
        Vector3 pos = new Vector2();

        size *= 0.5f;
        float spaceFromCenter = Arrow != null ? Arrow.width / 2 : 0;
        switch (direction)
        {
            case TutorialArrow.TypeOfDirection.ToBottom:
                pos = new Vector3(0, size.y + spaceFromCenter, 0);
                break;

            case TutorialArrow.TypeOfDirection.ToTop:
                pos = new Vector3(0, -size.y - spaceFromCenter, 0);
                break;

            case TutorialArrow.TypeOfDirection.ToLeft:
                pos = new Vector3(size.x + spaceFromCenter, 0, 0);
                break;

            case TutorialArrow.TypeOfDirection.ToRight:
                pos = new Vector3(-size.x - spaceFromCenter, 0, 0);
                break;
        }
        return pos;
    }

    /// <summary>
    /// Replays a press and then a release on the target's InputSink, so a click on the blocker acts
    /// as a button click on the World target.
    /// </summary>
    void Click(GameObject go)
    {
        if (arrowProxy != null && arrowProxy.gobject != null && arrowProxy.gobject.InputSink() != null)
        {
            arrowProxy.gobject.InputSink().CallMethod(InputSink.InputMethod.OnMouseDownFromIM);
        }
        if (arrowProxy != null && arrowProxy.gobject != null && arrowProxy.gobject.InputSink() != null)
        {
            arrowProxy.gobject.InputSink().CallMethod(InputSink.InputMethod.OnMouseUpAsButtonFromIM);
        }
    }

    /// <summary>
    /// The first call with useDarkHole shows the hole. It fades from 0 to holeAlpha over showTime,
    /// and it shrinks from 1.5 times the screen's larger side to the scale that
    /// ApplyBlockedPosition set, over 1.5×showTime. Later calls find the hole active and skip this.
    /// OnMissClick is raised on each call that has subscribers.
    /// </summary>
    public void OnClick()
    {
        if (arrowProxy != null && arrowProxy.useDarkHole)
        {
            if (Hole != null && !Hole.gameObject.activeSelf)
            {
                Hole.gameObject.SetActive(true);
                Hole.alpha = 0;
                Tweeners.TweenUIWidgetAlpha(Hole, holeAlpha, arrowProxy.showTime).setIgnoreTimeScale(ignoreTimeScale);
                Vector3 holeLocalScale = Hole.transform.localScale;
                float max = Mathf.Max(Screen.width, Screen.height);
                Hole.transform.localScale = Vector3.one * (max / (Hole.GetAtlasSprite().width * Hole.atlas.pixelSize)) * 1.5f;
                LeanTween.scale(Hole.gameObject, holeLocalScale, arrowProxy.showTime * 1.5f).setEaseOutCubic().setIgnoreTimeScale(ignoreTimeScale);            
            }
        }
        if (OnMissClick != null)
        {
            OnMissClick();
        }
    }

    /// <summary>
    /// Input is turned back on while the exit window is open. The earlier ignoreAllEvents value is
    /// saved so it can be restored when that window closes.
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
        // Unsubscribes so the handler does not stay attached to the closed window.
        obj.OnWindowClosed -= OnQuitWindowClosed;
        UICamera.ignoreAllEvents = prevInputState;
    }

    /// <summary>
    /// Fills the label from localization and caps its width for ResizeFreely. It then lays out the
    /// Table by direction. Left and right use one row (columns 0) with 5 px x padding. Top and
    /// bottom use one column with 2 px y padding. Pivot and alignment follow the direction. Sorting
    /// alternates between Alphabetic and None for opposite directions, which sets the child order.
    /// </summary>
    void AddMessage()
    {
        MessageLabel.text = LocalizationManager.GetLocalizedString(ArrowProxy.messageId);
        if (MessageLabel.overflowMethod == UILabel.Overflow.ResizeFreely)
        {
            MessageLabel.overflowWidth = arrowProxy.messageMaxWidth;
        }
        // The label and image are refreshed so their sizes are current before Reposition.
        MessageLabel.Update();
        MessageImage.Update();
        switch (ArrowProxy.direction)
        {
            case TutorialArrow.TypeOfDirection.ToLeft:
                Table.pivot = UIWidget.Pivot.Left;
                Table.cellAlignment = UIWidget.Pivot.Left;
                Table.columns = 0;
                Table.sorting = UITable.Sorting.Alphabetic;
                Table.padding.x = 5;
                Table.padding.y = 0;
                break;
             case TutorialArrow.TypeOfDirection.ToRight:
                Table.pivot = UIWidget.Pivot.Right;
                Table.cellAlignment = UIWidget.Pivot.Right;
                Table.columns = 0;
                Table.sorting = UITable.Sorting.None;
                Table.padding.x = 5;
                Table.padding.y = 0;
                break;
            case TutorialArrow.TypeOfDirection.ToTop:
                Table.pivot = UIWidget.Pivot.Top;
                Table.cellAlignment = UIWidget.Pivot.Top;
                Table.columns = 1;
                Table.sorting = UITable.Sorting.Alphabetic;
                Table.padding.x = 0;
                Table.padding.y = 2;
                break;
            case TutorialArrow.TypeOfDirection.ToBottom:
                Table.pivot = UIWidget.Pivot.Bottom;
                Table.cellAlignment = UIWidget.Pivot.Bottom;
                Table.columns = 1;
                Table.sorting = UITable.Sorting.None;
                Table.padding.x = 0;
                Table.padding.y = 2;
                break;
        }
        Table.Reposition();
        MessageLabel.Update();
        MessageImage.Update();
        // Deferred through LeanTween on gameObject. The summed local x of the Table, label and
        // image is clamped to ±(border width/2 − image width/2), and the label is shifted by the
        // difference. Example: a border of 800 and an image of 200 give ±300, so a sum of 350
        // shifts the label by −50.
        LeanTween.delayedCall(gameObject, () =>
        {
            float leftBorder = Table.transform.localPosition.x + MessageLabel.transform.localPosition.x + MessageImage.transform.localPosition.x;
            float clampedX = Mathf.Clamp(leftBorder, -bordersContainer.width / 2 + MessageImage.width / 2, bordersContainer.width / 2 - MessageImage.width / 2);
            if (leftBorder != clampedX)
            {
                MessageLabel.transform.localPosition = MessageLabel.transform.localPosition.X(MessageLabel.transform.localPosition.x + clampedX - leftBorder);
                var messageImageBounds = MessageImage.CalculateBounds();
                // If the image's bounds now overlap the arrow, the label y is set to the arrow's y
                // plus half the arrow height, plus 5, plus half the image height. Example: 0 + 30
                // + 5 + 20 = 55.
                if(Arrow != null && messageImageBounds.Intersects(Arrow.CalculateBounds()))
                {
                    MessageLabel.transform.localPosition = MessageLabel.transform.localPosition.Y(Arrow.transform.localPosition.y + Arrow.height / 2 + 5 + MessageImage.height / 2);
                }
            }
        });
    }

    /// <summary>
    /// Pause hides the Table and its children. Unpause shows them again.
    /// </summary>
    void OnPause()
    {
        Table.gameObject.SetActive(false);
    }

    void OnUnPause()
    {
        Table.gameObject.SetActive(true);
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
