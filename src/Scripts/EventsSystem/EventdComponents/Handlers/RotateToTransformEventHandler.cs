/*
 * Turns a character to face a target transform when its EventsManager event fires, with the same
 * behavior for the normal and the immediate callback. Callbacks are registered in Awake, if
 * EventsManager exists then, and unregistered in OnDestroy. The facing direction is computed fresh
 * from the positions at the moment of the event.
 */
using EventsSystem;
using UnityEngine;

namespace EventsSystem
{
    [AddComponentMenu("EventsSystem/Handlers/RotateToTransformEventHandler")]
    public class RotateToTransformEventHandler : MonoBehaviour, IEventHandler
    {
        [SerializeField]
        private EventIdEnum eventId;
        [SerializeField]
        private AbstractCharacterController characterComponent;
        [SerializeField]
        private Transform transformToLook;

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
            ActivateRotate();
        }

        public void EventTriggeredImmediateAction()
        {
            ActivateRotate();
        }
#endregion

        private void ActivateRotate()
        {
            // The direction is the target position minus the character position. A character at
            // (1,0,1) and a target at (4,0,5) give (3,0,4). Positions are read at event time, so a
            // moving target is faced where it is at that moment.
            characterComponent.SmoothRotation_OneCall(transformToLook.position - characterComponent.transform.position, 360f);
        }
    }
}
