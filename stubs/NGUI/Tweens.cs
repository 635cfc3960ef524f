// Stand-in for NGUI: TweenAlpha, TweenColor, TweenPosition, TweenScale, TweenWidth, TweenHeight and TweenOffset.
using UnityEngine;

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    UIRect cachedRect
    {
        get
        {
            UIRect r = GetComponent<UIRect>();
            return r != null ? r : GetComponentInChildren<UIRect>();
        }
    }

    public float value
    {
        get { return cachedRect != null ? cachedRect.alpha : 1f; }
        set
        {
            if (cachedRect != null)
            {
                cachedRect.alpha = value;
            }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.Lerp(from, to, factor);
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    public Color value
    {
        get
        {
            UIWidget w = GetComponent<UIWidget>();
            return w != null ? w.color : Color.white;
        }
        set
        {
            // Only a UIWidget's color is read and written, and white is returned without one;
            // NGUI's TweenColor can also tint other components, such as a light or a renderer's
            // material.
            UIWidget w = GetComponent<UIWidget>();
            if (w != null)
            {
                w.color = value;
            }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Color.Lerp(from, to, factor);
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;
    public bool worldSpace;

    public Vector3 value
    {
        get { return worldSpace ? transform.position : transform.localPosition; }
        set
        {
            if (worldSpace)
            {
                transform.position = value;
            }
            else
            {
                transform.localPosition = value;
            }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from * (1f - factor) + to * factor;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 value
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from * (1f - factor) + to * factor;
    }
}

public class TweenWidth : UITweener
{
    public int from = 100;
    public int to = 100;

    public UIWidget cachedWidget
    {
        get { return GetComponent<UIWidget>(); }
    }

    public int value
    {
        get { return cachedWidget != null ? cachedWidget.width : 0; }
        set
        {
            if (cachedWidget != null)
            {
                cachedWidget.width = value;
            }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.RoundToInt(from * (1f - factor) + to * factor);
    }
}

public class TweenHeight : UITweener
{
    public int from = 100;
    public int to = 100;

    public UIWidget cachedWidget
    {
        get { return GetComponent<UIWidget>(); }
    }

    public int value
    {
        get { return cachedWidget != null ? cachedWidget.height : 0; }
        set
        {
            if (cachedWidget != null)
            {
                cachedWidget.height = value;
            }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.RoundToInt(from * (1f - factor) + to * factor);
    }
}

public class TweenOffset : UITweener
{
    public Vector2 from;
    public Vector2 to;

    public Vector2 value
    {
        get
        {
            UIPanel p = GetComponent<UIPanel>();
            return p != null ? p.clipOffset : Vector2.zero;
        }
        set
        {
            UIPanel p = GetComponent<UIPanel>();
            if (p != null)
            {
                p.clipOffset = value;
            }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Vector2.Lerp(from, to, factor);
    }
}
