/*
 * Resizes an NGUI widget with EasyTouch pinches, changing its pixel dimensions rather than its
 * scale. Start measures the widget's starting bounds as the minimum size and allows it to grow by
 * up to 400 units on each axis. Handlers are added in Start and removed in OnDestroy.
 */
using UnityEngine;

public class Map_Pinch : MonoBehaviour
{
	public UIWidget map;
	[SerializeField]
	private UIStretch uiStretch;

    [SerializeField]
    private Vector2 minScale;
    [SerializeField]
    private Vector2 maxScale;
    [SerializeField]
    private Vector2 currentScale;

	private void Start()
	{
		EasyTouch.On_PinchIn += onPinchIn;
		EasyTouch.On_PinchOut += onPinchOut;
		EasyTouch.On_PinchEnd += onPinchEnd;

		if (map == null)
			map = GetComponent<UIWidget> ();

		// If no map is assigned, the widget on this object is used, so one of the two must exist.
		currentScale = NGUIMath.CalculateRelativeWidgetBounds (map.transform).size;

		minScale = currentScale;
		// For a start size of 800×600, the size stays between 800×600 and 1200×1000.
		maxScale = new Vector2(currentScale.x+400, currentScale.y+400);
	}

	private void onPinchIn(Gesture gesture)
    {
		// The stretch component's run-once flag is set before each resize.
		if(uiStretch)
			uiStretch.runOnlyOnce = true;

        currentScale.x -= gesture.twoFingerDistance * Time.deltaTime;
        currentScale.y -= gesture.twoFingerDistance * Time.deltaTime;

        if (currentScale.x < minScale.x)
        {
            currentScale.x = minScale.x;
        }

        if (currentScale.y < minScale.y)
        {
            currentScale.y = minScale.y;
        }

        // The int casts cut off the fraction, while currentScale keeps the float value for the
        // next event.
        map.SetDimensions((int)currentScale.x, (int)currentScale.y);
    }

    private void onPinchOut(Gesture gesture)
    {
		if(uiStretch)
			uiStretch.runOnlyOnce = true;

		currentScale.x += gesture.twoFingerDistance * Time.deltaTime;
        currentScale.y += gesture.twoFingerDistance * Time.deltaTime;
		Debug.Log (currentScale);

        if (currentScale.x > maxScale.x)
        {
            currentScale.x = maxScale.x;
        }

        if (currentScale.y > maxScale.y)
        {
            currentScale.y = maxScale.y;
        }

		map.SetDimensions((int)currentScale.x, (int)currentScale.y);
    }

    private void onPinchEnd(Gesture gesture)
    {
    }

    private void OnDestroy()
    {
        EasyTouch.On_PinchIn -= onPinchIn;
        EasyTouch.On_PinchOut -= onPinchOut;
        EasyTouch.On_PinchEnd -= onPinchEnd;
    }
}
