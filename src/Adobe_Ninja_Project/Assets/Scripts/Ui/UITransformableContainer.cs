/*
 * Pans and zooms a UI widget smoothly. It keeps a target position and scale that callers change,
 * and each Update eases the real transform toward them. The target position is clamped every frame
 * against the screen's top-right corner in UI camera space, so pans past the edge are dropped.
 * Unscaled delta time is used, so the easing keeps running while Time.timeScale is 0.
 */
using UnityEngine;

namespace Ui
{
    [RequireComponent(typeof(UIWidget))]
	public class UITransformableContainer : MonoBehaviour 
	{
		#region SERIALIZE_VARIABLES
        [SerializeField]
        private Camera uiCamera;
        [SerializeField]
        private float minScale;
        [SerializeField]
        private float maxScale;
        [SerializeField]
        private float panSmoothness;
        [SerializeField]
        private float pinchSmoothness;
		#endregion

        /// <summary>
        /// Scale change per unit of pinch delta: a pinch delta of 100 changes the scale by 0.1.
        /// </summary>
        private const float PINCH_FACTOR = 0.001f;
        
        private UIWidget container;

        private Vector3 uiCameraTopRightLimits;

        private Vector3 targetPosition;
        private Vector3 targetScale;

        void Awake() 
		{
            container = GetComponent<UIWidget>();

            // The screen's top-right corner in the UI camera's local space, computed once here.
            uiCameraTopRightLimits = uiCamera.transform.InverseTransformPoint(uiCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0f)));
            
            targetPosition = Vector3.zero;
            targetScale = container.transform.localScale;
		}

        void Update()
        {
            if (this.isActiveAndEnabled)
            {
                targetPosition = RestrictBounds(targetPosition);
                container.transform.localScale =  Vector3.Lerp(container.transform.localScale, targetScale, Time.unscaledDeltaTime * pinchSmoothness);
                container.transform.localPosition = Vector3.Lerp(container.transform.localPosition, targetPosition, Time.unscaledDeltaTime * panSmoothness);
            }
        }

        private Vector3 RestrictBounds(Vector3 previewPositon)
        {
            var nPos = previewPositon;

            // Subtracts half the scaled width from the corner's x. With a limit of 500, width 1600
            // and scale 1, the bound is -300, so x stays within -300..300.
            var xClampValue = uiCameraTopRightLimits.x - (((targetScale.x * container.localSize.x) / 2.0f));
            var xClampValue2 = -xClampValue;
            nPos.x = Mathf.Clamp(nPos.x, xClampValue, xClampValue2);

            var yClampValue = uiCameraTopRightLimits.y - (((targetScale.y * container.localSize.y) / 2.0f));
            var yClampValue2 = -yClampValue;
            nPos.y = Mathf.Clamp(nPos.y, yClampValue, yClampValue2);

            return nPos;
        }

        public void Pan(Vector3 delta)
        {
            targetPosition += delta;
        }

        public void ZoomIn(float delta)
        {
            // Dividing by the scale before it changes lets the position grow by the same ratio. At
            // position 100, scale 1 and delta 100, the scale becomes 1.1 and the position 110.
            var scalePercentX = (targetPosition.x / targetScale.x); 
            var scalePercentY = (targetPosition.y / targetScale.y);
            var deltaScale = Vector3.one * PINCH_FACTOR * delta;
            targetScale += deltaScale;
            // Only x is checked. At the limit the scale snaps to a uniform maxScale and the
            // position is left unchanged.
            if(targetScale.x > maxScale)
            {
                targetScale = Vector3.one * maxScale;
            }
            else
            {
                targetPosition += new Vector3(deltaScale.x * scalePercentX, deltaScale.y * scalePercentY, 0);
            }  
        }

        public void ZoomOut(float delta)
        {
            var scalePercentX = (targetPosition.x / targetScale.x);
            var scalePercentY = (targetPosition.y / targetScale.y);
            var deltaScale = Vector3.one * PINCH_FACTOR * delta;
            targetScale -= deltaScale;
            if(targetScale.x < minScale)
            {
                targetScale = Vector3.one * minScale;
            }
            else
            {
                targetPosition -= new Vector3(deltaScale.x * scalePercentX, deltaScale.y * scalePercentY, 0);
            }
        }

        public void AbruptCentralizeOnChild(Transform child)
        {
            if(child.transform.parent == transform)
            {
                // Handles only a direct child. Its local position is negated and scaled by the
                // current x scale, so a child at (200,50) with scale 2 moves the container to
                // (-400,-100) before clamping.
                var finalPos = -child.localPosition * container.transform.localScale.x;
                
                finalPos = RestrictBounds(finalPos);
                targetPosition = finalPos;
                // Writing the transform as well as the target skips the easing, so the jump is
                // immediate.
                container.transform.localPosition = finalPos;
            }
        }
	}
}
