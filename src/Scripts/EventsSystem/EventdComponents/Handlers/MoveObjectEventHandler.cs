/*
 * Teleports a Transform to another Transform's position and rotation when its event fires, through
 * either callback. If the moved object has an AbstractCharacterController, that controller's
 * movement is stopped and it is reset after the move.
 */
using UnityEngine;

namespace EventsSystem {

  [AddComponentMenu ("EventsSystem/Handlers/MoveObjectEventHandler")]
  public class MoveObjectEventHandler : MonoBehaviour, IEventHandler {

    [SerializeField] private EventIdEnum eventId;

    [SerializeField]
    private Transform objectToMove;

    [SerializeField] private Transform targetTransform;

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
      MoveObject ();
    }

    public void EventTriggeredImmediateAction () {
      MoveObject ();
    }

    /// <summary>
    /// Position and rotation are copied once, and targetTransform is not followed afterwards. The
    /// controller lookup runs on every trigger and may find nothing, in which case only the
    /// transform changes.
    /// </summary>
    private void MoveObject () {
      objectToMove.position = targetTransform.position;
      objectToMove.rotation = targetTransform.rotation;
      var characterController = objectToMove.GetComponent<AbstractCharacterController> ();
      if (characterController != null) {
        characterController.StopMovement ();
        characterController.Reset ();
      }
    }
  }
}
