// Stand-in for NGUI: UIProgressBar and UISlider, keeping a 0..1 value and calling onChange; a slider takes the value where it is pressed or dragged.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    public static UIProgressBar current;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] protected UIWidget mFG;
    [SerializeField] protected float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (mValue == v)
            {
                return;
            }
            mValue = v;
            if (current == null)
            {
                current = this;
                EventDelegate.Execute(onChange);
                current = null;
            }
        }
    }

    // The value at a screen point: how far along the foreground widget, left to right, the point falls.
    protected float ScreenToValue(Vector2 screenPos)
    {
        Camera cam = UICamera.currentCamera;
        if (mFG == null || cam == null)
        {
            return value;
        }
        Transform trans = mFG.transform;
        float depth = cam.transform.InverseTransformPoint(trans.position).z;
        Vector3 local = trans.InverseTransformPoint(cam.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, depth)));
        Vector3[] corners = mFG.localCorners;
        return (local.x - corners[0].x) / (corners[2].x - corners[0].x);
    }
}

public class UISlider : UIProgressBar
{
    void OnPress(bool pressed)
    {
        if (pressed)
        {
            value = ScreenToValue(UICamera.currentTouch.pos);
        }
    }

    void OnDrag(Vector2 delta)
    {
        value = ScreenToValue(UICamera.currentTouch.pos);
    }
}
