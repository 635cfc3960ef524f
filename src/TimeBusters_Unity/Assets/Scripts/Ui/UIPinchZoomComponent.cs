/*
 * Zooms a map transform with EasyTouch pinch gestures while subscribed between EnablePinchZoom and
 * DisablePinchZoom. Pinching in shrinks the tracked scale and pinching out grows it, each clamped
 * per axis to its limit. The scale is then written to the map with z fixed at 1, and the drag
 * scroll view is turned off.
 */
using UnityEngine;

public class UIPinchZoomComponent : MonoBehaviour {

	[SerializeField] private Vector2 minScale;
	[SerializeField] private Vector2 maxScale;
	/// <summary>
	/// Holds the starting scale, and is the running scale the handlers update; the map's scale is
	/// written only when a gesture arrives.
	/// </summary>
	[SerializeField] private Vector2 currentScale;
	[SerializeField] private Transform map;
	[SerializeField] private float lerpValue;
	[SerializeField] private UIDragScrollView dragScrollView;

	/// <summary>
	/// Each call adds another subscription, so calling it twice without a matching disable runs
	/// each handler twice per gesture.
	/// </summary>
	public void EnablePinchZoom() {

		EasyTouch.On_PinchIn += OnPinchIn; 
		EasyTouch.On_PinchOut += OnPinchOut; 
	}

	public void DisablePinchZoom(){

		EasyTouch.On_PinchIn -= OnPinchIn; 
		EasyTouch.On_PinchOut -= OnPinchOut; 
	}

	private void OnPinchIn(Gesture gesture) {

		// Moves part of the way toward a target lowered by finger distance times frame time.
		// Example: scale 1, distance 100, deltaTime 0.02 and lerpValue 5 give target -1 and t 0.1,
		// so the scale becomes 0.8.
		currentScale.x = Mathf.Lerp (currentScale.x, currentScale.x - gesture.twoFingerDistance * Time.deltaTime, lerpValue*Time.deltaTime);
		currentScale.y = Mathf.Lerp (currentScale.y, currentScale.y - gesture.twoFingerDistance * Time.deltaTime, lerpValue*Time.deltaTime);

		// min scale
		if (currentScale.x < minScale.x) {
			currentScale.x = minScale.x;
		}
		if (currentScale.y < minScale.y) {
			currentScale.y = minScale.y;
		}
		map.localScale = new Vector3 (currentScale.x, currentScale.y, 1);

		if (dragScrollView != null) {
			dragScrollView.enabled = false;
		}
	}

	private void OnPinchOut(Gesture gesture){

		// Same step as pinch in, with the finger distance added; maxScale caps the result.
		currentScale.x = Mathf.Lerp (currentScale.x, currentScale.x + gesture.twoFingerDistance * Time.deltaTime, lerpValue*Time.deltaTime);
		currentScale.y = Mathf.Lerp (currentScale.y, currentScale.y + gesture.twoFingerDistance * Time.deltaTime, lerpValue*Time.deltaTime);

		// max scale
		if (currentScale.x > maxScale.x ) {
			currentScale.x = maxScale.x;
		}
		if (currentScale.y > maxScale.y ) {
			currentScale.y = maxScale.y;
		}
		
		map.localScale = new Vector3 (currentScale.x, currentScale.y, 1);

		if (dragScrollView != null) {
			dragScrollView.enabled = false;
		}
	}
}
