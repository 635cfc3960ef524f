// Stand-in for NGUI: NGUIMath, widget bounds and the spring step.
using UnityEngine;

public static class NGUIMath
{
    public static Bounds CalculateRelativeWidgetBounds(Transform trans)
    {
        return CalculateRelativeWidgetBounds(trans, trans);
    }

    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
    {
        bool found = false;
        Bounds b = new Bounds(Vector3.zero, Vector3.zero);
        if (content != null)
        {
            foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
            {
                if (!w.enabled)
                {
                    continue;
                }
                foreach (Vector3 corner in w.worldCorners)
                {
                    Vector3 p = relativeTo.InverseTransformPoint(corner);
                    if (found)
                    {
                        b.Encapsulate(p);
                    }
                    else
                    {
                        b = new Bounds(p, Vector3.zero);
                        found = true;
                    }
                }
            }
        }
        return b;
    }

    public static float SpringLerp(float strength, float deltaTime)
    {
        if (deltaTime > 1f)
        {
            deltaTime = 1f;
        }
        int ms = Mathf.RoundToInt(deltaTime * 1000f);
        float step = 0.001f * strength;
        float cumulative = 0f;
        for (int i = 0; i < ms; ++i)
        {
            cumulative = Mathf.Lerp(cumulative, 1f, step);
        }
        return cumulative;
    }

    public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
    {
        return Vector3.Lerp(from, to, SpringLerp(strength, deltaTime));
    }
}
