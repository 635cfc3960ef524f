/*
 * When its event fires, through either callback, this handler sets up a CharacterComponent to
 * guide another character along a PatrolRoute within a maximum distance. It registers with
 * EventsManager in Awake and unregisters in OnDestroy.
 */
using UnityEngine;

namespace EventsSystem {

  [AddComponentMenu ("EventsSystem/Handlers/ActiveRouteGuideEventHandler")]
  public class ActiveRouteGuideEventHandler : MonoBehaviour, IEventHandler {

    [SerializeField] private EventIdEnum eventId;

    [SerializeField]
    private CharacterComponent characterComponent;

    [SerializeField] private CharacterComponent characterWillBeGuided;

    [SerializeField] private PatrolRoute routeToGuide;

    [SerializeField] private float maxDistanceToGuide;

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
      ActivateRouteGuide ();
    }

    public void EventTriggeredImmediateAction () {
      ActivateRouteGuide ();
    }

    /// <summary>
    /// IsGuiding is set last, after the guided character, route and distance have been assigned, so
    /// guiding is switched on with all three values already in place. characterComponent must be
    /// assigned, because it is not null-checked.
    /// </summary>
    private void ActivateRouteGuide () {
      characterComponent.CharacterWillBeGuided = characterWillBeGuided;
      characterComponent.RouteToGuide = routeToGuide;
      characterComponent.MaxDistanceToGuide = maxDistanceToGuide;
      characterComponent.IsGuiding = true;
    }
  }
}
