using System;
using Spine;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// A Spine skeleton shown as an NGUI widget: built from skeletonDataAsset by Initialize (or on first use), its
/// AnimationState played each frame by Time.deltaTime times timeScale while the widget is enabled.
/// </summary>
public class UISpineWidget : UIWidget, ISkeletonAnimation
{
    public SkeletonDataAsset skeletonDataAsset;
    public float timeScale = 1f;

    [NonSerialized] Skeleton skeleton;
    [NonSerialized] AnimationState state;
    [NonSerialized] SkeletonDataAsset builtFrom;
    [NonSerialized] bool valid;

    public Skeleton Skeleton { get { if (!valid) Initialize(); return skeleton; } }

    public AnimationState AnimationState { get { if (!valid) Initialize(); return state; } }

    /// <summary>Builds the skeleton and its animation state; with overwrite, builds them anew.</summary>
    public void Initialize(bool overwrite = false)
    {
        if (valid && !overwrite)
            return;
        builtFrom = skeletonDataAsset;
        SkeletonData data = skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : new SkeletonData();
        skeleton = new Skeleton(data);
        state = new AnimationState(new AnimationStateData(data));
        valid = true;
    }

    /// <summary>Builds anew when skeletonDataAsset changed since the last build.</summary>
    public void ReInit()
    {
        if (!valid || builtFrom != skeletonDataAsset)
            Initialize(true);
    }

    void LateUpdate()
    {
        if (valid && enabled)
            state.Update(Time.deltaTime * timeScale);
    }
}

/// <summary>
/// An NGUI drag and drop item that tells what happened: OnCloneItem (on the original, with the copy that
/// is dragged instead), then on the dropped item OnReparentAfterDrag (it now sits under a new parent) or
/// OnNotReparentAfterDrag (it went back, or was a copy that vanished).
/// </summary>
public class UIDragDropItemWithEvents : UIDragDropItem
{
    public event Action<GameObject> OnCloneItem;
    public event Action OnReparentAfterDrag;
    public event Action OnNotReparentAfterDrag;

    protected override void OnClone(GameObject original)
    {
        base.OnClone(original);
        UIDragDropItemWithEvents from = original.GetComponent<UIDragDropItemWithEvents>();
        if (from != null && from.OnCloneItem != null)
            from.OnCloneItem(gameObject);
    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        Transform before = mParent;
        bool vanishes = cloneOnDrag;
        base.OnDragDropRelease(surface);
        if (!vanishes && transform.parent != before)
        {
            if (OnReparentAfterDrag != null)
                OnReparentAfterDrag();
        }
        else if (OnNotReparentAfterDrag != null)
            OnNotReparentAfterDrag();
    }
}

/// <summary>A button that shrinks a little while pressed (when enabled).</summary>
public class ButtonAnimation : MonoBehaviour
{
    public float pressedScale = 0.9f;

    [NonSerialized] Vector3 normalScale;
    [NonSerialized] bool pressed;

    void OnPress(bool isPressed)
    {
        if (isPressed == pressed || (isPressed && !enabled))
            return;
        pressed = isPressed;
        if (isPressed)
        {
            normalScale = transform.localScale;
            transform.localScale = normalScale * pressedScale;
        }
        else
            transform.localScale = normalScale;
    }

    void OnDisable()
    {
        if (pressed)
            OnPress(false);
    }
}
