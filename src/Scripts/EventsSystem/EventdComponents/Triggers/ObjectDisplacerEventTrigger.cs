/*
 * Optionally activates and then triggers an EventsManager event every time an ObjectDisplacer
 * reports a completed movement.
 */
using EventsSystem;
using UnityEngine;

namespace EventsSystem
{
    [AddComponentMenu("EventsSystem/Triggers/ObjectDisplacerEventTrigger")]
    public class ObjectDisplacerEventTrigger : MonoBehaviour, IEventTrigger
    {
        [SerializeField]
        private EventIdEnum eventId;
        [SerializeField]
        private bool activate;
        [SerializeField]
        private ObjectDisplacer objectDisplacerToObserve;

        private void Start()
        {
            // The subscription is made in Start and never removed, so each completed movement
            // fires the event again.
            objectDisplacerToObserve.OnCompletedMovement += ObjectDisplacerCompletedMovement;
        }

        /// <summary>
        /// Activation, when set, comes before the trigger call.
        /// </summary>
        private void ObjectDisplacerCompletedMovement()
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
