/*
 * Hosts several separate overlays: a forfeit pop-up with a paged item scroller, a center message
 * with an optional title, a top banner, a sliding push notification and a rate prompt. Each
 * overlay is shown and hidden by toggling its own container, and user responses go out through the
 * delegates rather than being handled here. Only the forfeit pop-up keeps state. ShowForfeitPopUp
 * works out the last page from the item count, fills the slots and resets to page 0. The arrow
 * handlers then pick the nearest marker left or right of the scroll view's starting x, center on
 * it and refresh the arrows.
 */
using UnityEngine;
using System;

namespace Ui
{
    public class UINotifyWindow : UIBaseWindow
    {
        //const
        private const float FORFEIT_POPUP_SLOTS_ON_SCREEN = 4f;

        //Serialized
        #region ForfeitPopUp
        [Header("Forfeit PopUp")]
        [SerializeField]
        private GameObject forfeitPopUpContainer;
        [SerializeField]
        private UIScrollView forfeitScrollView;
        [SerializeField]
        private UICenterScroll forfeitCenterScroll;
        [SerializeField]
        private UIButton forfeitScrollViewLeftArrow;
        [SerializeField]
        private UIButton forfeitScrollViewRightArrow;
        /// <summary>
        /// Markers the scroll view can center on. The arrow handlers choose one by its world x and
        /// store its index in currentScrollViewPositon.
        /// </summary>
        [SerializeField]
        private Transform[] forfeitScrollViewPositions;
        [SerializeField]
        private UIForfeitPopUpSlot[] forfeitSlots;
        [SerializeField]
        private UIGrid forfeitSlotsGrid;
        [SerializeField]
        private UILabel forfeitXp;
        [SerializeField]
        private UILabel forfeitMon;
        #endregion

        #region CenterNotification
        [Header("Center")]
        [SerializeField]
        private GameObject centerNotificationContainer;
        [SerializeField]
        private UILabel centerNotificationLabel;
        [SerializeField]
        private UISprite centerNotificationTitleBar;
        [SerializeField]
        private UILabel centerNotificationTitleLabel;
        #endregion

        #region TopNotification
        [Header("Top")]
        [SerializeField]
        private GameObject topNotificationContainer;
        [SerializeField]
        private UILabel topNotificationLabel;
        #endregion

        #region PushSimpleNotification
        [Header("Simple Push")]
        [SerializeField]
        private GameObject simplePushNotificationContainer;
        [SerializeField]
        private UISimplePushNotification uiSimplePushNotification;
        #endregion

        #region RateNotification
        [Header("Rate")]
        [SerializeField]
        private GameObject rateContainer;
        #endregion

        //Private
        #region ForfeitPopUp
        private float scrollViewStartPositionX;
        /// <summary>
        /// Index of the marker most recently centered on; 0 counts as the first page.
        /// </summary>
        private int currentScrollViewPositon;
        /// <summary>
        /// Highest page index for the current item list, set by ShowForfeitPopUp.
        /// </summary>
        private int lastScrollViewPosition;
        /// <summary>
        /// Cached in Awake so that UpdateArrows can turn arrow clicks on and off without looking
        /// the colliders up each time.
        /// </summary>
        private Collider forfeitScrollViewLeftArrowCollider;
        private Collider forfeitScrollViewRightArrowCollider;
        #endregion

        //Delegates
        public Action<bool> OnForfeitPopUpResponse;
        public Action OnCenterScrollOKButtonClick;
        public Action OnSimplePushNotificationEnd;
        public Action OnOutsideRateYesButtonClick;
        public Action OnOutsideRateNoButtonClick;

        public override void Initialize()
        {
            DisableInteraction();
            Panel.alpha = 0f;
            Deactivate();
        }

        public override void Show()
        {
            Activate();
            Panel.alpha = 1f;
            EnableInteraction();
        }

        public override void Close()
        {
            DisableInteraction();
            Panel.alpha = 0f;
            Deactivate();
        }

        void Awake()
        {
            // Read once, before any paging, so it holds the scroll view's starting position.
            scrollViewStartPositionX = forfeitScrollView.transform.position.x;

            forfeitScrollViewLeftArrowCollider = forfeitScrollViewLeftArrow.GetComponent<Collider>();
            forfeitScrollViewRightArrowCollider = forfeitScrollViewRightArrow.GetComponent<Collider>();
        }

        #region Forfeit Notification
        public void ShowForfeitPopUp(ForfeitManager.ForfeitDataStruct forfeitData, int[] itemsPrices)
        {
            forfeitPopUpContainer.SetActive(true);

            forfeitXp.text = forfeitData.xp + " xp";
            forfeitMon.text = forfeitData.mon.ToString();

            // Pages needed minus one, using float division. 5 items give ceil(5/4)=2, so the last
            // page is 1; 4 items give 0; an empty list is handled separately as 0.
            lastScrollViewPosition = forfeitData.items.Count <= 0 ? 0 : Mathf.CeilToInt(forfeitData.items.Count / FORFEIT_POPUP_SLOTS_ON_SCREEN) - 1;

            PopulateForfeitItems(forfeitData, itemsPrices);

            // Paging restarts at index 0. The scroll view is not recentered here.
            currentScrollViewPositon = 0;
            UpdateArrows();
        }

        public void CloseForfeitPopUp()
        {
            forfeitPopUpContainer.SetActive(false);
        }

        /// <summary>
        /// Fills slot i from item i, using price itemsPrices[i] and the dictionary value for that
        /// item's Id, then hides every slot past the item count. forfeitSlots and itemsPrices must
        /// each have at least items.Count elements, or the indexing throws.
        /// </summary>
        private void PopulateForfeitItems(ForfeitManager.ForfeitDataStruct forfeitData, int[] itemsPrices)
        {
            for (int i = 0; i < forfeitData.items.Count; i++)
            {
                // An item is shown only while the dictionary has more than i entries. Beyond that
                // the item is skipped without a log, and its slot keeps whatever active state it
                // already had.
                if (forfeitData.itemsDictionary.Count > i)
                {
                    if (forfeitData.itemsDictionary.ContainsKey(forfeitData.items[i].ItemData.Id))
                    {
                        forfeitSlots[i].gameObject.SetActive(true);
                        forfeitSlots[i].UpdateSlot(forfeitData.items[i], itemsPrices[i], forfeitData.itemsDictionary[forfeitData.items[i].ItemData.Id]);
                    }
                    else
                    {
                        // A missing Id is logged, and its slot's active state is left unchanged.
                        Debug.LogError("ForfeitData itemsDictionary doesn't contain " + forfeitData.items[i].ItemData.Id);
                    }
                }
            }

            for (int i = forfeitData.items.Count; i < forfeitSlots.Length; i++)
            {
                forfeitSlots[i].gameObject.SetActive(false);
            }
        }

        public void OnForfeitPopUpResponseYes()
        {
            if (OnForfeitPopUpResponse != null)
            {
                OnForfeitPopUpResponse(true);
            }
        }

        public void OnForfeitPopUpResponseNo()
        {
            if (OnForfeitPopUpResponse != null)
            {
                OnForfeitPopUpResponse(false);
            }
        }

        /// <summary>
        /// A disabled arrow also has its collider turned off so it cannot be clicked. With one page
        /// (up to 4 items) both arrows are off; with 5 items on page 0 only the right arrow works.
        /// </summary>
        private void UpdateArrows()
        {
            if (IsLastLeftPositon())
            {
                forfeitScrollViewLeftArrow.state = UIButtonColor.State.Disabled;
                forfeitScrollViewLeftArrowCollider.enabled = false;
            }
            else
            {
                forfeitScrollViewLeftArrow.state = UIButtonColor.State.Normal;
                forfeitScrollViewLeftArrowCollider.enabled = true;
            }

            if (IsLastRightPositon())
            {
                forfeitScrollViewRightArrow.state = UIButtonColor.State.Disabled;
                forfeitScrollViewRightArrowCollider.enabled = false;
            }
            else
            {
                forfeitScrollViewRightArrow.state = UIButtonColor.State.Normal;
                forfeitScrollViewRightArrowCollider.enabled = true;
            }
        }

        public void OnForfeitLeftArrowClick()
        {
            if (!IsLastLeftPositon())
            {
                // The new index comes from the marker positions rather than from subtracting one.
                currentScrollViewPositon = MostCloserLeftPosition();
                forfeitCenterScroll.CenterOn(forfeitScrollViewPositions[currentScrollViewPositon]);
                UpdateArrows();
            }
        }

        public void OnForfeitRightArrowClick()
        {
            if (!IsLastRightPositon())
            {
                currentScrollViewPositon = MostCloserRightPosition();
                forfeitCenterScroll.CenterOn(forfeitScrollViewPositions[currentScrollViewPositon]);
                UpdateArrows();
            }
        }

        /// <summary>
        /// Returns the marker left of scrollViewStartPositionX that is nearest to it, skipping
        /// markers less than 1 unit away, or 0 if none qualifies. The best distance is stored
        /// truncated to an int, so a later marker is compared against that truncated value.
        /// Example: markers 10, 400 and 800 units to the left give the 10-unit one.
        /// </summary>
        private int MostCloserLeftPosition()
        {
            int closerPosition = 0;
            int lastDistanceCalculated = int.MaxValue;

            for (int i = 0; i < forfeitScrollViewPositions.Length; i++)
            {
                if (forfeitScrollViewPositions[i].position.x < scrollViewStartPositionX)
                {
                    if (Mathf.Abs(forfeitScrollViewPositions[i].position.x - scrollViewStartPositionX) < lastDistanceCalculated)
                    {
                        if (Mathf.Floor(Mathf.Abs(forfeitScrollViewPositions[i].position.x - scrollViewStartPositionX)) > 0)
                        {
                            lastDistanceCalculated = (int)Mathf.Abs(forfeitScrollViewPositions[i].position.x - scrollViewStartPositionX);
                            closerPosition = i;
                        }
                    }
                }
            }

            return closerPosition;
        }

        private bool IsLastLeftPositon()
        {
            return currentScrollViewPositon == 0;
        }

        /// <summary>
        /// Mirror of MostCloserLeftPosition for markers to the right of the start x. Here only a
        /// marker at exactly zero distance is skipped, and 0 is returned if none qualifies.
        /// </summary>
        private int MostCloserRightPosition()
        {
            int closerPosition = 0;
            int lastDistanceCalculated = int.MaxValue;

            for (int i = 0; i < forfeitScrollViewPositions.Length; i++)
            {
                if (forfeitScrollViewPositions[i].position.x > scrollViewStartPositionX)
                {
                    if (Mathf.Abs(forfeitScrollViewPositions[i].position.x - scrollViewStartPositionX) < lastDistanceCalculated)
                    {
                        if (Mathf.Abs(forfeitScrollViewPositions[i].position.x - scrollViewStartPositionX) > 0)
                        {
                            lastDistanceCalculated = (int)Mathf.Abs(forfeitScrollViewPositions[i].position.x - scrollViewStartPositionX);
                            closerPosition = i;
                        }
                    }
                }
            }

            return closerPosition;
        }

        /// <summary>
        /// With a single page, both this check and IsLastLeftPositon are true at index 0, so both
        /// arrows stay disabled.
        /// </summary>
        private bool IsLastRightPositon()
        {
            return currentScrollViewPositon == lastScrollViewPosition;
        }
        #endregion

        #region Center Notification
        public void ShowCenterNotification(string text, bool haveTitle, string titleText)
        {
            centerNotificationContainer.SetActive(true);

            centerNotificationLabel.text = text;

            // Without a title, the bar and label are hidden and the text is cleared so that no
            // earlier title stays behind.
            if (haveTitle)
            {
                centerNotificationTitleBar.gameObject.SetActive(true);
                centerNotificationTitleLabel.gameObject.SetActive(true);
                centerNotificationTitleLabel.text = titleText;
            }
            else
            {
                centerNotificationTitleBar.gameObject.SetActive(false);
                centerNotificationTitleLabel.gameObject.SetActive(false);
                centerNotificationTitleLabel.text = string.Empty;
            }
        }

        public void CloseCenterNotification()
        {
            centerNotificationContainer.SetActive(false);
        }

        public void OnCenterScrollOKButtonClicked()
        {
            if (OnCenterScrollOKButtonClick != null)
            {
                OnCenterScrollOKButtonClick();
            }
        }
        #endregion

        #region Top Notification
        /// <summary>
        /// The banner stays up until CloseTopNotification is called; showing it again only replaces
        /// the text.
        /// </summary>
        public void ShowTopNotification(string text)
        {
            topNotificationContainer.SetActive(true);

            topNotificationLabel.text = text;
        }

        public void CloseTopNotification()
        {
            topNotificationContainer.SetActive(false);
        }
        #endregion

        #region Simple Push Notification
        /// <summary>
        /// sideOffView chooses the side the notification slides in from.
        /// </summary>
        public void ShowSimplePushNotification(string text, UISimplePushNotification.SimpleNotificationStartPosition sideOffView)
        {
            simplePushNotificationContainer.SetActive(true);

            uiSimplePushNotification.ShowSimplePushNotification(text, sideOffView);
            // Subscribed for this run only; CloseSimplePushNotification removes it when the push
            // ends.
            uiSimplePushNotification.OnSimplePushEnd += CloseSimplePushNotification;
        }

        /// <summary>
        /// Runs when the push ends. It hides the container, unsubscribes so that repeated shows do
        /// not stack handlers, then raises OnSimplePushNotificationEnd.
        /// </summary>
        public void CloseSimplePushNotification()
        {
            simplePushNotificationContainer.SetActive(false);
            uiSimplePushNotification.OnSimplePushEnd -= CloseSimplePushNotification;

            if (OnSimplePushNotificationEnd != null)
            {
                OnSimplePushNotificationEnd();
            }
        }
        #endregion

        #region Rate Notification
        /// <summary>
        /// Only toggles the container. The yes and no handlers pass the choice on and leave the
        /// container visible; CloseRateNotification hides it.
        /// </summary>
        public void ShowRateNotification()
        {
            rateContainer.SetActive(true);
        }

        public void CloseRateNotification()
        {
            rateContainer.SetActive(false);
        }

        public void OnRateYesButtonClick()
        {
            if (OnOutsideRateYesButtonClick != null)
            {
                OnOutsideRateYesButtonClick();
            }
        }

        public void OnRateNoButtonClick()
        {
            if (OnOutsideRateNoButtonClick != null)
            {
                OnOutsideRateNoButtonClick();
            }
        }
        #endregion
    }
}
