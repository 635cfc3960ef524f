// Stand-in for NGUI: UIAnchor, placing its object at a side of the screen or of a container.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
    public enum Side
    {
        BottomLeft,
        Left,
        TopLeft,
        Top,
        TopRight,
        Right,
        BottomRight,
        Bottom,
        Center,
    }

    public Camera uiCamera;
    public GameObject container;
    public Side side = Side.Center;
    public bool runOnlyOnce = true;
    public Vector2 relativeOffset = Vector2.zero;
    public Vector2 pixelOffset = Vector2.zero;

    void Start()
    {
        if (uiCamera == null)
        {
            uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        }
        Update();
    }

    void Update()
    {
        if (uiCamera == null)
        {
            return;
        }
        UIRect rect = container != null ? container.GetComponent<UIRect>() : null;
        // Without a container this stub spans the whole screen in pixels, while NGUI's UIAnchor
        // uses the UI camera's pixel rectangle.
        Vector3 min = new Vector3(0f, 0f), max = new Vector3(Screen.width, Screen.height);
        if (rect != null)
        {
            Vector3[] c = rect.worldCorners;
            min = uiCamera.WorldToScreenPoint(c[0]);
            max = uiCamera.WorldToScreenPoint(c[2]);
        }
        float fx = side == Side.BottomLeft || side == Side.Left || side == Side.TopLeft ? 0f : side == Side.TopRight || side == Side.Right || side == Side.BottomRight ? 1f : 0.5f;
        float fy = side == Side.BottomLeft || side == Side.Bottom || side == Side.BottomRight ? 0f : side == Side.TopLeft || side == Side.Top || side == Side.TopRight ? 1f : 0.5f;
        Vector3 v = new Vector3(Mathf.Lerp(min.x, max.x, fx + relativeOffset.x) + pixelOffset.x, Mathf.Lerp(min.y, max.y, fy + relativeOffset.y) + pixelOffset.y,
            uiCamera.WorldToScreenPoint(transform.position).z);
        transform.position = uiCamera.ScreenToWorldPoint(v);
        if (runOnlyOnce)
        {
            enabled = false;
        }
    }
}
