// Stand-in for NGUI: UIEventListener, turning NGUI's messages on its object into delegate calls.
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);
    public delegate void ObjectDelegate(GameObject go, GameObject obj);

    /// <summary>
    /// Only click, press, drag and drop messages are forwarded here; NGUI's UIEventListener also
    /// forwards hover, select, scroll, key and double-click messages, among others.
    /// </summary>
    public VoidDelegate onClick;
    public BoolDelegate onPress;
    public VoidDelegate onDragStart;
    public VectorDelegate onDrag;
    public VoidDelegate onDragEnd;
    public ObjectDelegate onDrop;

    void OnClick()
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }

    void OnPress(bool isPressed)
    {
        if (onPress != null)
        {
            onPress(gameObject, isPressed);
        }
    }

    void OnDragStart()
    {
        if (onDragStart != null)
        {
            onDragStart(gameObject);
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (onDrag != null)
        {
            onDrag(gameObject, delta);
        }
    }

    void OnDragEnd()
    {
        if (onDragEnd != null)
        {
            onDragEnd(gameObject);
        }
    }

    void OnDrop(GameObject go)
    {
        if (onDrop != null)
        {
            onDrop(gameObject, go);
        }
    }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<UIEventListener>();
        }
        return listener;
    }
}
