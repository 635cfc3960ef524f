/*
 * Overwrites chosen combat stats of one character when its event fires, and applies each stat only
 * if its paired change flag is set. Four stats go to the CharacterComponent. Attack speed goes to
 * the AbstractCharacterController found on the same GameObject in Awake. Both trigger callbacks
 * apply the same change.
 */
using UnityEngine;

namespace EventsSystem {

  [AddComponentMenu ("EventsSystem/Handlers/ChangeCharacterTechniqueEventHandler")]
  public class ChangeCharacterTechniqueEventHandler : MonoBehaviour, IEventHandler {

    [SerializeField] private EventIdEnum eventId;

    [SerializeField] private CharacterComponent character;

    [SerializeField] private bool changeAttackPower;

    [SerializeField] private float attackPower;

    [SerializeField] private bool changeToughness;

    [SerializeField] private float toughness;

    [SerializeField] private bool changeAttackSpeed;

    [SerializeField] private float attackSpeed;

    [SerializeField] private bool changeBaseDefense;

    [SerializeField] private int baseDefense;

    [SerializeField] private bool changeBaseAttack;

    [SerializeField] private int baseAttack;

    /// <summary>
    /// Cached in Awake. It is null when the character's GameObject has no
    /// AbstractCharacterController, and attack speed changes are then skipped.
    /// </summary>
    private AbstractCharacterController characterController;

    public void Awake () {
      // character must be assigned here, because its gameObject is read before any null check.
      characterController = character.gameObject.GetComponent<AbstractCharacterController> ();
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
    /// Example: with changeToughness set and toughness 5, Toughness becomes 5 while unflagged stats
    /// keep their current values. A missing character skips the four character stats, but attack
    /// speed can still be applied.
    /// </summary>
    private void ApplyChange () {
      if (character != null) {
        if (changeAttackPower) {
          character.AttackPower = attackPower;
        }
        if (changeToughness) {
          character.Toughness = toughness;
        }
        if (changeBaseDefense) {
          character.BaseDefense = baseDefense;
        }
        if (changeBaseAttack) {
          character.BaseAttack = baseAttack;
        }
      }

      if (characterController != null && changeAttackSpeed) {
        characterController.AttackSpeed = attackSpeed;
      }
    }
  }
}
