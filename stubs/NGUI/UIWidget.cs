// Stand-in for NGUI's UIWidget (no rendering): colour, size, depth, pivot and the geometry read back from them.
using UnityEngine;

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth = 0;

    public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
    public float aspectRatio = 1f;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public virtual int minWidth { get { return 2; } }

    public virtual int minHeight { get { return 2; } }

    public int width
    {
        get { return mWidth; }
        set
        {
            if (value < minWidth) value = minWidth;
            if (mWidth == value || keepAspectRatio == AspectRatioSource.BasedOnHeight) return;
            if (leftAnchor.target != null && rightAnchor.target != null)
            {
                // Keep the new size under the anchors, growing away from the pivot like NGUI.
                int d = value - mWidth;
                float px = pivotOffset.x;
                leftAnchor.absolute -= Mathf.RoundToInt(d * px);
                rightAnchor.absolute += d - Mathf.RoundToInt(d * px);
            }
            SetDimensions(value, mHeight);
        }
    }

    public int height
    {
        get { return mHeight; }
        set
        {
            if (value < minHeight) value = minHeight;
            if (mHeight == value || keepAspectRatio == AspectRatioSource.BasedOnWidth) return;
            if (bottomAnchor.target != null && topAnchor.target != null)
            {
                int d = value - mHeight;
                float py = pivotOffset.y;
                bottomAnchor.absolute -= Mathf.RoundToInt(d * py);
                topAnchor.absolute += d - Mathf.RoundToInt(d * py);
            }
            SetDimensions(mWidth, value);
        }
    }

    public void SetDimensions(int w, int h)
    {
        mWidth = Mathf.Max(w, minWidth);
        mHeight = Mathf.Max(h, minHeight);
        if (keepAspectRatio == AspectRatioSource.BasedOnWidth) mHeight = Mathf.RoundToInt(mWidth / aspectRatio);
        else if (keepAspectRatio == AspectRatioSource.BasedOnHeight) mWidth = Mathf.RoundToInt(mHeight * aspectRatio);
        else aspectRatio = mWidth / (float)mHeight;
    }

    // Changing the pivot keeps the widget where it is on screen: the transform moves to the new pivot point.
    public Pivot pivot
    {
        get { return mPivot; }
        set
        {
            if (mPivot == value) return;
            Vector3 before = worldCorners[0];
            mPivot = value;
            Vector3 after = worldCorners[0];
            Transform t = transform;
            Vector3 pos = t.position;
            float z = t.localPosition.z;
            pos.x += before.x - after.x;
            pos.y += before.y - after.y;
            t.position = pos;
            pos = t.localPosition;
            pos.x = Mathf.Round(pos.x);
            pos.y = Mathf.Round(pos.y);
            pos.z = z;
            t.localPosition = pos;
        }
    }

    public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }

    public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

    public virtual Vector3[] localCorners
    {
        get
        {
            Vector2 o = pivotOffset;
            float x0 = -o.x * mWidth, y0 = -o.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
            return new[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
        }
    }

    public override Vector3[] worldCorners
    {
        get
        {
            Vector3[] c = localCorners;
            Transform t = transform;
            for (int i = 0; i < 4; ++i) c[i] = t.TransformPoint(c[i]);
            return c;
        }
    }

    public Bounds CalculateBounds() { return CalculateBounds(null); }

    public Bounds CalculateBounds(Transform relativeParent)
    {
        Vector3[] c = relativeParent == null ? localCorners : worldCorners;
        if (relativeParent != null)
            for (int i = 0; i < 4; ++i) c[i] = relativeParent.InverseTransformPoint(c[i]);
        Bounds b = new Bounds(c[0], Vector3.zero);
        for (int i = 1; i < 4; ++i) b.Encapsulate(c[i]);
        return b;
    }

    public virtual void MakePixelPerfect()
    {
        Transform t = transform;
        Vector3 pos = t.localPosition;
        t.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
        Vector3 ls = t.localScale;
        t.localScale = new Vector3(Mathf.Sign(ls.x), Mathf.Sign(ls.y), 1f);
    }

    protected override void OnAnchor()
    {
        Transform t = transform;
        Transform parent = t.parent;
        Vector3 pos = t.localPosition;
        Vector2 pvt = pivotOffset;
        // A target without a UIRect counts as a single point here, even a camera, whereas NGUI
        // anchors to the edges of the camera's view.
        float lt = AnchorSide(leftAnchor, parent, true, pos.x - pvt.x * mWidth);
        float rt = AnchorSide(rightAnchor, parent, true, pos.x - pvt.x * mWidth + mWidth);
        float bt = AnchorSide(bottomAnchor, parent, false, pos.y - pvt.y * mHeight);
        float tt = AnchorSide(topAnchor, parent, false, pos.y - pvt.y * mHeight + mHeight);
        Vector3 newPos = new Vector3(Mathf.Round(Mathf.Lerp(lt, rt, pvt.x)), Mathf.Round(Mathf.Lerp(bt, tt, pvt.y)), pos.z);
        int w = Mathf.FloorToInt(rt - lt + 0.5f);
        int h = Mathf.FloorToInt(tt - bt + 0.5f);
        if (keepAspectRatio != AspectRatioSource.Free && aspectRatio != 0f)
        {
            if (keepAspectRatio == AspectRatioSource.BasedOnHeight) w = Mathf.RoundToInt(h * aspectRatio);
            else h = Mathf.RoundToInt(w / aspectRatio);
        }
        if (w < minWidth) w = minWidth;
        if (h < minHeight) h = minHeight;
        if ((pos - newPos).sqrMagnitude > 0.001f) t.localPosition = newPos;
        mWidth = w;
        mHeight = h;
    }
}
