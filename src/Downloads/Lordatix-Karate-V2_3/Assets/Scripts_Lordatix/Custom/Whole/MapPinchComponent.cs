/*
 * Scales a map transform with two-finger pinches from EasyTouch. The scale is eased toward a step
 * set by finger distance and clamped to minScale or maxScale. The drag scroll view is turned off
 * while pinching and turned back on when the touch ends. Handlers are added in OnEnable and
 * removed in OnDisable, so a disabled object gets no gesture events.
 */
using UnityEngine;
using System.Collections;

public class MapPinchComponent : MonoBehaviour
{
    [SerializeField]
    private Transform map;
    [SerializeField]
    private UIDragScrollView dragScrollView;
    [SerializeField]
    private UIScrollView scrollView;
    [SerializeField]
    private Vector2 minScale;
    [SerializeField]
    private Vector2 maxScale;
    [SerializeField]
    private Vector2 currentScale;
    [SerializeField]
    private UILabel debug;
    private bool isPinching;
    /// <summary>
    /// The lerp factor is multiplied by frame time, so each event moves the scale only a small
    /// fraction of the step. With a distance of 200 and a frame time of 0.02, the step is 4 and t
    /// is 0.001, so the scale changes by 0.004.
    /// </summary>
    private float lerpValue = 0.05f;

    private void OnEnable()
    {
        EasyTouch.On_PinchIn += onPinchIn;
        EasyTouch.On_PinchOut += onPinchOut;
        EasyTouch.On_TouchUp += onTouchEnd;
    }
    private void OnDisable()
    {
        EasyTouch.On_PinchIn -= onPinchIn;
        EasyTouch.On_PinchOut -= onPinchOut;
        EasyTouch.On_TouchUp -= onTouchEnd;
    }

    private void onPinchIn(Gesture gesture)
    {
        // debug is written with no null check, so it must be assigned in the inspector.
        debug.text = "PinchIn";
        currentScale.x = Mathf.Lerp(currentScale.x, currentScale.x - (gesture.twoFingerDistance * Time.deltaTime), lerpValue * Time.deltaTime);
        currentScale.y = Mathf.Lerp(currentScale.y, currentScale.y - (gesture.twoFingerDistance * Time.deltaTime), lerpValue * Time.deltaTime);

        if (currentScale.x < minScale.x)
        {
            currentScale.x = minScale.x;
        }

        if (currentScale.y < minScale.y)
        {
            currentScale.y = minScale.y;
        }

        map.localScale = new Vector3(currentScale.x, currentScale.y, 1);

        // Dragging is turned off so that moving two fingers does not also scroll the view.
        if (dragScrollView != null)
        {
            dragScrollView.enabled = false;
        }

        isPinching = true;
    }

    private void onPinchOut(Gesture gesture)
    {
        debug.text = "PinchOut";
        currentScale.x = Mathf.Lerp(currentScale.x, currentScale.x + (gesture.twoFingerDistance * Time.deltaTime), lerpValue * Time.deltaTime);
        currentScale.y = Mathf.Lerp(currentScale.y, currentScale.y + (gesture.twoFingerDistance * Time.deltaTime), lerpValue * Time.deltaTime);

        if (currentScale.x > maxScale.x)
        {
            currentScale.x = maxScale.x;
        }

        if (currentScale.y > maxScale.y)
        {
            currentScale.y = maxScale.y;
        }

        map.localScale = new Vector3(currentScale.x, currentScale.y, 1);

        if (dragScrollView != null)
        {
            dragScrollView.enabled = false;
        }

        isPinching = true;
    }
    private void onPinchEnd()
    {
    }

    /// <summary>
    /// Every touch-up turns dragging back on, even when no pinch took place.
    /// </summary>
    private void onTouchEnd(Gesture gesture)
    {
        if (dragScrollView != null)
        {
            dragScrollView.enabled = true;
        }

        if(isPinching)
        {
            onPinchEnd();
            isPinching = false;
        }
        debug.text = "touchend";

        StartCoroutine(waitToRestrict());
    }

    IEnumerator waitToRestrict()
    {
        yield return new WaitForEndOfFrame();
    }
}
