/*
 * Shows one of three kinds of notification through NotifyManager when its EventsManager event
 * fires, with the same result for the normal and the immediate callback. The serialized type picks
 * which NotifyManager call is made. Each kind reads only its own inspector fields under its
 * header, and the text field is shared by all three. Callbacks are registered in Awake, if
 * EventsManager exists then, and removed in OnDestroy.
 */
using EventsSystem;
using UnityEngine;

namespace EventsSystem
{
    [AddComponentMenu("EventsSystem/Handlers/ShowNotificationHandler")]
    public class ShowNotificationHandler : MonoBehaviour, IEventHandler
    {
        /// <summary>
        /// Unity stores serialized enums by their integer value, so reordering these members
        /// changes the kind chosen on existing components.
        /// </summary>
        private enum NotificationType
        {
            SimplePush,
            Center,
            Top
        }

        [SerializeField]
        private EventIdEnum eventId;
        [SerializeField]
        private NotificationType type;
        [Multiline]
        [SerializeField]
        private string text;
        /// <summary>
        /// haveTitle and titleText are read only by the Center branch.
        /// </summary>
        [SerializeField]
        [Header("Center Notification")]
        private bool haveTitle;
        [SerializeField]
        private string titleText;
        /// <summary>
        /// sideOffView is read only by the SimplePush branch.
        /// </summary>
        [SerializeField]
        [Header("Simple Push Notification")]
        private UISimplePushNotification.SimpleNotificationStartPosition sideOffView;
        /// <summary>
        /// The display time is read only by the Top branch.
        /// </summary>
        [SerializeField]
        [Header("Top Notification")]
        private float time;

#region Unity_Callbacks
        public void Awake()
        {
            RegisterCallbackActions();
        }

        public void OnDestroy()
        {
            UnregisterCallbackActions();
        }
#endregion

#region IEventHandler_Fun
        public void RegisterCallbackActions()
        {
            if(EventsManager.Instance != null)
                EventsManager.Instance.RegisterCallbackActionsFor(eventId, EventTriggeredAction, EventTriggeredImmediateAction);
        }

        public void UnregisterCallbackActions()
        {
            if(EventsManager.Instance != null)
                EventsManager.Instance.UnregisterCallbackActionsFor(eventId, EventTriggeredAction, EventTriggeredImmediateAction);
        }

        public void EventTriggeredAction()
        {
            ShowNotification();
        }

        public void EventTriggeredImmediateAction()
        {
            ShowNotification();
        }
#endregion

        private void ShowNotification()
        {
            // Every case passes text, and the other arguments depend on the type. A value outside
            // the three cases shows nothing.
            switch(type)
            {
                case NotificationType.SimplePush:
                    NotifyManager.Instance.ShowSimplePushNotification(text, sideOffView);
                break;
                case NotificationType.Top:
                    NotifyManager.Instance.ShowTopNotification(text, time);
                break;
                case NotificationType.Center:
                    NotifyManager.Instance.ShowCenterNotification(text, haveTitle, titleText);
                break;
            }
        }
    }
}
