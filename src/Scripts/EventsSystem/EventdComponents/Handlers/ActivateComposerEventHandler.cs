/*
 * Tied to one configured event, this component activates a GameActionsComposer when either the
 * normal or the immediate callback fires. It registers in Awake and unregisters in OnDestroy,
 * passing the same method groups so the removal matches.
 */
using UnityEngine;

namespace EventsSystem {

  [AddComponentMenu ("EventsSystem/Handlers/ActivateComposerEventHandler")]
  public class ActivateComposerEventHandler : MonoBehaviour, IEventHandler {

    [SerializeField] private EventIdEnum eventId;

    [SerializeField] private GameActionsComposer composerToActivate;

    /// <summary>
    /// Registration is skipped if EventsManager.Instance is still null, so the manager's Awake must
    /// run first.
    /// </summary>
    public void Awake () {
      RegisterCallbackActions ();
    }

    public void OnDestroy () {
      UnregisterCallbackActions ();
    }

    public void RegisterCallbackActions () {
      if (EventsManager.Instance != null) {
        EventsManager.Instance.RegisterCallbackActionsFor (eventId, EventTriggeredAction, EventTriggeredImmediateAction);
      }
    }

    public void UnregisterCallbackActions () {
      if (EventsManager.Instance != null) {
        EventsManager.Instance.UnregisterCallbackActionsFor (eventId, EventTriggeredAction, EventTriggeredImmediateAction);
      }
    }

    public void EventTriggeredAction () {
      ApplyActivationAndDeactivation ();
    }

    public void EventTriggeredImmediateAction () {
      ApplyActivationAndDeactivation ();
    }

    private void ApplyActivationAndDeactivation () {
      composerToActivate.Activate ();
    }
  }
}
