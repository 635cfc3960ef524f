/*
 * Acts on a LootHolder when its event fires, choosing the action by a configured HandlerType.
 * Unlock is the only type, so both the normal and the immediate callback unlock the target.
 */
using UnityEngine;

namespace EventsSystem {

  [AddComponentMenu ("EventsSystem/Handlers/LootHolderEventHandler")]
  public class LootHolderEventHandler : MonoBehaviour, IEventHandler {

    /// <summary>
    /// A new member would need a matching case in both callbacks, because values without a case do
    /// nothing.
    /// </summary>
    private enum HandlerType {

      Unlock
    };

    [SerializeField] private EventIdEnum eventId;
    [SerializeField] private SmartObjects.LootHolder lootHolderTarget;
    [SerializeField] private LootHolderEventHandler.HandlerType handlerType;

    #region IEventHandler implementation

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

    /// <summary>
    /// lootHolderTarget must be assigned, because it is used without a null check.
    /// </summary>
    public void EventTriggeredAction () {
      switch (handlerType) {
      case LootHolderEventHandler.HandlerType.Unlock:
        lootHolderTarget.Unlock ();
        break;
      }
    }

    public void EventTriggeredImmediateAction () {
      switch (handlerType) {
      case LootHolderEventHandler.HandlerType.Unlock:
        lootHolderTarget.Unlock ();
        break;
      }
    }

    #endregion IEventHandler implementation
  }
}
