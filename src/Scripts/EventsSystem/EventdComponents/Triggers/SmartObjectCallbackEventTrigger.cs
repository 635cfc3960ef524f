/*
 * Turns one of a SmartObject's three interaction callbacks into an EventsManager event. The
 * serialized callbackType chooses which callback to subscribe to in Awake and which one to
 * unsubscribe from in OnDestroy. When that callback is raised, the event is optionally activated
 * and then triggered.
 */
using EventsSystem;
using SmartObjects;
using UnityEngine;

namespace EventsSystem
{
    [AddComponentMenu("EventsSystem/Triggers/SmartObjectCallbackEventTrigger")]
    public class SmartObjectCallbackEventTrigger : MonoBehaviour, IEventTrigger
    {
        private enum SmartObjectCallbackTypeEnum
        {
            On_Play_Interaction,
            On_Free_Interaction,
            On_End_Interaction
        }

        [SerializeField]
        private EventIdEnum eventId;
        [SerializeField]
        private bool activate;
        [SerializeField]
        private SmartObject smartObject;
        [SerializeField]
        private SmartObjectCallbackTypeEnum callbackType;

#region Unity_Callbacks
        /// <summary>
        /// smartObject must be assigned by Awake. Only the callback picked by callbackType is
        /// subscribed, so the other two interaction stages are ignored.
        /// </summary>
        public void Awake()
        {
            switch(callbackType)
            {
                case SmartObjectCallbackTypeEnum.On_Play_Interaction:
                    smartObject.OnPlayInteraction += ApplyTrigger;
                    break;

                case SmartObjectCallbackTypeEnum.On_Free_Interaction:
                    smartObject.OnFreeInteraction += ApplyTrigger;
                    break;

                case SmartObjectCallbackTypeEnum.On_End_Interaction:
                    smartObject.OnEndInteraction += ApplyTrigger;
                    break;
            }
        }

        /// <summary>
        /// This mirrors the Awake switch, so callbackType must stay the same between the two calls,
        /// or the subscribed handler is never removed. Unlike the composer trigger, this path does
        /// not check smartObject for null.
        /// </summary>
        public void OnDestroy()
        {
            switch(callbackType)
            {
                case SmartObjectCallbackTypeEnum.On_Play_Interaction:
                    smartObject.OnPlayInteraction -= ApplyTrigger;
                    break;

                case SmartObjectCallbackTypeEnum.On_Free_Interaction:
                    smartObject.OnFreeInteraction -= ApplyTrigger;
                    break;

                case SmartObjectCallbackTypeEnum.On_End_Interaction:
                    smartObject.OnEndInteraction -= ApplyTrigger;
                    break;
            }
        }
#endregion

        /// <summary>
        /// Shared by all three callback types, this applies the activate flag first and then
        /// triggers the event.
        /// </summary>
        private void ApplyTrigger()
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
