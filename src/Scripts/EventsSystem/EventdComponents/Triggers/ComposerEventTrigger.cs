/*
 * Forwards one of a GameActionsComposer's callbacks to EventsManager. When the composer raises the
 * chosen callback, the component optionally activates its event and then triggers it. The
 * serialized callbackType picks the callback in Awake, and the same value picks the one to
 * unsubscribe in OnDestroy.
 */
using EventsSystem;
using UnityEngine;

namespace EventsSystem
{
    [AddComponentMenu("EventsSystem/Triggers/ComposerEventTrigger")]
    public class ComposerEventTrigger : MonoBehaviour, IEventTrigger
    {
        private enum ComposerCallbackTypeEnum
        {
            On_Activate,
            On_Done
        }

        [SerializeField]
        private EventIdEnum eventId;
        [SerializeField]
        private bool activate;
        [SerializeField]
        private GameActionsComposer theComposer;
        [SerializeField]
        private ComposerCallbackTypeEnum callbackType;

#region Unity_Callbacks
        /// <summary>
        /// Subscription happens in Awake, so it is in place before any Start can run the composer.
        /// </summary>
        private void Awake()
        {
            switch(callbackType)
            {
                case ComposerCallbackTypeEnum.On_Activate:
                    theComposer.OnActivate += ApplyTrigger;
                    break;

                case ComposerCallbackTypeEnum.On_Done:
                    theComposer.OnDone += ApplyTrigger;
                    break;
            }
        }

        /// <summary>
        /// The composer may already be destroyed when this object goes away, and Unity's destroyed
        /// objects compare equal to null, so unsubscribing is skipped then.
        /// </summary>
        private void OnDestroy()
        {
            if(theComposer != null)
            {
                // callbackType must not change between Awake and OnDestroy; otherwise the wrong
                // callback would be removed and the handler would stay attached.
                switch(callbackType)
                {
                    case ComposerCallbackTypeEnum.On_Activate:
                        theComposer.OnActivate -= ApplyTrigger;
                        break;

                    case ComposerCallbackTypeEnum.On_Done:
                        theComposer.OnDone -= ApplyTrigger;
                        break;
                }
            }
        }
#endregion

        /// <summary>
        /// Shared by both callback types, this applies the activate flag first and then triggers.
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
