/*
 * Fires an EventsManager event once, the first time a KeyToActivateLogic reports that its logic
 * was activated, optionally activating the event before triggering it.
 */
using EventsSystem;
using UnityEngine;

namespace EventsSystem
{
    [AddComponentMenu("EventsSystem/Triggers/KeyLogicActivatedByEventTrigger")]
    public class KeyLogicActivatedByEventTrigger : MonoBehaviour, IEventTrigger
    {
        [SerializeField]
        private EventIdEnum eventId;
        [SerializeField]
        private KeyToActivateLogic objectToObserve;
        [SerializeField]
        private bool activate;
#region Unity_Callbacks
        public void Awake()
        {
            // objectToObserve must be assigned by Awake, and the subscription is made here.
            objectToObserve.OnLogicActivated += ObservedObjectActivated;
        }
#endregion

        private void ObservedObjectActivated()
        {
            // Unsubscribing first makes this a one-shot, so later activations of the same key do
            // not fire the event again.
            objectToObserve.OnLogicActivated -= ObservedObjectActivated;

            if(activate)
                ActivateEvent();
            TriggerEvent();
        }

        public void ActivateEvent()
        {
            EventsManager.Instance.ActivateEvent(eventId);
        }

        public void TriggerEvent()
        {
            EventsManager.Instance.TriggerEvent(eventId);
        }
    }
}
