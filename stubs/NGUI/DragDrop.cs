// Stand-in for NGUI's drag and drop: UIDragDropItem (its press/drag-start/drag/drop flow and virtual hooks),
// UIDragDropContainer, UIDragDropRoot and UIDragScrollView, driven by the messages UICamera sends.
using System.Collections.Generic;
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
    public enum Restriction { None, Horizontal, Vertical, PressAndHold }

    public static List<UIDragDropItem> draggedItems = new List<UIDragDropItem>();

    public Restriction restriction = Restriction.None;
    public bool cloneOnDrag = false;
    public bool interactable = true;

    protected Transform mParent;
    protected UIGrid mGrid;
    protected UITable mTable;
    protected UIDragScrollView mDragScrollView;
    protected UIButton mButton;
    protected Collider mCollider;
    protected Collider2D mCollider2D;
    protected bool mPressed;
    protected bool mDragging;
    protected UICamera.MouseOrTouch mTouch;

    public static bool IsDragged(GameObject go)
    {
        foreach (UIDragDropItem d in draggedItems)
            if (d != null && d.gameObject == go) return true;
        return false;
    }

    protected virtual void Awake()
    {
        mCollider = GetComponent<Collider>();
        mCollider2D = GetComponent<Collider2D>();
    }

    protected virtual void OnDisable()
    {
        if (mDragging) StopDragging(UICamera.hoveredObject);
    }

    protected virtual void Start()
    {
        mButton = GetComponent<UIButton>();
        mDragScrollView = GetComponent<UIDragScrollView>();
    }

    protected virtual void OnPress(bool isPressed)
    {
        if (!interactable) return;
        if (isPressed)
        {
            if (!mPressed)
            {
                mTouch = UICamera.currentTouch;
                mPressed = true;
            }
        }
        else if (mPressed && mTouch == UICamera.currentTouch)
        {
            mPressed = false;
            mTouch = null;
        }
    }

    protected virtual void OnDragStart()
    {
        if (!interactable || !enabled || mTouch != UICamera.currentTouch) return;
        if (restriction != Restriction.None)
        {
            Vector2 d = mTouch.totalDelta;
            if (restriction == Restriction.Horizontal && Mathf.Abs(d.x) < Mathf.Abs(d.y)) return;
            if (restriction == Restriction.Vertical && Mathf.Abs(d.x) > Mathf.Abs(d.y)) return;
            // Press-and-hold needs a held touch, which the host's drag does not give.
            if (restriction == Restriction.PressAndHold) return;
        }
        StartDragging();
    }

    // Starts the drag on this item or, with cloneOnDrag, on a copy beside it that takes over the touch.
    // Returns the item being dragged.
    public virtual UIDragDropItem StartDragging()
    {
        if (!interactable || mDragging) return null;
        if (!cloneOnDrag)
        {
            mDragging = true;
            OnDragDropStart();
            return this;
        }
        mPressed = false;
        GameObject clone = NGUITools.AddChild(transform.parent.gameObject, gameObject);
        clone.transform.localPosition = transform.localPosition;
        clone.transform.localRotation = transform.localRotation;
        clone.transform.localScale = transform.localScale;
        UIButtonColor bc = clone.GetComponent<UIButtonColor>();
        if (bc != null) bc.defaultColor = GetComponent<UIButtonColor>().defaultColor;
        if (mTouch != null && mTouch.pressed == gameObject)
        {
            mTouch.current = clone;
            mTouch.pressed = clone;
            mTouch.dragged = clone;
            mTouch.last = clone;
        }
        UIDragDropItem item = clone.GetComponent<UIDragDropItem>();
        item.mTouch = mTouch;
        item.mPressed = true;
        item.mDragging = true;
        item.Start();
        item.OnClone(gameObject);
        item.OnDragDropStart();
        if (UICamera.currentTouch == null) UICamera.currentTouch = mTouch;
        mTouch = null;
        UICamera.Notify(gameObject, "OnPress", false);
        return item;
    }

    // Called on a new clone with the item it was copied from.
    protected virtual void OnClone(GameObject original) { }

    protected virtual void OnDrag(Vector2 delta)
    {
        if (!interactable || !mDragging || !enabled || mTouch != UICamera.currentTouch) return;
        OnDragDropMove(delta);
    }

    protected virtual void OnDragEnd()
    {
        if (!interactable || !enabled || mTouch != UICamera.currentTouch) return;
        StopDragging(UICamera.hoveredObject);
    }

    public void StopDragging(GameObject surface)
    {
        if (!mDragging) return;
        mDragging = false;
        OnDragDropRelease(surface);
    }

    protected virtual void OnDragDropStart()
    {
        if (!draggedItems.Contains(this)) draggedItems.Add(this);
        if (mDragScrollView != null) mDragScrollView.enabled = false;
        if (mButton != null) mButton.isEnabled = false;
        else if (mCollider != null) mCollider.enabled = false;
        else if (mCollider2D != null) mCollider2D.enabled = false;
        mParent = transform.parent;
        mGrid = NGUITools.FindInParents<UIGrid>(mParent);
        mTable = NGUITools.FindInParents<UITable>(mParent);
        if (UIDragDropRoot.root != null) transform.parent = UIDragDropRoot.root;
        Vector3 pos = transform.localPosition;
        pos.z = 0f;
        transform.localPosition = pos;
        if (mTable != null) mTable.repositionNow = true;
        if (mGrid != null) mGrid.repositionNow = true;
    }

    // The item follows the touch.
    protected virtual void OnDragDropMove(Vector2 delta)
    {
        // The delta is ignored and the item jumps to the touch's last world position, while NGUI's
        // item adds the delta to its own position, so here the point where the item was grabbed is
        // not kept under the touch.
        transform.position = UICamera.lastWorldPosition;
    }

    // Drops into the container under the touch (its reparentTarget, else itself), or back where it came from.
    protected virtual void OnDragDropRelease(GameObject surface)
    {
        if (cloneOnDrag)
        {
            NGUITools.Destroy(gameObject);
            return;
        }
        foreach (UIDragScrollView d in GetComponentsInChildren<UIDragScrollView>()) d.scrollView = null;
        if (mButton != null) mButton.isEnabled = true;
        else if (mCollider != null) mCollider.enabled = true;
        else if (mCollider2D != null) mCollider2D.enabled = true;
        UIDragDropContainer container = null;
        for (Transform t = surface != null ? surface.transform : null; t != null && container == null; t = t.parent)
        {
            UIDragDropContainer c = t.GetComponent<UIDragDropContainer>();
            if (c != null && c.enabled) container = c;
        }
        if (container != null)
        {
            transform.parent = container.reparentTarget != null ? container.reparentTarget : container.transform;
            Vector3 pos = transform.localPosition;
            pos.z = 0f;
            transform.localPosition = pos;
        }
        else transform.parent = mParent;
        mParent = transform.parent;
        mGrid = NGUITools.FindInParents<UIGrid>(mParent);
        mTable = NGUITools.FindInParents<UITable>(mParent);
        if (mDragScrollView != null) Invoke("EnableDragScrollView", 0.001f);
        if (mTable != null) mTable.repositionNow = true;
        if (mGrid != null) mGrid.repositionNow = true;
        OnDragDropEnd();
    }

    protected virtual void OnDragDropEnd()
    {
        draggedItems.Remove(this);
    }

    void EnableDragScrollView()
    {
        if (enabled && !mDragging && mDragScrollView != null) mDragScrollView.enabled = true;
    }
}

public class UIDragDropContainer : MonoBehaviour
{
    // Where dropped items go; null means this object.
    public Transform reparentTarget;
}

public class UIDragDropRoot : MonoBehaviour
{
    public static Transform root;

    void OnEnable() { root = transform; }

    void OnDisable()
    {
        if (root == transform) root = null;
    }
}

// Hands presses and drags on its object to the scroll view above it.
public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;

    void OnEnable()
    {
        if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
    }

    void OnPress(bool pressed)
    {
        if (scrollView != null && enabled && gameObject.activeInHierarchy) scrollView.Press(pressed);
    }

    /// <summary>
    /// Only presses and drags reach the scroll view; NGUI's UIDragScrollView also passes the mouse
    /// wheel on through OnScroll, which this stub does not answer.
    /// </summary>
    void OnDrag(Vector2 delta)
    {
        if (scrollView != null && enabled && gameObject.activeInHierarchy) scrollView.Drag();
    }
}
