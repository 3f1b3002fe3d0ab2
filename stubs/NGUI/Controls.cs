// Stand-in for NGUI's controls (no rendering): UIButtonColor/UIButton, UIEventTrigger and UIEventListener answer
// the messages UICamera sends; UIProgressBar/UISlider hold a value; UIInput holds the typed text.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sets the widget's colour at once and knows only the normal and disabled colours; NGUI's
/// UIButtonColor also has hover and pressed colours and tweens between them.
/// </summary>
public class UIButtonColor : MonoBehaviour
{
    public Color disabledColor = Color.grey;
    protected Color mDefaultColor;
    protected bool mInitDone;

    // The colour of the button's widget in its normal state.
    public Color defaultColor
    {
        get
        {
            Init();
            return mDefaultColor;
        }
        set
        {
            Init();
            mDefaultColor = value;
            ApplyColor(isActiveColor);
        }
    }

    protected virtual bool isActiveColor { get { return true; } }

    protected void Init()
    {
        if (mInitDone) return;
        mInitDone = true;
        UIWidget w = GetComponent<UIWidget>();
        mDefaultColor = w != null ? w.color : Color.white;
    }

    protected void ApplyColor(bool normal)
    {
        UIWidget w = GetComponent<UIWidget>();
        if (w != null) w.color = normal ? mDefaultColor : disabledColor;
    }
}

public class UIButton : UIButtonColor
{
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    protected override bool isActiveColor { get { return isEnabled; } }

    // Enabled when the button and its collider are; without a collider (a plain prefab) the button alone decides.
    public bool isEnabled
    {
        get
        {
            if (!enabled) return false;
            Collider c = GetComponent<Collider>();
            if (c != null) return c.enabled;
            Collider2D c2 = GetComponent<Collider2D>();
            return c2 == null || c2.enabled;
        }
        set
        {
            if (isEnabled == value) return;
            Init();
            Collider c = GetComponent<Collider>();
            Collider2D c2 = GetComponent<Collider2D>();
            if (c != null) c.enabled = value;
            else if (c2 != null) c2.enabled = value;
            else enabled = value;
            ApplyColor(value);
        }
    }

    protected virtual void OnClick()
    {
        // Every mouse button clicks here, while NGUI's UIButton skips onClick for right and middle
        // clicks.
        if (current != null || !isEnabled) return;
        current = this;
        try { EventDelegate.Execute(onClick); }
        finally { current = null; }
    }
}

public class UIEventTrigger : MonoBehaviour
{
    public static UIEventTrigger current;

    public List<EventDelegate> onPress = new List<EventDelegate>();
    public List<EventDelegate> onRelease = new List<EventDelegate>();
    public List<EventDelegate> onClick = new List<EventDelegate>();

    void OnPress(bool pressed)
    {
        Run(pressed ? onPress : onRelease);
    }

    void OnClick()
    {
        Run(onClick);
    }

    void Run(List<EventDelegate> list)
    {
        if (current != null) return;
        current = this;
        try { EventDelegate.Execute(list); }
        finally { current = null; }
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;
    public VoidDelegate onDragOver;
    public VoidDelegate onDragOut;

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener l = go.GetComponent<UIEventListener>();
        return l != null ? l : go.AddComponent<UIEventListener>();
    }

    void OnClick()
    {
        if (onClick != null) onClick(gameObject);
    }

    void OnDragOver()
    {
        if (onDragOver != null) onDragOver(gameObject);
    }

    void OnDragOut()
    {
        if (onDragOut != null) onDragOut(gameObject);
    }
}

public class UIProgressBar : MonoBehaviour
{
    public static UIProgressBar current;

    public Transform thumb;
    public UIWidget backgroundWidget;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] protected float mValue = 1f;

    // 0..1; a change moves the thumb along the background and runs onChange.
    public float value
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (mValue == v) return;
            mValue = v;
            // The thumb always runs from the background's left side to its right; NGUI's bar also
            // follows its fill direction, rounds its value to its number of steps and redraws a
            // foreground widget.
            if (thumb != null && backgroundWidget != null)
            {
                Vector3[] s = backgroundWidget.GetSides(null);
                thumb.position = Vector3.Lerp(s[0], s[2], v);
            }
            if (current != null || !gameObject.activeInHierarchy) return;
            current = this;
            try { EventDelegate.Execute(onChange); }
            finally { current = null; }
        }
    }
}

public class UISlider : UIProgressBar
{
}

public class UIInput : MonoBehaviour
{
    public UILabel label;

    [SerializeField] protected string mValue = "";

    public string value
    {
        get { return mValue; }
        set
        {
            mValue = value ?? "";
            if (label != null) label.text = mValue;
        }
    }
}
