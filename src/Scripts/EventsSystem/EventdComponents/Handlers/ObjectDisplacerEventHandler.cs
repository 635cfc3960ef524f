/*
 * Starts or force-stops an ObjectDisplacer when its event fires, choosing by a configured
 * OperationType. The normal and immediate callbacks do the same thing, so an event replayed at
 * startup repeats the chosen operation.
 */
using UnityEngine;

namespace EventsSystem {

  [AddComponentMenu ("EventsSystem/Handlers/ObjectDisplacerEventHandler")]
  public class ObjectDisplacerEventHandler : MonoBehaviour, IEventHandler {

    /// <summary>
    /// Any value other than PLAY or FORCE_STOP falls through the switch and does nothing.
    /// </summary>
    private enum OperationType {

      PLAY,

      FORCE_STOP
    };

    [SerializeField] private EventIdEnum eventId;

    [SerializeField]
    private ObjectDisplacer targetObjectDisplacer;

    /// <summary>
    /// The default is PLAY, the first member.
    /// </summary>
    [SerializeField] private ObjectDisplacerEventHandler.OperationType operationType;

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

    /// <summary>
    /// Despite its name, this method runs at most one of Play or ForceStop. targetObjectDisplacer
    /// must be assigned.
    /// </summary>
    private void ApplyActivationAndDeactivation () {
      switch (operationType) {
      case ObjectDisplacerEventHandler.OperationType.PLAY:
        targetObjectDisplacer.Play ();
        break;
      case ObjectDisplacerEventHandler.OperationType.FORCE_STOP:
        targetObjectDisplacer.ForceStop ();
        break;
      }
    }
  }
}
