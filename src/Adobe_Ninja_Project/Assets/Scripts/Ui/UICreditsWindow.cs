/*
 * Scrolls a credits container from where it sat at Awake toward an end point while the window is
 * shown, then stops. Show puts the container back at its start and turns the per-frame movement
 * on. Close hides the window and turns the movement off, so reopening always replays the scroll
 * from the beginning.
 */
using UnityEngine;

namespace Ui
{
	public class UICreditsWindow : UIBaseWindow 
	{
        [Header("References")]
        [SerializeField]
        private UIWidget containerContent;
        [SerializeField]
        private UILabel labelCreditsText;

        [Header("Setup")]
        [SerializeField]
        private ContentPieceStruct[] contentPieces;
        [SerializeField]
        private Vector3 scrollEndPosition;
        [Range(0.1f, 10f)]
        [SerializeField]
        private float scrollSpeed;

        bool updateOn;
        Vector3 scrollStartPosition;

		void Awake() 
		{
            // The serialized end point is an offset from the panel. Adding the panel's world
            // position turns it into a world point that can be compared with transform.position.
            scrollEndPosition += Panel.transform.position;
            scrollStartPosition = containerContent.transform.position;
		}
		
        public override void Initialize()
        {
            DisableInteraction();
            Panel.alpha = 0;
            Deactivate();
        }

        public override void Show()
        {
            Activate();
            Panel.alpha = 1;
            EnableInteraction();
            containerContent.transform.position = scrollStartPosition;
            updateOn = true;
        }

        public override void Close()
        {
            DisableInteraction();
            Panel.alpha = 0;
            Deactivate();
            updateOn = false;
        }

        void Update()
        {
            if(updateOn)
            {
                // MoveTowards never overshoots. At scrollSpeed 2 the container moves at most 2
                // world units per second and lands exactly on the end point, which lets the
                // equality check below end the scroll.
                containerContent.transform.position = Vector3.MoveTowards(containerContent.transform.position, scrollEndPosition, Time.deltaTime * scrollSpeed);

                if(containerContent.transform.position == scrollEndPosition)
                {
                    updateOn = false;
                    Debug.Log("[UICreditsWindow]Credits Animation Done");
                }
            }
        }

        [System.Serializable]
        private struct ContentPieceStruct
        {
            public string headerName;

            public string[] peopleName;
        }
	}
}
