// Stand-in for EasyTouch Controls (ETCBase, ETCButton, ETCJoystick): on-screen controls placed by anchor and offset that read the touches.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public abstract class ETCBase : MonoBehaviour
{
    public enum RectAnchor
    {
        UserDefined,
        BottomLeft,
        BottomCenter,
        BottomRight,
        CenterLeft,
        Center,
        CenterRight,
        TopLeft,
        TopCenter,
        TopRight
    }

    private static readonly List<ETCBase> controls = new List<ETCBase>();

    public RectAnchor anchor = RectAnchor.BottomRight;
    public Vector2 anchorOffet;
    public Vector2 size = new Vector2(100f, 100f);
    public bool visible = true;
    public bool activated = true;

    protected Vector2 fingerPosition;
    private int fingerId = -1;
    private readonly HashSet<int> previous = new HashSet<int>();

    internal static bool Hits(Vector2 position)
    {
        foreach (ETCBase control in controls)
        {
            if (control != null && control.visible && control.activated && control.Contains(position))
            {
                return true;
            }
        }
        return false;
    }

    // The control's centre on the screen.
    public Vector2 Center()
    {
        int cell = anchor == RectAnchor.UserDefined ? 4 : (int)anchor - 1;
        int column = cell % 3;
        int row = cell / 3;
        float x = column == 0 ? size.x / 2f + anchorOffet.x : column == 2 ? Screen.width - size.x / 2f - anchorOffet.x : Screen.width / 2f + anchorOffet.x;
        float y = row == 0 ? size.y / 2f + anchorOffet.y : row == 2 ? Screen.height - size.y / 2f - anchorOffet.y : Screen.height / 2f + anchorOffet.y;
        return new Vector2(x, y);
    }

    private bool Contains(Vector2 position)
    {
        Vector2 center = Center();
        return Mathf.Abs(position.x - center.x) <= size.x / 2f && Mathf.Abs(position.y - center.y) <= size.y / 2f;
    }

    protected virtual void OnEnable()
    {
        controls.Add(this);
    }

    protected virtual void OnDisable()
    {
        controls.Remove(this);
        Release();
    }

    private void Update()
    {
        List<EasyTouch.RawFinger> raw = EasyTouch.ReadRaw();
        if (!activated || !visible)
        {
            Release();
        }
        else if (fingerId < 0)
        {
            foreach (EasyTouch.RawFinger finger in raw)
            {
                if (finger.down && !previous.Contains(finger.id) && Contains(finger.position))
                {
                    fingerId = finger.id;
                    fingerPosition = finger.position;
                    OnPress();
                    break;
                }
            }
        }
        else
        {
            EasyTouch.RawFinger finger = raw.Find(f => f.id == fingerId);
            if (finger.down && finger.id == fingerId)
            {
                fingerPosition = finger.position;
                OnHold();
            }
            else
            {
                Release();
            }
        }
        previous.Clear();
        foreach (EasyTouch.RawFinger finger in raw)
        {
            if (finger.down)
            {
                previous.Add(finger.id);
            }
        }
    }

    private void Release()
    {
        if (fingerId >= 0)
        {
            fingerId = -1;
            OnRelease();
        }
    }

    protected abstract void OnPress();

    protected abstract void OnHold();

    protected abstract void OnRelease();
}

public class ETCButton : ETCBase
{
    public GameObject receiverGameObject;

    protected override void OnPress()
    {
        Send("On_ButtonDown");
    }

    protected override void OnHold()
    {
        Send("On_ButtonPress");
    }

    protected override void OnRelease()
    {
        Send("On_ButtonUp");
    }

    private void Send(string message)
    {
        if (receiverGameObject != null)
        {
            receiverGameObject.SendMessage(message, name, SendMessageOptions.DontRequireReceiver);
        }
    }
}

public class ETCAxis
{
    public float axisValue;
    public bool invertedAxis;
}

public class ETCJoystick : ETCBase
{
    public ETCAxis axisX = new ETCAxis();
    public ETCAxis axisY = new ETCAxis();

    public event UnityAction<Vector2> onMove;
    public event UnityAction onMoveEnd;

    protected override void OnPress()
    {
        OnHold();
    }

    protected override void OnHold()
    {
        Vector2 axis = Vector2.ClampMagnitude((fingerPosition - Center()) / (size.x / 2f), 1f);
        axisX.axisValue = axisX.invertedAxis ? -axis.x : axis.x;
        axisY.axisValue = axisY.invertedAxis ? -axis.y : axis.y;
        if (axis != Vector2.zero && onMove != null)
        {
            onMove(new Vector2(axisX.axisValue, axisY.axisValue));
        }
    }

    protected override void OnRelease()
    {
        axisX.axisValue = 0f;
        axisY.axisValue = 0f;
        if (onMoveEnd != null)
        {
            onMoveEnd();
        }
    }
}
