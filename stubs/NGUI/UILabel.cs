// Stand-in for NGUI's UILabel (no rendering): keeps the text and sizes itself from a plain glyph metric
// (a character is half the font size wide, a line is the font size high), as its overflow method asks.
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

    [SerializeField] protected string mText = "";
    [SerializeField] protected int mFontSize = 16;
    [SerializeField] protected Overflow mOverflow = Overflow.ShrinkContent;
    [SerializeField] protected int mOverflowWidth = 0;
    int mFinalFontSize;

    public string text
    {
        get { return mText; }
        set
        {
            mText = value ?? "";
            ProcessText();
        }
    }

    public int fontSize
    {
        get { return mFontSize; }
        set
        {
            mFontSize = Mathf.Clamp(value, 0, 256);
            ProcessText();
        }
    }

    public int finalFontSize
    {
        get
        {
            ProcessText();
            return mFinalFontSize;
        }
    }

    public Overflow overflowMethod
    {
        get { return mOverflow; }
        set
        {
            mOverflow = value;
            ProcessText();
        }
    }

    // The widest a ResizeFreely label may grow before it wraps (0 = no limit).
    public int overflowWidth
    {
        get { return mOverflowWidth; }
        set
        {
            mOverflowWidth = Mathf.Max(value, 0);
            ProcessText();
        }
    }

    protected override void OnUpdate() { ProcessText(); }

    // Lays the text out at a given font size: returns the printed size in pixels, wrapping at maxWidth (0 = none).
    static Vector2 Measure(string text, int size, float maxWidth)
    {
        float glyph = size * 0.5f, widest = 0f;
        int lines = 0;
        foreach (string para in text.Split('\n'))
        {
            int chars = para.Length;
            int perLine = maxWidth > 0f && glyph > 0f ? Mathf.Max(1, Mathf.FloorToInt(maxWidth / glyph)) : Mathf.Max(chars, 1);
            int count = chars == 0 ? 1 : (chars + perLine - 1) / perLine;
            lines += count;
            widest = Mathf.Max(widest, Mathf.Min(chars, perLine) * glyph);
        }
        return new Vector2(widest, lines * size);
    }

    void ProcessText()
    {
        mFinalFontSize = mFontSize;
        switch (mOverflow)
        {
            case Overflow.ResizeFreely:
                {
                    Vector2 s = Measure(mText, mFontSize, mOverflowWidth);
                    SetDimensions(Mathf.CeilToInt(s.x), Mathf.CeilToInt(s.y));
                    break;
                }
            case Overflow.ResizeHeight:
                SetDimensions(mWidth, Mathf.CeilToInt(Measure(mText, mFontSize, mWidth).y));
                break;
            case Overflow.ShrinkContent:
                while (mFinalFontSize > 1)
                {
                    Vector2 s = Measure(mText, mFinalFontSize, mWidth);
                    if (s.y <= mHeight) break;
                    --mFinalFontSize;
                }
                break;
        }
    }
}
