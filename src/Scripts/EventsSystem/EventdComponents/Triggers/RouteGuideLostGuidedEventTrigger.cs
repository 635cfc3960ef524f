/*
 * Optionally activates and then triggers an EventsManager event each time a character reports
 * OnLostGuided.
 */
using EventsSystem;
using UnityEngine;

namespace EventsSystem
{
    [AddComponentMenu("EventsSystem/Triggers/RouteGuideLostGuidedEventTrigger")]
    public class RouteGuideLostGuidedEventTrigger : MonoBehaviour, IEventTrigger
    {
        [SerializeField]
        private EventIdEnum eventId;
        [SerializeField]
        private CharacterComponent characterToObserve;
        [SerializeField]
        private bool activate;
#region Unity_Callbacks
        public void Awake()
        {
            // characterToObserve must be assigned by Awake.
            characterToObserve.OnLostGuided += ObservedObjectActivated;
        }
#endregion

        /// <summary>
        /// The handler is never unsubscribed here, so each loss fires the event again.
        /// </summary>
        private void ObservedObjectActivated()
        {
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
