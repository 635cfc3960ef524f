/*
 * Reports to the sibling GroupGameAction whether the attacker's melee weapon had an attack dodged
 * since the condition was last read, and a looping group uses that to decide whether to stop. On
 * group activation it hooks the weapon held at that moment, and it unhooks that weapon when the
 * group finishes. Each dodge raises a flag that the condition then consumes.
 */
using UnityEngine;

[AddComponentMenu("GameActions/CustomAction/Conditions/LastAttackWasDodged")]
public class LastAttackWasDodgedGroupGameActionCondition : MonoBehaviour {

    #region Variables

    [SerializeField] private CharacterComponent characterWillAttack;
    private bool lastAttackWasBlocked;
    private GroupGameAction groupGameAction;
    private MeleeWeapon weapon;

    #endregion

    #region UnityCallbacks

    private void Awake() {
        groupGameAction = GetComponent<GroupGameAction>();
    }

    private void Start() {
        groupGameAction.OnActivate += OnGroupGameActionActivate;
        groupGameAction.OnDone += OnGroupGameActionDone;
        groupGameAction.conditionsToNotRepeat += CharacterLastAttackWasBlocked;

    }

    #endregion

    #region GroupActionCallbacks

    /// <summary>
    /// Called when the groupgameAction is activated and starts listening the weapon dodge event
    /// </summary>
    private void OnGroupGameActionActivate() {
        // The weapon is looked up again on every activation, and the one found here is the one
        // unhooked in OnGroupGameActionDone.
        weapon = characterWillAttack.GetCurrentMeleeWeapon() as MeleeWeapon;
        if (weapon != null) {
            weapon.OnAttackBeDodged += OnAttackBeDodged;
        }
    }

    /// <summary>
    /// Called when the groupgameAction is finished and stops listening the weapon dodge event
    /// </summary>
    private void OnGroupGameActionDone() {
        if (weapon != null) {
            weapon.OnAttackBeDodged -= OnAttackBeDodged;
        }
    }

    /// <summary>
    /// Read-and-clear: one dodge satisfies the condition once, and the next check returns false
    /// unless another dodge came in.
    /// </summary>
    private bool CharacterLastAttackWasBlocked() {
        bool retValue = lastAttackWasBlocked;
        lastAttackWasBlocked = false;
        return retValue;
    }

    #endregion

    #region CharacterControllerCallbacks

    private void OnAttackBeDodged() {
        lastAttackWasBlocked = true;
    }

    #endregion
}
