// Stand-in for NGUI's UIPanel and UIRoot (no rendering): the panel keeps depth, alpha and its clip region
// (moved by clipOffset); the root scales the UI so the screen is activeHeight virtual pixels high.
using UnityEngine;

/// <summary>
/// Keeps a panel's depth, alpha and clip rectangle as plain values with nothing drawn, and scales
/// the root so the screen height spans two world units. When clipping, finalClipRegion, GetViewSize
/// and worldCorners come from the clip range; otherwise they come from the screen size in the
/// root's virtual pixels. UIDrawCall here only carries the Clipping enum, whereas NGUI's UIDrawCall
/// is a component that renders the panel's geometry.
/// </summary>
public class UIDrawCall
{
    public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }
}

public class UIPanel : UIRect
{
    public delegate void OnClippingMoved(UIPanel panel);

    public OnClippingMoved onClipMove;

    [SerializeField] protected float mAlpha = 1f;
    [SerializeField] protected int mDepth = 0;
    [SerializeField] protected UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
    [SerializeField] protected Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
    [SerializeField] protected Vector2 mClipSoftness = new Vector2(4f, 4f);
    [SerializeField] protected Vector2 mClipOffset = Vector2.zero;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public UIDrawCall.Clipping clipping
    {
        get { return mClipping; }
        set { mClipping = value; }
    }

    // Clip rectangle in the panel's space: center x, y and size z (width), w (height), before clipOffset.
    public Vector4 baseClipRegion
    {
        get { return mClipRange; }
        set { mClipRange = value; }
    }

    public Vector2 clipSoftness
    {
        get { return mClipSoftness; }
        set { mClipSoftness = value; }
    }

    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set
        {
            if (mClipOffset == value) return;
            mClipOffset = value;
            if (onClipMove != null) onClipMove(this);
        }
    }

    // The clip rectangle actually shown (the screen when not clipping), in the panel's space.
    public Vector4 finalClipRegion
    {
        get
        {
            if (mClipping != UIDrawCall.Clipping.None)
                return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
            Vector2 size = GetWindowSize();
            UIRoot rt = root;
            Vector3 c = rt != null ? transform.InverseTransformPoint(rt.transform.position) : Vector3.zero;
            float scale = rt != null ? rt.transform.localScale.x / Mathf.Max(transform.lossyScale.x, 1e-6f) : 1f;
            return new Vector4(c.x, c.y, size.x * scale, size.y * scale);
        }
    }

    public float height { get { return GetViewSize().y; } }

    public Vector2 GetViewSize()
    {
        if (mClipping != UIDrawCall.Clipping.None) return new Vector2(mClipRange.z, mClipRange.w);
        return GetWindowSize();
    }

    // Screen size in the root's virtual pixels.
    public Vector2 GetWindowSize()
    {
        UIRoot rt = root;
        Vector2 size = new Vector2(Screen.width, Screen.height);
        if (rt != null) size *= rt.activeHeight / (float)Screen.height;
        return size;
    }

    public override Vector3[] worldCorners
    {
        get
        {
            Vector4 r = finalClipRegion;
            float x0 = r.x - 0.5f * r.z, y0 = r.y - 0.5f * r.w, x1 = x0 + r.z, y1 = y0 + r.w;
            Transform t = transform;
            return new[]
            {
                t.TransformPoint(x0, y0, 0f), t.TransformPoint(x0, y1, 0f),
                t.TransformPoint(x1, y1, 0f), t.TransformPoint(x1, y0, 0f)
            };
        }
    }

    // Nothing is drawn, so there are no draw calls to rebuild.
    public void Refresh() { }

    protected override void OnAnchor()
    {
        if (mClipping == UIDrawCall.Clipping.None) return;
        Transform t = transform;
        Transform parent = t.parent;
        Vector3 pos = t.localPosition;
        Vector4 r = mClipRange;
        float cx = pos.x + r.x + mClipOffset.x, cy = pos.y + r.y + mClipOffset.y;
        float lt = AnchorSide(leftAnchor, parent, true, cx - 0.5f * r.z);
        float rt = AnchorSide(rightAnchor, parent, true, cx + 0.5f * r.z);
        float bt = AnchorSide(bottomAnchor, parent, false, cy - 0.5f * r.w);
        float tt = AnchorSide(topAnchor, parent, false, cy + 0.5f * r.w);
        float w = Mathf.Max(rt - lt, Mathf.Max(2f, mClipSoftness.x));
        float h = Mathf.Max(tt - bt, Mathf.Max(2f, mClipSoftness.y));
        mClipRange = new Vector4(Mathf.Lerp(lt, rt, 0.5f) - pos.x - mClipOffset.x, Mathf.Lerp(bt, tt, 0.5f) - pos.y - mClipOffset.y, w, h);
    }
}

public class UIRoot : MonoBehaviour
{
    public enum Scaling { Flexible, Constrained, ConstrainedOnMobiles }

    public Scaling scalingStyle = Scaling.Constrained;
    public int manualWidth = 1280;
    public int manualHeight = 720;
    public int minimumHeight = 320;
    public int maximumHeight = 1536;
    public bool fitWidth = false;
    public bool fitHeight = true;

    public int activeHeight
    {
        get
        {
            float sw = Mathf.Max(Screen.width, 1), sh = Mathf.Max(Screen.height, 1);
            if (scalingStyle == Scaling.Flexible)
                return Mathf.Clamp(Mathf.RoundToInt(sh), minimumHeight, maximumHeight);
            float aspect = sw / sh, initial = manualWidth / (float)manualHeight;
            if (fitWidth && fitHeight) return initial > aspect ? Mathf.RoundToInt(manualWidth / aspect) : manualHeight;
            if (fitWidth) return Mathf.RoundToInt(manualWidth / aspect);
            if (fitHeight) return manualHeight;
            return initial > aspect ? manualHeight : Mathf.RoundToInt(manualWidth / aspect);
        }
    }

    protected virtual void Awake() { UpdateScale(); }

    protected virtual void Start() { UpdateScale(); }

    void Update() { UpdateScale(); }

    // The screen height maps to 2 world units (an orthographic camera of size 1).
    public void UpdateScale()
    {
        float size = 2f / Mathf.Max(activeHeight, 1);
        Vector3 ls = transform.localScale;
        if (Mathf.Abs(ls.x - size) > 1e-7f || Mathf.Abs(ls.y - size) > 1e-7f || Mathf.Abs(ls.z - size) > 1e-7f)
            transform.localScale = new Vector3(size, size, size);
    }
}
