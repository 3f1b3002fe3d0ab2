// Stand-in for NGUI's UIRect (no rendering): anchors that place a rectangle against its targets' sides.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    [System.Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;

        public AnchorPoint() { }

        public AnchorPoint(float relative) { this.relative = relative; }

        public UIRect rect { get { return target != null ? target.GetComponent<UIRect>() : null; } }

        // The target's four side midpoints (left, top, right, bottom) in relativeTo's space, or null when the
        // target has no rectangle (it is then a single point).
        public Vector3[] GetSides(Transform relativeTo)
        {
            UIRect r = rect;
            return r != null ? r.GetSides(relativeTo) : null;
        }
    }

    public AnchorPoint leftAnchor = new AnchorPoint(0f);
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(0f);
    public AnchorPoint topAnchor = new AnchorPoint(1f);

    public abstract float alpha { get; set; }

    // Bottom-left, top-left, top-right, bottom-right in world space.
    public abstract Vector3[] worldCorners { get; }

    public bool isAnchored
    {
        get { return leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null; }
    }

    public UIRoot root { get { return NGUITools.FindInParents<UIRoot>(gameObject); } }

    public virtual Vector3[] GetSides(Transform relativeTo)
    {
        Vector3[] wc = worldCorners;
        Vector3[] s = new Vector3[4];
        s[0] = Vector3.Lerp(wc[0], wc[1], 0.5f);
        s[1] = Vector3.Lerp(wc[1], wc[2], 0.5f);
        s[2] = Vector3.Lerp(wc[2], wc[3], 0.5f);
        s[3] = Vector3.Lerp(wc[0], wc[3], 0.5f);
        if (relativeTo != null)
            for (int i = 0; i < 4; ++i) s[i] = relativeTo.InverseTransformPoint(s[i]);
        return s;
    }

    // Anchor targets are looked up when used, so there is nothing cached to refresh.
    public virtual void ParentHasChanged() { }

    public void ResetAnchors() { }

    public void UpdateAnchors()
    {
        if (isAnchored) OnAnchor();
    }

    public void ResetAndUpdateAnchors()
    {
        ResetAnchors();
        UpdateAnchors();
    }

    // NGUI updates anchors on every frame; Update is public because the scripts call it to refresh at once.
    public void Update()
    {
        if (isAnchored) OnAnchor();
        OnUpdate();
    }

    protected virtual void OnUpdate() { }

    protected abstract void OnAnchor();

    // One side's coordinate in the parent's space (horizontal: x of left/right, vertical: y of bottom/top);
    // fallback is used when the side has no target.
    protected float AnchorSide(AnchorPoint a, Transform parent, bool horizontal, float fallback)
    {
        if (a.target == null) return fallback;
        Vector3[] sides = a.GetSides(parent);
        if (sides != null)
        {
            return horizontal ? Mathf.Lerp(sides[0].x, sides[2].x, a.relative) + a.absolute
                              : Mathf.Lerp(sides[3].y, sides[1].y, a.relative) + a.absolute;
        }
        Vector3 p = parent != null ? parent.InverseTransformPoint(a.target.position) : a.target.position;
        return (horizontal ? p.x : p.y) + a.absolute;
    }
}
