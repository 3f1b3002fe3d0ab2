/*
 * A single blur effect shared by the whole scene, with a reference count so that callers whose
 * show and hide requests overlap use the same blur. The static ShowBlur and HideBlur forward to
 * the instance registered in Awake, and they do nothing when no instance exists. The first Show
 * enables the SuperBlurFast component and fades its interpolation from 0 up to the value set on
 * the component. A Hide that leaves the count at or below zero fades the interpolation back to 0
 * and disables the component when the fade ends. All fades share one tween id, so starting a new
 * fade cancels the one in flight.
 */
using SuperBlur;
using UnityEngine;

public class BlurController : MonoBehaviourEx
{
    protected static BlurController instance = null;
    public static BlurController Instance 
    {
        get { return instance; }
    }

    public static bool IsEnabled
    {
        get { return instance != null ? instance.blur.enabled : false; }
    }

    public static void ShowBlur(bool immediate = false)
    {
        if (instance != null)
            instance.Show(immediate);
    }

    public static void HideBlur(bool immediate = false)
    {
        if (instance != null)
            instance.Hide(immediate);
    }

    private SuperBlurFast blur;
    private int refCount;
    private float targetInterpolation = 1.0f;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
        blur = GetComponent<SuperBlurFast>();
        // The interpolation set on the component is kept as the fade-in target. The component
        // starts disabled, so nothing is blurred until the first Show.
        targetInterpolation = blur.interpolation;
        blur.enabled = false;
    }

    private int fadeTween = -1;

    protected void Show(bool immediate)
    {
        // Only the first request starts a fade, and later requests only raise the count, so two
        // Show calls need two Hide calls. For example, Show, Show, Hide leaves refCount at 1 and
        // the blur on.
        if (refCount == 0)
        {
            blur.enabled = true;
            // Cancelling the running tween stops an unfinished fade-out from completing and
            // disabling the blur right after it was turned back on.
            LeanTween.cancel(fadeTween);
            if (immediate)
            {
                blur.interpolation = targetInterpolation;
                OnShowComplete();
            }
            else
            {
                blur.interpolation = 0;
                // The 0.25 second fade uses estimated time, so it still runs when the game's time
                // scale is changed.
                fadeTween = LeanTween.value(gameObject, (v) =>
                {
                    blur.interpolation = v;
                }, 0, targetInterpolation, 0.25f).setUseEstimatedTime(true).setOnComplete(
                        () => OnShowComplete()).uniqueId;
            }
        }

        ++refCount;
    }

    protected void Hide(bool immediate)
    {
        --refCount;
        // The check on blur.enabled skips the fade when the blur is already off.
        if (refCount <= 0 && blur.enabled)
        {
            LeanTween.cancel(fadeTween);
            if (immediate)
            {
                blur.interpolation = 1;
                OnHideComplete();
            }
            else
            {
                // The fade-out starts from the current interpolation, so a hide during a fade-in
                // continues from where that fade stopped.
                fadeTween = LeanTween.value(gameObject, (v) =>
                {
                    blur.interpolation = v;
                }, blur.interpolation, 0, 0.25f).setUseEstimatedTime(true).setOnComplete(
                        () => OnHideComplete()).uniqueId;
            }

            refCount = 0;
        }
    }

    private void OnShowComplete()
    {
        fadeTween = -1;
    }

    /// <summary>
    /// The component is disabled only after the fade-out ends, so the blur stays visible while it
    /// fades.
    /// </summary>
    private void OnHideComplete()
    {
        fadeTween = -1;
        blur.enabled = false;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        instance = null;
    }
}
