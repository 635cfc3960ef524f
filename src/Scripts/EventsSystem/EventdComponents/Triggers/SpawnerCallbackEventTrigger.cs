/*
 * Turns a SpawnerComponent's activated or done custom-action callback into an EventsManager event,
 * optionally activating it before triggering. The serialized callbackType chooses the callback in
 * Awake and the one to remove in OnDestroy.
 */
using EventsSystem;
using UnityEngine;

namespace EventsSystem
{
    [AddComponentMenu("EventsSystem/Triggers/SpawnerCallbackEventTrigger")]
    public class SpawnerCallbackEventTrigger : MonoBehaviour, IEventTrigger
    {
        private enum SpawnerCallbackTypeEnum
        {
            On_Activated,
            On_Done
        }

        [SerializeField]
        private EventIdEnum eventId;
        [SerializeField]
        private bool activate;
        [SerializeField]
        private SpawnerComponent spawner;
        [SerializeField]
        private SpawnerCallbackTypeEnum callbackType;
#region Unity_Callbacks
        /// <summary>
        /// spawner must be assigned by Awake, and only the chosen callback is subscribed.
        /// </summary>
        public void Awake()
        {
            switch(callbackType)
            {
                case SpawnerCallbackTypeEnum.On_Activated:
                    spawner.OnActivatedCustomAction += ApplyTrigger;
                    break;

                case SpawnerCallbackTypeEnum.On_Done:
                    spawner.OnDoneCustomAction += ApplyTrigger;
                    break;
            }
        }

        /// <summary>
        /// This mirrors Awake, so changing callbackType at runtime would leave the original
        /// subscription in place.
        /// </summary>
        public void OnDestroy()
        {
            switch(callbackType)
            {
                case SpawnerCallbackTypeEnum.On_Activated:
                    spawner.OnActivatedCustomAction -= ApplyTrigger;
                    break;

                case SpawnerCallbackTypeEnum.On_Done:
                    spawner.OnDoneCustomAction -= ApplyTrigger;
                    break;
            }
        }
#endregion

        /// <summary>
        /// This fires on every raise of the chosen callback, with activation first when the flag is
        /// set.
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
