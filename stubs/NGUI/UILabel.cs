// Stand-in for NGUI: UILabel, a widget keeping its text and font size.
using UnityEngine;

public class UILabel : UIWidget
{
    [SerializeField] string mText = "";
    [SerializeField] int mFontSize = 16;

    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }

    public int fontSize
    {
        get { return mFontSize; }
        set { mFontSize = Mathf.Clamp(value, 0, 256); }
    }
}
