/*
 * Watches a Healthable every frame and, the first time its health drops below the threshold,
 * optionally activates and then triggers an EventsManager event.
 */
using EventsSystem;
using UnityEngine;

namespace EventsSystem
{
    [AddComponentMenu("EventsSystem/Triggers/KiMetricEventTrigger")]
    public class KiMetricEventTrigger : MonoBehaviour, IEventTrigger
    {
        [SerializeField]
        private EventIdEnum eventId;
        [SerializeField]
        private Healthable healthableToObserve;
        [SerializeField]
        private float kiMetric;
        [SerializeField]
        private bool activate;

#region Unity_Callbacks
        public void Update()
        {
            // With a threshold of 25, a health of 25 does not fire but 24.9 does, since the
            // comparison is strict.
            if(healthableToObserve.GetHealth() < kiMetric)
            {
                if(activate)
                    ActivateEvent();
                TriggerEvent();
                // Disabling the component stops Update, so the event fires only once.
                enabled = false;
            }
        }
#endregion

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
