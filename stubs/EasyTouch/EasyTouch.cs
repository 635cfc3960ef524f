// Stand-in for EasyTouch 3 (EasyTouch, Gesture): turns the raw touches and mouse of UnityEngine.Input into gestures and raises its static events.
using System.Collections.Generic;
using UnityEngine;

public class Gesture
{
    public int fingerIndex;
    public int touchCount;
    public Vector2 position;
    public Vector2 deltaPosition;
    public float actionTime;
    public EasyTouch.SwipeDirection swipe;
    public Vector2 swipeVector;
    public float deltaPinch;
    public float twoFingerDistance;

    public Vector3 GetTouchToWorldPoint(float z)
    {
        return Camera.main.ScreenToWorldPoint(new Vector3(position.x, position.y, z));
    }

    public Vector3 GetTouchToWorldPoint(Vector3 position3D)
    {
        return GetTouchToWorldPoint(Camera.main.transform.InverseTransformPoint(position3D).z);
    }
}

public class EasyTouch : MonoBehaviour
{
    public enum SwipeDirection
    {
        None,
        Left,
        Right,
        Up,
        Down,
        UpLeft,
        UpRight,
        DownLeft,
        DownRight,
        Other
    }

    public delegate void GestureHandler(Gesture gesture);

    public static event GestureHandler On_TouchStart;
    public static event GestureHandler On_TouchDown;
    public static event GestureHandler On_TouchUp;
    public static event GestureHandler On_SimpleTap;
    public static event GestureHandler On_DoubleTap;
    public static event GestureHandler On_Swipe;
    public static event GestureHandler On_SwipeEnd;
    public static event GestureHandler On_PinchIn;
    public static event GestureHandler On_PinchOut;
    public static event GestureHandler On_PinchEnd;

    public static EasyTouch instance;

    public bool enabledNGuiMode;
    public LayerMask nGUILayers = 1 << 5;
    public List<Camera> nGUICameras = new List<Camera>();
    public float longTapTime = 1f;
    public float doubleTapTime = 0.3f;
    public float swipeTolerance = 0.85f;
    public float stationaryTolerance = 15f;

    private class Finger
    {
        public int id;
        public Vector2 start;
        public Vector2 position;
        public Vector2 delta;
        public float startTime;
        public bool ignored;
        public bool swiping;
        public bool multi;
        public bool down;
    }

    internal struct RawFinger
    {
        public int id;
        public Vector2 position;
        public bool down;
    }

    private readonly Dictionary<int, Finger> fingers = new Dictionary<int, Finger>();
    private float lastTapTime = float.NegativeInfinity;
    private bool pinching;
    private float pinchDistance;

    internal static List<RawFinger> ReadRaw()
    {
        List<RawFinger> raw = new List<RawFinger>();
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);
            raw.Add(new RawFinger { id = touch.fingerId, position = touch.position,
                down = touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled });
        }
        // Only the left mouse button maps to a finger here, as finger 0 and only when there are no
        // touches. EasyTouch also simulates a second finger with modifier keys for pinch and
        // twist, which this stub does not.
        if (raw.Count == 0 && Input.GetMouseButton(0))
        {
            raw.Add(new RawFinger { id = 0, position = Input.mousePosition, down = true });
        }
        return raw;
    }

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    private void Update()
    {
        float now = Time.realtimeSinceStartup;
        List<RawFinger> raw = ReadRaw();
        List<Finger> started = new List<Finger>();
        foreach (Finger finger in fingers.Values)
        {
            finger.down = false;
            finger.delta = Vector2.zero;
        }
        foreach (RawFinger r in raw)
        {
            Finger finger;
            if (!fingers.TryGetValue(r.id, out finger))
            {
                if (!r.down)
                {
                    continue;
                }
                finger = new Finger { id = r.id, start = r.position, position = r.position, startTime = now, ignored = IsOverGui(r.position) };
                fingers[r.id] = finger;
                started.Add(finger);
            }
            finger.delta = r.position - finger.position;
            finger.position = r.position;
            finger.down = r.down;
        }
        List<Finger> active = new List<Finger>();
        foreach (Finger finger in fingers.Values)
        {
            if (!finger.ignored)
            {
                active.Add(finger);
            }
        }
        int count = active.Count;
        foreach (Finger finger in active)
        {
            finger.multi |= count > 1;
        }
        foreach (Finger finger in active)
        {
            if (started.Contains(finger))
            {
                Raise(On_TouchStart, Make(finger, count, now));
            }
            else if (finger.down)
            {
                Raise(On_TouchDown, Make(finger, count, now));
                if (!finger.multi && !finger.swiping && (finger.position - finger.start).magnitude > stationaryTolerance)
                {
                    finger.swiping = true;
                }
                if (finger.swiping && !finger.multi && finger.delta != Vector2.zero)
                {
                    Raise(On_Swipe, Make(finger, count, now));
                }
            }
        }
        UpdatePinch(active, count, now);
        foreach (Finger finger in active)
        {
            if (!finger.down)
            {
                Release(finger, count, now);
            }
        }
        List<int> ended = new List<int>();
        foreach (Finger finger in fingers.Values)
        {
            if (!finger.down)
            {
                ended.Add(finger.id);
            }
        }
        foreach (int id in ended)
        {
            fingers.Remove(id);
        }
    }

    private void UpdatePinch(List<Finger> active, int count, float now)
    {
        List<Finger> down = active.FindAll(f => f.down);
        if (down.Count == 2)
        {
            float distance = Vector2.Distance(down[0].position, down[1].position);
            if (pinching && distance != pinchDistance)
            {
                Gesture gesture = Make(down[0], count, now);
                gesture.position = (down[0].position + down[1].position) * 0.5f;
                gesture.deltaPinch = Mathf.Abs(distance - pinchDistance);
                gesture.twoFingerDistance = distance;
                Raise(distance < pinchDistance ? On_PinchIn : On_PinchOut, gesture);
            }
            pinching = true;
            pinchDistance = distance;
        }
        else if (pinching)
        {
            pinching = false;
            Gesture gesture = Make(active[0], count, now);
            gesture.twoFingerDistance = pinchDistance;
            Raise(On_PinchEnd, gesture);
        }
    }

    private void Release(Finger finger, int count, float now)
    {
        Gesture gesture = Make(finger, count, now);
        if (!finger.multi)
        {
            if (finger.swiping)
            {
                Raise(On_SwipeEnd, gesture);
            }
            else if (gesture.actionTime < longTapTime)
            {
                if (now - lastTapTime <= doubleTapTime)
                {
                    lastTapTime = float.NegativeInfinity;
                    Raise(On_DoubleTap, gesture);
                }
                else
                {
                    lastTapTime = now;
                    Raise(On_SimpleTap, gesture);
                }
            }
        }
        Raise(On_TouchUp, gesture);
    }

    private Gesture Make(Finger finger, int count, float now)
    {
        return new Gesture
        {
            fingerIndex = finger.id,
            touchCount = count,
            position = finger.position,
            deltaPosition = finger.delta,
            actionTime = now - finger.startTime,
            swipe = GetSwipe(finger.position - finger.start),
            swipeVector = finger.position - finger.start
        };
    }

    private SwipeDirection GetSwipe(Vector2 vector)
    {
        if (vector == Vector2.zero)
        {
            return SwipeDirection.None;
        }
        Vector2 linear = vector.normalized;
        Vector2[] axes = { Vector2.up, -Vector2.up, Vector2.right, -Vector2.right,
            new Vector2(0.5f, 0.5f).normalized, new Vector2(-0.5f, 0.5f).normalized, new Vector2(-0.5f, -0.5f).normalized, new Vector2(0.5f, -0.5f).normalized };
        SwipeDirection[] directions = { SwipeDirection.Up, SwipeDirection.Down, SwipeDirection.Right, SwipeDirection.Left,
            SwipeDirection.UpRight, SwipeDirection.UpLeft, SwipeDirection.DownLeft, SwipeDirection.DownRight };
        for (int i = 0; i < axes.Length; i++)
        {
            if (Vector2.Dot(linear, axes[i]) >= swipeTolerance)
            {
                return directions[i];
            }
        }
        return SwipeDirection.Other;
    }

    private bool IsOverGui(Vector2 position)
    {
        if (ETCBase.Hits(position))
        {
            return true;
        }
        if (enabledNGuiMode)
        {
            foreach (Camera camera in nGUICameras)
            {
                RaycastHit hit;
                if (camera != null && Physics.Raycast(camera.ScreenPointToRay(position), out hit, Mathf.Infinity, nGUILayers))
                {
                    return true;
                }
            }
        }
        return false;
    }

    private static void Raise(GestureHandler handler, Gesture gesture)
    {
        if (handler == null)
        {
            return;
        }
        foreach (GestureHandler h in handler.GetInvocationList())
        {
            // A subscriber destroyed by EngineLoop.Reset (a new launch) never ran its OnDestroy to unsubscribe.
            UnityEngine.Object target = h.Target as UnityEngine.Object;
            if (ReferenceEquals(target, null) || target != null)
            {
                h(gesture);
            }
        }
    }
}
