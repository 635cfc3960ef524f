// Stand-in for NGUI: UIButtonColor, a button state that colours its target widget.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public enum State
    {
        Normal,
        Hover,
        Pressed,
        Disabled,
    }

    public GameObject tweenTarget;
    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = Color.grey;

    protected State mState = State.Normal;
    protected Color mDefaultColor = Color.white;
    protected bool mInitDone;

    public State state
    {
        get { return mState; }
        set { SetState(value, false); }
    }

    public Color normal
    {
        get
        {
            if (!mInitDone)
            {
                OnInit();
            }
            return mDefaultColor;
        }
    }

    protected virtual void OnInit()
    {
        mInitDone = true;
        if (tweenTarget == null)
        {
            tweenTarget = gameObject;
        }
        UIWidget w = tweenTarget.GetComponent<UIWidget>();
        if (w != null)
        {
            mDefaultColor = w.color;
        }
    }

    protected virtual void Awake()
    {
        if (!mInitDone)
        {
            OnInit();
        }
    }

    protected virtual void OnPress(bool isPressed)
    {
        if (enabled && mState != State.Disabled)
        {
            SetState(isPressed ? State.Pressed : State.Normal, false);
        }
    }

    /// <summary>
    /// Ignores instant and sets the colour at once; NGUI tweens it over the button's duration
    /// unless instant is true.
    /// </summary>
    public virtual void SetState(State state, bool instant)
    {
        if (!mInitDone)
        {
            OnInit();
        }
        mState = state;
        UIWidget w = tweenTarget != null ? tweenTarget.GetComponent<UIWidget>() : null;
        if (w != null)
        {
            w.color = state == State.Hover ? hover : state == State.Pressed ? pressed : state == State.Disabled ? disabledColor : mDefaultColor;
        }
    }
}
