// Stand-in for NGUI: UICamera, the event system sending NGUI's press, click and drag messages.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 lastPos;
        public Vector2 delta;
        public Vector2 totalDelta;
        public GameObject current;
        public GameObject pressed;
        public GameObject dragged;
        public bool pressStarted;
        public bool dragStarted;
    }

    public static List<UICamera> list = new List<UICamera>();
    public static UICamera current;
    public static Camera currentCamera;
    public static MouseOrTouch currentTouch;
    public static int currentTouchID = -100;
    public static GameObject hoveredObject;
    public static bool isDragging;

    const int DragSteps = 10;

    public Camera cachedCamera
    {
        get { return GetComponent<Camera>(); }
    }

    void OnEnable()
    {
        list.RemoveAll(c => c == null);
        list.Add(this);
        list.Sort((a, b) => b.cachedCamera != null && a.cachedCamera != null ? b.cachedCamera.depth.CompareTo(a.cachedCamera.depth) : 0);
    }

    void OnDisable()
    {
        list.Remove(this);
    }

    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go == null || !go.activeInHierarchy)
        {
            return;
        }
        if (obj == null)
        {
            go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
        }
    }

    public static bool Click(GameObject go)
    {
        if (!CanHit(go))
        {
            return false;
        }
        MouseOrTouch t = Press(go);
        Release(t);
        return true;
    }

    // A press on go and, after its press-and-hold delay, the start of its drag; null when go can't be hit.
    public static MouseOrTouch DragStart(GameObject go)
    {
        if (!CanHit(go))
        {
            return null;
        }
        MouseOrTouch t = Press(go);
        float hold = 0f;
        foreach (UIDragDropItem item in go.GetComponents<UIDragDropItem>())
        {
            hold = Mathf.Max(hold, item.pressAndHoldDelay);
        }
        EngineLoop.RunFrames(Mathf.CeilToInt(hold * 60f) + 2);
        Begin(t, go);
        t.dragStarted = true;
        isDragging = true;
        Notify(t.dragged, "OnDragStart", null);
        return t;
    }

    // The started drag moved to a screen point over some frames and released there, over onto (or nothing).
    public static void DragEnd(MouseOrTouch t, GameObject onto, Vector2 to)
    {
        Vector2 from = t.pos;
        for (int i = 1; i <= DragSteps; ++i)
        {
            // Moves current straight to onto at the last step, without the OnDragOut and
            // OnDragOver messages that NGUI sends as a drag crosses objects.
            Begin(t, i == DragSteps ? onto : t.dragged);
            t.lastPos = t.pos;
            t.pos = Vector2.Lerp(from, to, (float)i / DragSteps);
            t.delta = t.pos - t.lastPos;
            t.totalDelta += t.delta;
            Input.SetMouse(t.pos);
            Notify(t.dragged, "OnDrag", t.delta);
            EngineLoop.RunFrames(1);
        }
        Begin(t, onto);
        Release(t);
    }

    static bool CanHit(GameObject go)
    {
        if (go == null || !go.activeInHierarchy)
        {
            return false;
        }
        Collider col = go.GetComponent<Collider>();
        return col == null || col.enabled;
    }

    public static Vector2 ScreenPoint(GameObject go)
    {
        Camera cam = NGUITools.FindCameraForLayer(go.layer);
        if (cam == null && list.Count > 0)
        {
            cam = list[0].cachedCamera;
        }
        return cam != null ? (Vector2)cam.WorldToScreenPoint(go.transform.position) : Vector2.zero;
    }

    static void Begin(MouseOrTouch t, GameObject over)
    {
        current = list.Count > 0 ? list[0] : null;
        currentCamera = current != null ? current.cachedCamera : null;
        currentTouch = t;
        currentTouchID = -1;
        t.current = over;
        hoveredObject = over;
    }

    /// <summary>
    /// Sends only OnPress; NGUI's UICamera also selects the pressed object and sends it OnSelect.
    /// </summary>
    static MouseOrTouch Press(GameObject go)
    {
        MouseOrTouch t = new MouseOrTouch();
        t.pos = t.lastPos = ScreenPoint(go);
        Input.SetMouse(t.pos);
        Begin(t, go);
        t.pressed = t.dragged = go;
        t.pressStarted = true;
        Notify(go, "OnPress", true);
        return t;
    }

    /// <summary>
    /// Never sends OnDoubleClick, which NGUI sends for a second click soon after the first.
    /// </summary>
    static void Release(MouseOrTouch t)
    {
        t.pressStarted = false;
        if (t.dragStarted)
        {
            Notify(t.dragged, "OnDragEnd", null);
        }
        Notify(t.pressed, "OnPress", false);
        if (t.dragged == t.current)
        {
            Notify(t.pressed, "OnClick", null);
        }
        else if (t.dragStarted)
        {
            Notify(t.current, "OnDrop", t.dragged);
        }
        t.dragStarted = false;
        t.pressed = null;
        t.dragged = null;
        isDragging = false;
        currentTouch = null;
        currentTouchID = -100;
    }
}
