/*
 * Shows an animated hand that taps and then drags along a straight line or a four-point bezier
 * path. Show resets the skeleton and builds the path. StartMoving plays "tap"; when that
 * completes, PlayDraggingHandAnimation starts the move; when the move completes, CheckToRepeat may
 * schedule the next cycle. DeInit cancels every tween on the hand, which ends this loop. The back
 * button opens an exit dialog with input turned on for it.
 */
using System;
using System.Runtime.CompilerServices;
using Spine;
using UnityEngine;

public class TutorialDraggingHandWindow : ViewController
{
    public static event Action<int> OnBlockerUsed;

    public event Action OnArrowShown;

    public TutorialDraggingHand.Options Options
    {
        get
        {
            return this.options;
        }
        set
        {
            this.options = value;
        }
    }

    public override void Init()
    {
        base.Init();
        this.OpenSoundGroup = string.Empty;
        this.OpenSound = string.Empty;
        this.CloseSoundGroup = string.Empty;
        this.CloseSound = string.Empty;
        this.ShowTime = 0.25f;
    }

    protected override void DeInit(bool fromDestroy)
    {
        base.DeInit(fromDestroy);
        this.repeatDraggingHandMoving = false;
        // This cancels the active move as well as a pending delayed restart, so no cycle runs
        // after the window is torn down.
        LeanTween.cancel(this.HandSpineWidget.gameObject);
    }

    public override void Show()
    {
        base.Show();
        this.HandSpineWidget.Initialize(true);
        this.HandSpineWidget.ReInit();
        this.HandSpineWidget.Skeleton.SetToSetupPose();
        if (this.Options.BezierArray != null)
        {
            // Indices 0, 2, 1 and 3 are passed in that order, which swaps the middle two points.
            // Each point takes the window's z.
            this.ltPath = new LTBezierPath(new Vector3[]
            {
                Extensions.Z(this.Options.BezierArray[0], transform.position.z),
                Extensions.Z(this.Options.BezierArray[2], transform.position.z),
                Extensions.Z(this.Options.BezierArray[1], transform.position.z),
                Extensions.Z(this.Options.BezierArray[3], transform.position.z)
            });
        }
        else
        {
            Extensions.Z(this.Options.StartPoint, transform.position.z);
            Extensions.Z(this.Options.EndPoint, transform.position.z);
        }
        this.StartMoving();
    }

    /// <summary>
    /// One cycle: the hand jumps to the start, plays "tap", then moves once "tap" completes. The
    /// cancel keeps a repeat from overlapping a move that is still running. A closing window starts
    /// no cycle.
    /// </summary>
    private void StartMoving()
    {
        if (base.IsClosing)
        {
            return;
        }
        LeanTween.cancel(this.HandSpineWidget.gameObject);
        // For a bezier path, pts[0] is BezierArray[0] moved to the window's z.
        this.HandSpineWidget.transform.position = ((this.Options.BezierArray == null) ? this.Options.StartPoint : this.ltPath.pts[0]);
        this.HandSpineWidget.AnimationState.SetAnimation(0, "tap", false);
        // The handler is attached once per cycle and detached in PlayDraggingHandAnimation.
        // Without that detach, handlers would pile up and start several moves per tap.
        this.HandSpineWidget.AnimationState.Complete += this.PlayDraggingHandAnimation;
    }

    private void PlayDraggingHandAnimation(TrackEntry trackEntry)
    {
        this.HandSpineWidget.AnimationState.Complete -= this.PlayDraggingHandAnimation;
        // "taped" plays while the hand moves; "normal" follows once the move ends.
        this.HandSpineWidget.AnimationState.SetAnimation(0, "taped", false);
        if (this.Options.BezierArray != null)
        {
            // Moves along the stored bezier points over MoveTime with in-out easing, then calls
            // CheckToRepeat.
            LeanTween.move(this.HandSpineWidget.gameObject, this.ltPath.pts, this.Options.MoveTime).setEase(LeanTweenType.easeInOutQuad).setOnComplete(this.CheckToRepeat);
        }
        else
        {
            LeanTween.move(this.HandSpineWidget.gameObject, this.Options.EndPoint, this.Options.MoveTime).setEase(LeanTweenType.easeInOutQuad).setOnComplete(this.CheckToRepeat);
        }
    }

    private void CheckToRepeat()
    {
        this.HandSpineWidget.AnimationState.SetAnimation(0, "normal", false);
        if (this.Options.Repeatable)
        {
            // Waits PauseTime seconds and then starts the next tap-and-move cycle. The wait is tied to the hand,
            // so DeInit's cancel stops it with the window.
            LeanTween.delayedCall(this.HandSpineWidget.gameObject, this.Options.PauseTime, this.StartMoving);
        }
    }
    public override void OnBackButton()
    {
        // The current ignore-all-events flag is saved and input is turned on, so the exit dialog
        // can be used even while the tutorial blocks input. OnQuitWindowClosed restores the saved
        // value.
        this.prevInputState = UICamera.ignoreAllEvents;
        UICamera.ignoreAllEvents = false;
        ViewController viewController = InstancesManager.WindowsManager.CreateWindow(new ExitGameStarter(), null).View;
        viewController.OnWindowClosed += this.OnQuitWindowClosed;
        viewController.Show();
    }

    private void OnQuitWindowClosed(ViewController obj)
    {
        // Detaching here keeps the handler from running again if the same dialog view is reused.
        obj.OnWindowClosed -= this.OnQuitWindowClosed;
        UICamera.ignoreAllEvents = this.prevInputState;
    }
    public UISpineWidget HandSpineWidget;
    private TutorialDraggingHand.Options options;
    private LTBezierPath ltPath;
    private bool repeatDraggingHandMoving = true;
    protected bool prevInputState;
}
