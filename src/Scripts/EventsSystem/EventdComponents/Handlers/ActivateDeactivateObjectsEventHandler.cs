/*
 * Switches two configured lists of GameObjects on or off when its event fires, and treats the
 * normal and immediate callbacks the same. It subscribes to EventsManager in Awake and removes the
 * same callbacks in OnDestroy.
 */
using UnityEngine;

namespace EventsSystem {

  [AddComponentMenu ("EventsSystem/Handlers/ActivateDeactivateObjectsEventHandler")]
  public class ActivateDeactivateObjectsEventHandler : MonoBehaviour, IEventHandler {

    [SerializeField] private EventIdEnum eventId;

    [SerializeField]
    private GameObject[] objectsToActivate;

    [SerializeField] private GameObject[] objectsToDeactivate;

    public void Awake () {
      RegisterCallbackActions ();
    }

    public void OnDestroy () {
      UnregisterCallbackActions ();
    }

    /// <summary>
    /// Does nothing if no manager exists yet, and the handler then never hears its event.
    /// </summary>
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
    /// Activation runs before deactivation, so an object listed in both arrays ends up inactive.
    /// Null slots are skipped, but both arrays must be assigned.
    /// </summary>
    private void ApplyActivationAndDeactivation () {
      for (int i = 0; i < objectsToActivate.Length; i++) {
        if (objectsToActivate [i] != null) {
          objectsToActivate [i].SetActive (true);
        }
      }
      for (int j = 0; j < objectsToDeactivate.Length; j++) {
        if (objectsToDeactivate [j] != null) {
          objectsToDeactivate [j].SetActive (false);
        }
      }
    }
  }
}
