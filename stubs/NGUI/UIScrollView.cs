// Stand-in for NGUI: UIScrollView, a clipped panel whose content moves with drags.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical,
        Unrestricted,
        Custom,
    }

    public delegate void OnDragNotification();

    public Movement movement = Movement.Horizontal;
    public Vector2 customMovement = new Vector2(1f, 0f);
    public OnDragNotification onDragStarted;
    public OnDragNotification onDragFinished;

    bool mPressed;
    bool mDragStarted;

    public UIPanel panel
    {
        get { return GetComponent<UIPanel>(); }
    }

    public virtual Bounds bounds
    {
        get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); }
    }

    public bool canMoveHorizontally
    {
        get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.x != 0f); }
    }

    public bool canMoveVertically
    {
        get { return movement == Movement.Vertical || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.y != 0f); }
    }

    public void ResetPosition()
    {
        Bounds b = bounds;
        if (b.min.x == b.max.x || b.min.y == b.max.y)
        {
            return;
        }
        Vector4 clip = panel.finalClipRegion;
        Vector3 move = new Vector3(canMoveHorizontally ? clip.x - (b.min.x + clip.z * 0.5f) : 0f, canMoveVertically ? clip.y - (b.max.y - clip.w * 0.5f) : 0f, 0f);
        MoveRelative(move);
    }

    public virtual void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        Vector2 co = panel.clipOffset;
        co.x -= relative.x;
        co.y -= relative.y;
        panel.clipOffset = co;
    }

    public void Press(bool pressed)
    {
        if (!enabled)
        {
            return;
        }
        if (!pressed && mDragStarted && onDragFinished != null)
        {
            onDragFinished();
        }
        mPressed = pressed;
        mDragStarted = false;
    }

    public void Drag()
    {
        if (!mPressed || !enabled || UICamera.currentTouch == null)
        {
            return;
        }
        if (!mDragStarted)
        {
            mDragStarted = true;
            if (onDragStarted != null)
            {
                onDragStarted();
            }
        }
        Vector2 d = UICamera.currentTouch.delta;
        // Moves the content by the raw touch delta on each allowed axis, with no momentum,
        // spring-back or restriction to the panel's bounds, all of which NGUI's scroll view
        // applies.
        MoveRelative(new Vector3(canMoveHorizontally ? d.x : 0f, canMoveVertically ? d.y : 0f, 0f));
    }
}
