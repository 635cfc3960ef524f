/*
 * Fires an EventsManager event once, the first time a character reports that it ended its guide,
 * optionally activating the event before triggering it.
 */
using EventsSystem;
using UnityEngine;

namespace EventsSystem
{
    [AddComponentMenu("EventsSystem/Triggers/RouteGuideEndedGuideEventTrigger")]
    public class RouteGuideEndedGuideEventTrigger : MonoBehaviour, IEventTrigger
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
            characterToObserve.OnEndedGuide += ObservedObjectActivated;
        }
#endregion

        private void ObservedObjectActivated()
        {
            // Removing the handler before firing makes this one-shot, so later guide endings are
            // ignored.
            characterToObserve.OnEndedGuide -= ObservedObjectActivated;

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
