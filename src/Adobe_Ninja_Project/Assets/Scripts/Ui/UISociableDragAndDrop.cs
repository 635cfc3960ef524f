/*
 * Extends UIDragDropItem so other components can listen to press, drag-start and drag-move through
 * public Action fields. Each of these is raised before the base handling runs. On release it can
 * also snap the item back to the world position it had at the end of its first frame.
 */
using UnityEngine;
using System.Collections;
using System;

namespace Ui
{
    /// <summary>
    /// Tells the listeners what is happening with the DragAndDrop
    /// </summary>
	public class UISociableDragAndDrop : UIDragDropItem
	{
        [Header("Sociable")]
        [SerializeField]
        private bool goToDefaultPositionOnRelease;

        private Vector3 defaultPosition;

        public Action<bool> OnOutsidePress;
        public Action OnOutsideDragDropStart;
        public Action<GameObject> OnOutsideDragDropRelease;
        public Action<Vector2> OnOutsideDragDropMove;
        protected override void Start() 
        {
            base.Start();
            StartCoroutine(WaitAnchorsUpdate());
        }

        IEnumerator WaitAnchorsUpdate()
        {
            // Waiting for the end of the frame records the position after that frame's updates.
            // Until then, defaultPosition is Vector3.zero.
            yield return new WaitForEndOfFrame();
            defaultPosition = transform.position;
        }

        protected override void OnPress(bool isPressed)
        {
            if(OnOutsidePress != null)
            {
                OnOutsidePress(isPressed);
            }
            if(isPressed == false && goToDefaultPositionOnRelease)
            {
                // The snap back happens before the base release handling runs.
                transform.position = defaultPosition;
            }
            base.OnPress(isPressed);
        }

        protected override void OnDragDropStart()
        {
            if (OnOutsideDragDropStart != null)
            {
                OnOutsideDragDropStart();
            }
            base.OnDragDropStart();
        }

        protected override void OnDragDropMove(Vector2 delta)
        {
            if (OnOutsideDragDropMove != null)
            {
                OnOutsideDragDropMove(delta);
            }
            base.OnDragDropMove(delta);
        }
        
	}
}
