// Stand-in for NGUI: UIButton, running its onClick delegates on NGUI's OnClick while enabled.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    bool mEnabled = true;

    public virtual bool isEnabled
    {
        get
        {
            if (!enabled || !mEnabled)
            {
                return false;
            }
            Collider col = GetComponent<Collider>();
            return col == null || col.enabled;
        }
        set
        {
            mEnabled = value;
            Collider col = GetComponent<Collider>();
            if (col != null)
            {
                col.enabled = value;
            }
            SetState(value ? State.Normal : State.Disabled, false);
        }
    }

    protected override void OnPress(bool isPressed)
    {
        if (isEnabled)
        {
            base.OnPress(isPressed);
        }
    }

    /// <summary>
    /// Runs onClick for any touch, where NGUI skips right and middle mouse clicks (touch IDs -2 and
    /// -3).
    /// </summary>
    protected virtual void OnClick()
    {
        if (current == null && isEnabled)
        {
            current = this;
            EventDelegate.Execute(onClick);
            current = null;
        }
    }
}
