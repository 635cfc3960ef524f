/*
 * Turns EasyTouch finger input into pan and zoom calls on a UITransformableContainer. Up to two
 * fingers are tracked, and their screen positions are converted into the UI camera's local space.
 * Each frame the container is panned by how far the single finger, or the midpoint of two, moved
 * since the last frame. Touch start and touch end re-base that last position, so a finger
 * appearing or lifting causes no jump. Pinch events map straight to zoom calls.
 */
using UnityEngine;


namespace Ui
{
	public class UIEasyTouchTransformContainer : MonoBehaviour 
	{
		#region SERIALIZE_VARIABLES
        [SerializeField]
        private Camera uiCamera;
        [SerializeField]
        private UITransformableContainer transformableContainer;
        [SerializeField]
        private UISprite spriteDebug;
		#endregion

		/// <summary>
		/// Per-finger state. Because it is a struct, the handlers change it through the array
		/// element, which updates the stored copy in place.
		/// </summary>
		private struct TouchData
		{
			public bool isOn;
			public Vector3 position;
            public Vector3 localPositon;
            public Vector3 deltaPosition;

            public void RefreshValues(Gesture gesture, Camera localRelativeToCamera)
			{
                if(isOn)
                {
                    position = gesture.position;
                    // Goes from screen to world through the UI camera, then into the camera
                    // transform's local space, the space the pan deltas are computed in.
                    localPositon = localRelativeToCamera.transform.InverseTransformPoint(localRelativeToCamera.ScreenToWorldPoint(gesture.position));
                    deltaPosition = gesture.deltaPosition;
                }
			}

			public void ResetValues()
			{
				isOn = false;
				position = Vector3.zero;
                localPositon = Vector3.zero;
				deltaPosition = Vector3.zero;
			}
		}

        private Vector3 lastTouchCursorPosition = Vector3.zero;

		/// <summary>
		/// Only fingers 0 and 1 are tracked. The handlers ignore events for higher finger indexes.
		/// </summary>
		private TouchData[] touches = new TouchData[2];	

		void Awake() 
		{		
            touches[0] = new TouchData();
            touches[1] = new TouchData();
            touches[0].ResetValues();
            touches[1].ResetValues();

		}
		
		void OnEnable()
		{
			EasyTouch.On_TouchStart += OnTouchStart;
			EasyTouch.On_TouchUp += OnTouchUp;
			EasyTouch.On_PinchIn += OnPinchIn;
			EasyTouch.On_PinchOut += OnPinchOut;
            EasyTouch.On_TouchDown += OnTouchDown;
		}

		void OnDisable()
		{
			EasyTouch.On_TouchStart -= OnTouchStart;
			EasyTouch.On_TouchUp -= OnTouchUp;
			EasyTouch.On_PinchIn -= OnPinchIn;
			EasyTouch.On_PinchOut -= OnPinchOut;
            EasyTouch.On_TouchDown -= OnTouchDown;
		}

        void Update()
        {
            if (this.isActiveAndEnabled)
            {
                if (touches[0].isOn || touches[1].isOn)
                {
                    var currentTouchCursorPosition = DeduceTouchCursorPosition();
                    transformableContainer.Pan(currentTouchCursorPosition - lastTouchCursorPosition);
                    lastTouchCursorPosition = currentTouchCursorPosition;

                    if(spriteDebug != null)
                    {
                        spriteDebug.transform.localPosition = lastTouchCursorPosition;
                    }
                }
            }
        }

        private Vector3 DeduceTouchCursorPosition()
        {
            // An inactive finger has been reset to zero, so the sum equals the active finger's
            // position. With both fingers on, the sum is halved into the midpoint: (10,0) and
            // (30,0) give (20,0).
            var nPos = touches[0].localPositon + touches[1].localPositon;
            if (touches[0].isOn && touches[1].isOn)
            {
                nPos *= 0.5f;
            }
            return nPos;
        }

		private void OnTouchStart(Gesture gesture) 
		{
            if(gesture.fingerIndex < touches.Length)
            {
                touches[gesture.fingerIndex].isOn = true;
                touches[gesture.fingerIndex].RefreshValues(gesture, uiCamera);
            }
            // Re-bases after the set of fingers changes, so the next Update's delta starts from
            // the new cursor instead of jumping from the old one.
            lastTouchCursorPosition = DeduceTouchCursorPosition();
		}

		private void OnTouchUp(Gesture gesture)
		{
            if (gesture.fingerIndex < touches.Length)
            {
                touches[gesture.fingerIndex].isOn = false;
                touches[gesture.fingerIndex].ResetValues();
            }
            lastTouchCursorPosition = DeduceTouchCursorPosition();
		}

        private void OnTouchDown(Gesture gesture)
        {
            // Refreshes only fingers whose start was seen. A held finger beyond index 1 leaves the
            // state untouched.
            if (gesture.fingerIndex < touches.Length && touches[gesture.fingerIndex].isOn)
            {
                touches[gesture.fingerIndex].RefreshValues(gesture, uiCamera);
            }
        }

		private void OnPinchOut(Gesture gesture) 
		{
            // Spreading the fingers apart zooms in and pinching them together zooms out, passing
            // the pinch distance change straight through.
            transformableContainer.ZoomIn(gesture.deltaPinch);
		}

		private void OnPinchIn(Gesture gesture) 
		{
            transformableContainer.ZoomOut(gesture.deltaPinch);
		}
	}
}
