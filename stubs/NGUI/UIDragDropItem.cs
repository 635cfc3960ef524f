// Stand-in for NGUI: UIDragDropItem, an item dragged by press (or press-and-hold) and dropped on a surface.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
    public enum Restriction
    {
        None,
        Horizontal,
        Vertical,
        PressAndHold,
    }

    public Restriction restriction = Restriction.None;
    public float pressAndHoldDelay = 1f;
    public bool interactable = true;

    [System.NonSerialized] protected Transform mTrans;
    [System.NonSerialized] protected Transform mParent;
    [System.NonSerialized] protected Collider mCollider;
    [System.NonSerialized] protected UIButton mButton;
    [System.NonSerialized] protected UIGrid mGrid;
    [System.NonSerialized] protected UIDragScrollView mDragScrollView;
    [System.NonSerialized] protected float mDragStartTime;
    [System.NonSerialized] protected UICamera.MouseOrTouch mTouch;
    [System.NonSerialized] protected bool mPressed;
    [System.NonSerialized] protected bool mDragging;

    protected virtual void Start()
    {
        mTrans = transform;
        mCollider = GetComponent<Collider>();
        mButton = GetComponent<UIButton>();
        mDragScrollView = GetComponent<UIDragScrollView>();
    }

    protected virtual void OnPress(bool isPressed)
    {
        if (!interactable)
        {
            return;
        }
        if (isPressed)
        {
            if (!mPressed)
            {
                mTouch = UICamera.currentTouch;
                mDragStartTime = RealTime.time + pressAndHoldDelay;
                mPressed = true;
            }
        }
        else if (mPressed && mTouch == UICamera.currentTouch)
        {
            mPressed = false;
            mTouch = null;
        }
    }

    protected virtual void Update()
    {
        if (restriction == Restriction.PressAndHold && mPressed && !mDragging && mDragStartTime < RealTime.time)
        {
            StartDragging();
        }
    }

    protected virtual void OnDragStart()
    {
        if (!interactable || !enabled || mTouch != UICamera.currentTouch)
        {
            return;
        }
        if (restriction == Restriction.Horizontal || restriction == Restriction.Vertical)
        {
            Vector2 d = UICamera.currentTouch.totalDelta;
            if ((restriction == Restriction.Horizontal) != (Mathf.Abs(d.x) >= Mathf.Abs(d.y)))
            {
                return;
            }
        }
        else if (restriction == Restriction.PressAndHold)
        {
            return;
        }
        StartDragging();
    }

    protected virtual void StartDragging()
    {
        if (interactable && !mDragging)
        {
            mDragging = true;
            OnDragDropStart();
        }
    }

    protected virtual void OnDrag(Vector2 delta)
    {
        if (interactable && mDragging && enabled && mTouch == UICamera.currentTouch)
        {
            UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
            OnDragDropMove(root != null ? delta * root.pixelSizeAdjustment : delta);
        }
    }

    protected virtual void OnDragEnd()
    {
        if (interactable && enabled && mTouch == UICamera.currentTouch)
        {
            StopDragging(UICamera.hoveredObject);
        }
    }

    public void StopDragging(GameObject go)
    {
        if (mDragging)
        {
            mDragging = false;
            OnDragDropRelease(go);
        }
    }

    /// <summary>
    /// Unlike NGUI, this does not move the item under a UIDragDropRoot while it is dragged, so it
    /// stays under its own parent.
    /// </summary>
    protected virtual void OnDragDropStart()
    {
        if (mDragScrollView != null)
        {
            mDragScrollView.enabled = false;
        }
        if (mButton != null)
        {
            mButton.isEnabled = false;
        }
        else if (mCollider != null)
        {
            mCollider.enabled = false;
        }
        mParent = mTrans.parent;
        mGrid = NGUITools.FindInParents<UIGrid>(mParent);
        Vector3 pos = mTrans.localPosition;
        pos.z = 0f;
        mTrans.localPosition = pos;
        TweenPosition tp = GetComponent<TweenPosition>();
        if (tp != null)
        {
            tp.enabled = false;
        }
        if (mGrid != null)
        {
            mGrid.repositionNow = true;
        }
    }

    protected virtual void OnDragDropMove(Vector2 delta)
    {
        mTrans.localPosition += mTrans.InverseTransformDirection((Vector3)delta);
    }

    /// <summary>
    /// Ignores surface and always returns the item to the parent it had at drag start; NGUI instead
    /// reparents it into a UIDragDropContainer found on the surface when there is one.
    /// </summary>
    protected virtual void OnDragDropRelease(GameObject surface)
    {
        if (mButton != null)
        {
            mButton.isEnabled = true;
        }
        else if (mCollider != null)
        {
            mCollider.enabled = true;
        }
        mTrans.parent = mParent;
        if (mDragScrollView != null)
        {
            mDragScrollView.enabled = true;
        }
        if (mGrid != null)
        {
            mGrid.repositionNow = true;
        }
        OnDragDropEnd();
    }

    protected virtual void OnDragDropEnd() { }
}
