/*
 * Adjusts a Healthable when its event fires: it can set the health value, and it always rewrites
 * the minimum-value lock settings. Both callbacks apply the same change; registration happens in
 * Awake and is removed in OnDestroy.
 */
using SmartObjects;
using UnityEngine;

namespace EventsSystem {

  [AddComponentMenu ("EventsSystem/Handlers/ChangeHealthableEventHandler")]
  public class ChangeHealthableEventHandler : MonoBehaviour, IEventHandler {

    [SerializeField] private EventIdEnum eventId;
    [SerializeField] private Healthable targetHealthable;

    [Header ("Healthable Fields")]
    [SerializeField] private float ki;

    /// <summary>
    /// When true, SetHealth is not called and only the lock fields change.
    /// </summary>
    [SerializeField] private bool keepCurrentKiValue;

    [SerializeField] private bool lockKiAtMinValue;

    [SerializeField] private float kiLockMinValue;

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
      ApplyChange ();
    }

    public void EventTriggeredImmediateAction () {
      ApplyChange ();
    }

    /// <summary>
    /// The lock flag and minimum are assigned on every trigger, so a handler with lockKiAtMinValue
    /// off turns LockHealthAtMinValue off even if something else had set it. targetHealthable is
    /// not null-checked.
    /// </summary>
    private void ApplyChange () {
      if (!keepCurrentKiValue) {
        targetHealthable.SetHealth (ki);
      }
      targetHealthable.LockHealthAtMinValue = lockKiAtMinValue;
      targetHealthable.HealthLockMinValue = kiLockMinValue;
    }
  }
}
