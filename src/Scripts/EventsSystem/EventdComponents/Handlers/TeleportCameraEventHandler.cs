/*
 * Moves the camera to a given transform's position when its EventsManager event fires, with the
 * same behavior for the normal and the immediate callback. Callbacks are registered in Awake, if
 * EventsManager exists then, and removed in OnDestroy. Only the position is used, and it is read
 * at event time.
 */
using EventsSystem;
using UnityEngine;

namespace EventsSystem
{
    [AddComponentMenu("EventsSystem/Handlers/TeleportCameraEventHandler")]
    public class TeleportCameraEventHandler : MonoBehaviour
    {
        [SerializeField]
        private EventIdEnum eventId;
        [SerializeField]
        private Transform transformToTeleport;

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
            ApplyActivationAndDeactivation();
        }

        public void EventTriggeredImmediateAction()
        {
            ApplyActivationAndDeactivation();
        }
#endregion

        private void ApplyActivationAndDeactivation()
        {
            // Only the position is passed, so the transform's rotation and scale have no effect,
            // and CameraController.Instance must exist when the event fires.
            CameraController.Instance.TeleportCamera(transformToTeleport.position);
        }
    }
}
