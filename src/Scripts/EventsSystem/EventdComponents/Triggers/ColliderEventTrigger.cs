/*
 * Activates, when configured, and then triggers an EventsManager event each time an object tagged
 * Player enters this trigger collider.
 */
using EventsSystem;
using UnityEngine;

namespace EventsSystem
{
    [AddComponentMenu("EventsSystem/Triggers/ColliderEventTrigger")]
    public class ColliderEventTrigger : MonoBehaviour, IEventTrigger
    {
        [SerializeField]
        private EventIdEnum eventId;
        [SerializeField]
        private bool activate;

        private void OnTriggerEnter(Collider other)
        {
            // The Player tag is built from the Tags enum, so the object's tag must match that
            // string exactly.
            if(other.tag == EnumUtils.ParseToString<Tags>(Tags.Player))
            {
                // Activation runs before the trigger call, never after it.
                if(activate)
                    ActivateEvent();
                TriggerEvent();
            }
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
