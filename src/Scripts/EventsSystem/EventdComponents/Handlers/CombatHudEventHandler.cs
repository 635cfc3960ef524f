/*
 * Sets whether the HUD may show the exit-combat button when its event fires, using the same value
 * for both the normal and the immediate callback.
 */
using UnityEngine;

namespace EventsSystem {

  [AddComponentMenu ("EventsSystem/Handlers/CombatHudEventHandler")]
  public class CombatHudEventHandler : MonoBehaviour, IEventHandler {

    [SerializeField] private EventIdEnum eventId;

    [Header ("Can Show Combat HUD")]
    [SerializeField] private bool canShowExitCombatButton;

    public void Awake () {
      RegisterCallbackActions ();
    }

    public void OnDestroy () {
      UnregisterCallbackActions ();
    }

    /// <summary>
    /// EventsManager must exist by this Awake, otherwise the handler never receives its event.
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
    /// Skipped without error when no HudManager exists, and the value is not kept here for later.
    /// </summary>
    private void ApplyActivationAndDeactivation () {
      if (HudManager.Instance != null) {
        HudManager.Instance.CanShowExitCombatButton = canShowExitCombatButton;
      }
    }
  }
}
