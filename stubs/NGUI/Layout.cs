// Stand-in for NGUI's layout (no rendering): UIGrid and UITable place their children, UIScrollView moves its
// clipped panel, SpringPanel eases it, UICenterOnChild/UICenterOnClick centre a child, UIWrapContent recycles rows.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public delegate void OnReposition();

    public enum Arrangement { Horizontal, Vertical }

    /// <summary>
    /// There is no Custom entry and no onCustomSort here, unlike NGUI's UIGrid.
    /// </summary>
    public enum Sorting { None, Alphabetic, Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    // Inactive children take no cell (NGUI's prefabs of this game rely on it).
    public bool hideInactive = true;
    public OnReposition onReposition;

    protected bool mReposition;

    /// <summary>
    /// Only raises the flag; NGUI's UIGrid also re-enables the component, so here a disabled grid
    /// lays out only once it is enabled again.
    /// </summary>
    public bool repositionNow { set { if (value) mReposition = true; } }

    internal static int SortByName(Transform a, Transform b) { return string.Compare(a.name, b.name); }

    internal static int SortHorizontal(Transform a, Transform b) { return a.localPosition.x.CompareTo(b.localPosition.x); }

    internal static int SortVertical(Transform a, Transform b) { return b.localPosition.y.CompareTo(a.localPosition.y); }

    // The children that take a cell, in layout order (dragged items are left out).
    public List<Transform> GetChildList()
    {
        Transform myTrans = transform;
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < myTrans.childCount; ++i)
        {
            Transform t = myTrans.GetChild(i);
            if ((!hideInactive || t.gameObject.activeSelf) && !UIDragDropItem.IsDragged(t.gameObject)) list.Add(t);
        }
        if (sorting == Sorting.Alphabetic) NGUIMath.StableSort(list, SortByName);
        else if (sorting == Sorting.Horizontal) NGUIMath.StableSort(list, SortHorizontal);
        else if (sorting == Sorting.Vertical) NGUIMath.StableSort(list, SortVertical);
        return list;
    }

    public Transform GetChild(int index)
    {
        List<Transform> list = GetChildList();
        return index >= 0 && index < list.Count ? list[index] : null;
    }

    protected virtual void Start() { Reposition(); }

    protected virtual void Update()
    {
        if (mReposition) Reposition();
    }

    public virtual void Reposition()
    {
        mReposition = false;
        List<Transform> list = GetChildList();
        int x = 0, y = 0, maxX = 0, maxY = 0;
        foreach (Transform t in list)
        {
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, z)
                : new Vector3(cellWidth * y, -cellHeight * x, z);
            maxX = Mathf.Max(maxX, x);
            maxY = Mathf.Max(maxY, y);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
        if (pivot != UIWidget.Pivot.TopLeft)
        {
            Vector2 po = NGUIMath.GetPivotOffset(pivot);
            float fx, fy;
            if (arrangement == Arrangement.Horizontal)
            {
                fx = Mathf.Lerp(0f, maxX * cellWidth, po.x);
                fy = Mathf.Lerp(-maxY * cellHeight, 0f, po.y);
            }
            else
            {
                fx = Mathf.Lerp(0f, maxY * cellWidth, po.x);
                fy = Mathf.Lerp(-maxX * cellHeight, 0f, po.y);
            }
            foreach (Transform t in list)
            {
                Vector3 p = t.localPosition;
                t.localPosition = new Vector3(p.x - fx, p.y - fy, p.z);
            }
        }
        if (onReposition != null) onReposition();
    }
}

public class UITable : MonoBehaviour
{
    public delegate void OnReposition();

    public enum Direction { Down, Up }

    public enum Sorting { None, Alphabetic, Horizontal, Vertical }

    public int columns = 0;
    public Direction direction = Direction.Down;
    public Sorting sorting = Sorting.None;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public UIWidget.Pivot cellAlignment = UIWidget.Pivot.TopLeft;
    public bool hideInactive = true;
    public Vector2 padding = Vector2.zero;
    public OnReposition onReposition;

    protected bool mReposition;

    public bool repositionNow { set { if (value) mReposition = true; } }

    public List<Transform> GetChildList()
    {
        Transform myTrans = transform;
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < myTrans.childCount; ++i)
        {
            Transform t = myTrans.GetChild(i);
            if ((!hideInactive || t.gameObject.activeSelf) && !UIDragDropItem.IsDragged(t.gameObject)) list.Add(t);
        }
        if (sorting == Sorting.Alphabetic) NGUIMath.StableSort(list, UIGrid.SortByName);
        else if (sorting == Sorting.Horizontal) NGUIMath.StableSort(list, UIGrid.SortHorizontal);
        else if (sorting == Sorting.Vertical) NGUIMath.StableSort(list, UIGrid.SortVertical);
        return list;
    }

    protected virtual void Start() { Reposition(); }

    protected virtual void LateUpdate()
    {
        if (mReposition) Reposition();
    }

    // Cells sized by their widgets' bounds, in rows of `columns` (0 = one row), then shifted to the pivot.
    public virtual void Reposition()
    {
        mReposition = false;
        List<Transform> children = GetChildList();
        if (children.Count > 0) RepositionVariableSize(children);
        if (onReposition != null) onReposition();
    }

    void RepositionVariableSize(List<Transform> children)
    {
        float xOffset = 0f, yOffset = 0f;
        int cols = columns > 0 ? children.Count / columns + 1 : 1;
        int rows = columns > 0 ? columns : children.Count;
        Bounds[,] bounds = new Bounds[cols, rows];
        Bounds[] boundsRows = new Bounds[rows];
        Bounds[] boundsCols = new Bounds[cols];
        int x = 0, y = 0;
        foreach (Transform t in children)
        {
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t, t, !hideInactive);
            Vector3 scale = t.localScale;
            b.SetMinMax(Vector3.Scale(b.min, scale), Vector3.Scale(b.max, scale));
            bounds[y, x] = b;
            boundsRows[x].Encapsulate(b);
            boundsCols[y].Encapsulate(b);
            if (++x >= columns && columns > 0)
            {
                x = 0;
                ++y;
            }
        }
        x = 0;
        y = 0;
        Vector2 po = NGUIMath.GetPivotOffset(cellAlignment);
        foreach (Transform t in children)
        {
            Bounds b = bounds[y, x], br = boundsRows[x], bc = boundsCols[y];
            Vector3 pos = t.localPosition;
            pos.x = xOffset + b.extents.x - b.center.x;
            pos.x -= Mathf.Lerp(0f, b.max.x - b.min.x - br.max.x + br.min.x, po.x) - padding.x;
            if (direction == Direction.Down)
            {
                pos.y = -yOffset - b.extents.y - b.center.y;
                pos.y += Mathf.Lerp(b.max.y - b.min.y - bc.max.y + bc.min.y, 0f, po.y) - padding.y;
            }
            else
            {
                pos.y = yOffset + b.extents.y - b.center.y;
                pos.y -= Mathf.Lerp(0f, b.max.y - b.min.y - bc.max.y + bc.min.y, po.y) - padding.y;
            }
            xOffset += br.size.x + padding.x * 2f;
            t.localPosition = pos;
            if (++x >= columns && columns > 0)
            {
                x = 0;
                ++y;
                xOffset = 0f;
                yOffset += bc.size.y + padding.y * 2f;
            }
        }
        if (pivot != UIWidget.Pivot.TopLeft)
        {
            po = NGUIMath.GetPivotOffset(pivot);
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, transform, !hideInactive);
            float fx = Mathf.Lerp(0f, b.size.x, po.x), fy = Mathf.Lerp(-b.size.y, 0f, po.y);
            Transform myTrans = transform;
            for (int i = 0; i < myTrans.childCount; ++i)
            {
                Transform t = myTrans.GetChild(i);
                Vector3 p = t.localPosition;
                t.localPosition = new Vector3(p.x - fx, p.y - fy, p.z);
            }
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    public delegate void OnDragNotification();

    public enum Movement { Horizontal, Vertical, Unrestricted }

    public Movement movement = Movement.Horizontal;
    public OnDragNotification onDragFinished;

    bool mPressed, mDragStarted;
    Vector3 mLastPos;

    public UIPanel panel { get { return GetComponent<UIPanel>(); } }

    public bool canMoveHorizontally { get { return movement != Movement.Vertical; } }

    public bool canMoveVertically { get { return movement != Movement.Horizontal; } }

    // Bounds of the content in the panel's space.
    public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform, false); } }

    // Moves the content by relative (panel space); the clip region stays where it is on screen.
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        UIPanel p = panel;
        if (p != null) p.clipOffset = new Vector2(p.clipOffset.x - relative.x, p.clipOffset.y - relative.y);
    }

    public void MoveAbsolute(Vector3 absolute)
    {
        MoveRelative(transform.InverseTransformPoint(absolute) - transform.InverseTransformPoint(Vector3.zero));
    }

    // Scrolls back to the start: the content's top-left against the clip region's top-left.
    public void ResetPosition()
    {
        UIPanel p = panel;
        if (p == null) return;
        Bounds b = bounds;
        if (b.min.x == b.max.x || b.min.y == b.max.y) return;
        Vector4 clip = p.finalClipRegion;
        float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
        float left = b.min.x + hx, top = b.max.y - hy;
        if (p.clipping == UIDrawCall.Clipping.SoftClip)
        {
            left -= p.clipSoftness.x;
            top += p.clipSoftness.y;
        }
        Vector3 d = new Vector3(canMoveHorizontally ? clip.x - left : 0f, canMoveVertically ? clip.y - top : 0f, 0f);
        if (d.sqrMagnitude > 0f) MoveRelative(d);
    }

    // A touch on the content (from UIDragScrollView): the drag follows UICamera.lastWorldPosition.
    public void Press(bool pressed)
    {
        if (pressed)
        {
            mPressed = true;
            mDragStarted = false;
            mLastPos = UICamera.lastWorldPosition;
            return;
        }
        if (!mPressed) return;
        mPressed = false;
        if (mDragStarted)
        {
            mDragStarted = false;
            if (onDragFinished != null) onDragFinished();
        }
    }

    /// <summary>
    /// The content moves exactly with the touch: NGUI's UIScrollView also keeps momentum after
    /// release and holds the content within the panel, neither of which happens here, so content
    /// can be dragged past its ends.
    /// </summary>
    public void Drag()
    {
        if (!mPressed) return;
        mDragStarted = true;
        Vector3 offset = UICamera.lastWorldPosition - mLastPos;
        mLastPos = UICamera.lastWorldPosition;
        if (!canMoveHorizontally) offset.x = 0f;
        if (!canMoveVertically) offset.y = 0f;
        offset.z = 0f;
        if (offset != Vector3.zero) MoveAbsolute(offset);
    }
}

// Eases a scroll view's panel to a target position (keeping the clip region in place), then reports.
public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }

    void Update()
    {
        Vector3 before = transform.localPosition;
        Vector3 after = NGUIMath.SpringLerp(before, target, strength, RealTime.deltaTime);
        bool done = (after - target).sqrMagnitude < 0.01f;
        if (done)
        {
            after = target;
            enabled = false;
        }
        Step(after - before);
        if (done && onFinished != null) onFinished();
    }

    internal void Step(Vector3 offset)
    {
        UIScrollView sv = GetComponent<UIScrollView>();
        if (sv != null) sv.MoveRelative(offset);
        else transform.localPosition += offset;
    }
}

public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);

    public float springStrength = 8f;
    public SpringPanel.OnFinished onFinished;
    public OnCenterCallback onCenter;

    UIScrollView mScrollView;
    GameObject mCenteredObject;

    public GameObject centeredObject { get { return mCenteredObject; } }

    void Start() { Recenter(); }

    void OnEnable()
    {
        if (mScrollView != null) Recenter();
    }

    void OnDragFinished()
    {
        if (enabled) Recenter();
    }

    bool FindScrollView()
    {
        if (mScrollView != null) return true;
        mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
        if (mScrollView == null) return false;
        mScrollView.onDragFinished += OnDragFinished;
        return true;
    }

    Vector3 PanelCenter()
    {
        Vector3[] c = mScrollView.panel.worldCorners;
        return (c[2] + c[0]) * 0.5f;
    }

    // Centres on the child nearest to the panel's centre.
    public void Recenter()
    {
        // Only the nearest child counts; NGUI's UICenterOnChild can also move on to the next or
        // previous child after a fast swipe through its nextPageThreshold, which this stub lacks.
        if (!FindScrollView() || mScrollView.panel == null || transform.childCount == 0) return;
        Vector3 center = PanelCenter();
        UIGrid grid = GetComponent<UIGrid>();
        List<Transform> list = grid != null ? grid.GetChildList() : new List<Transform>();
        if (grid == null)
            for (int i = 0; i < transform.childCount; ++i) list.Add(transform.GetChild(i));
        float min = float.MaxValue;
        Transform closest = null;
        foreach (Transform t in list)
        {
            if (!t.gameObject.activeInHierarchy) continue;
            float d = (t.position - center).sqrMagnitude;
            if (d < min)
            {
                min = d;
                closest = t;
            }
        }
        CenterOn(closest, center, true);
    }

    public void CenterOn(Transform target) { CenterOn(target, true); }

    // This game's NGUI adds the second argument: false moves there at once (onFinished still runs), true springs.
    public void CenterOn(Transform target, bool animated)
    {
        if (FindScrollView() && mScrollView.panel != null) CenterOn(target, PanelCenter(), animated);
    }

    void CenterOn(Transform target, Vector3 panelCenter, bool animated)
    {
        if (target == null || mScrollView == null || mScrollView.panel == null)
        {
            mCenteredObject = null;
            if (onCenter != null) onCenter(null);
            return;
        }
        Transform panelTrans = mScrollView.panel.transform;
        mCenteredObject = target.gameObject;
        Vector3 offset = panelTrans.InverseTransformPoint(target.position) - panelTrans.InverseTransformPoint(panelCenter);
        if (!mScrollView.canMoveHorizontally) offset.x = 0f;
        if (!mScrollView.canMoveVertically) offset.y = 0f;
        offset.z = 0f;
        if (animated)
        {
            SpringPanel.Begin(panelTrans.gameObject, panelTrans.localPosition - offset, springStrength).onFinished = onFinished;
        }
        else
        {
            SpringPanel sp = panelTrans.GetComponent<SpringPanel>();
            if (sp != null) sp.enabled = false;
            mScrollView.MoveRelative(-offset);
            if (onFinished != null) onFinished();
        }
        if (onCenter != null) onCenter(mCenteredObject);
    }
}

public class UICenterOnClick : MonoBehaviour
{
    void OnClick()
    {
        // Without an enabled UICenterOnChild above, nothing happens; NGUI's UICenterOnClick with
        // no UICenterOnChild above springs the clipped panel to this object itself.
        if (!enabled) return;
        UICenterOnChild center = NGUITools.FindInParents<UICenterOnChild>(gameObject);
        if (center != null && center.enabled) center.CenterOn(transform);
    }
}

// Recycles a few rows over a long list: as the scroll view moves, rows that leave one end wrap to the other and
// onInitializeItem fills them for their real index.
public class UIWrapContent : MonoBehaviour
{
    public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

    public int itemSize = 100;
    public int minIndex = 0;
    public int maxIndex = 0;
    public bool hideInactive = false;
    public OnInitializeItem onInitializeItem;

    UIPanel mPanel;
    UIScrollView mScroll;
    bool mHorizontal;
    bool mFirstTime = true;
    readonly List<Transform> mChildren = new List<Transform>();

    protected virtual void Start()
    {
        SortBasedOnScrollMovement();
        WrapContent();
        mFirstTime = false;
    }

    bool CacheScrollView()
    {
        if (mScroll != null) return true;
        mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
        mScroll = mPanel != null ? mPanel.GetComponent<UIScrollView>() : null;
        if (mScroll == null) return false;
        // Any movement but Horizontal counts as vertical, so an Unrestricted view wraps along y;
        // NGUI's UIWrapContent does not work with an Unrestricted scroll view.
        mHorizontal = mScroll.movement == UIScrollView.Movement.Horizontal;
        mPanel.onClipMove += p => WrapContent();
        return true;
    }

    public void SortBasedOnScrollMovement()
    {
        if (!CacheScrollView()) return;
        mChildren.Clear();
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform t = transform.GetChild(i);
            if (!hideInactive || t.gameObject.activeInHierarchy) mChildren.Add(t);
        }
        NGUIMath.StableSort(mChildren, mHorizontal ? (System.Comparison<Transform>)UIGrid.SortHorizontal : UIGrid.SortVertical);
        for (int i = 0; i < mChildren.Count; ++i)
        {
            Transform t = mChildren[i];
            t.localPosition = mHorizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
            UpdateItem(t, i);
        }
    }

    public void WrapContent()
    {
        // There is no culling: rows outside the panel stay active, where NGUI's cullContent, when
        // on, deactivates them.
        if (!CacheScrollView() || mChildren.Count == 0) return;
        float extents = itemSize * mChildren.Count * 0.5f, ext2 = extents * 2f;
        Vector3[] corners = mPanel.worldCorners;
        Vector3 center = Vector3.Lerp(transform.InverseTransformPoint(corners[0]), transform.InverseTransformPoint(corners[2]), 0.5f);
        for (int i = 0; i < mChildren.Count; ++i)
        {
            Transform t = mChildren[i];
            if (t == null) continue;
            Vector3 pos = t.localPosition;
            float distance = mHorizontal ? pos.x - center.x : pos.y - center.y;
            float shift = distance < -extents ? ext2 : distance > extents ? -ext2 : 0f;
            if (shift != 0f)
            {
                if (mHorizontal) pos.x += shift;
                else pos.y += shift;
                int realIndex = Mathf.RoundToInt((mHorizontal ? pos.x : pos.y) / itemSize);
                if (minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex))
                {
                    t.localPosition = pos;
                    UpdateItem(t, i);
                }
            }
            else if (mFirstTime) UpdateItem(t, i);
        }
    }

    void UpdateItem(Transform item, int index)
    {
        if (onInitializeItem == null) return;
        int realIndex = mScroll.movement == UIScrollView.Movement.Vertical
            ? Mathf.RoundToInt(item.localPosition.y / itemSize)
            : Mathf.RoundToInt(item.localPosition.x / itemSize);
        onInitializeItem(item.gameObject, index, realIndex);
    }
}
