// Stand-in for NGUI: SpringPanel, springing a panel's object to a local position over time.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public static SpringPanel current;

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    void Update()
    {
        Vector3 before = transform.localPosition;
        Vector3 after = NGUIMath.SpringLerp(before, target, strength, RealTime.deltaTime);
        bool done = (after - target).sqrMagnitude < 0.01f;
        if (done)
        {
            after = target;
            enabled = false;
        }
        transform.localPosition = after;
        UIPanel panel = GetComponent<UIPanel>();
        Vector2 co = panel.clipOffset;
        co.x -= after.x - before.x;
        co.y -= after.y - before.y;
        // The scroll view's scrollbars are not updated here, whereas NGUI's SpringPanel also
        // refreshes the scrollbars of the UIScrollView on the same object on each step.
        panel.clipOffset = co;
        if (done && onFinished != null)
        {
            current = this;
            onFinished();
            current = null;
        }
    }

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null)
        {
            sp = go.AddComponent<SpringPanel>();
        }
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}
