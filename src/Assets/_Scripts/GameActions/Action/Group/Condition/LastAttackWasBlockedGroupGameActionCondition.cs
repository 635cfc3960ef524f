using UnityEngine;

[AddComponentMenu("GameActions/CustomAction/Conditions/LastAttackWasBlocked")]
public class LastAttackWasBlockedGroupGameActionCondition : MonoBehaviour {

    #region Variables

    [SerializeField] private AbstractCharacterController characterWillBlockAttack;

    private bool lastAttackRecivedWasBlocked;
    private GroupGameAction groupGameAction;

    #endregion

    #region UnityCallbacks

    private void Awake() {
        groupGameAction = GetComponent<GroupGameAction>();
    }

    private void Start() {
        groupGameAction.OnActivate += OnGroupGameActionActivate;
        groupGameAction.OnDone += OnGroupGameActionDone;
        // Hooked in Start, after every Awake, so groupGameAction is already set.
        groupGameAction.conditionsToNotRepeat += CharacterLastAttackRecivedWasBlocked;
    }

    #endregion

    #region GroupActionCallbacks

    /// <summary>
    /// Called when the groupgameAction is activated and starts listening the character receive attack event
    /// </summary>
    private void OnGroupGameActionActivate() {
        // OnActivate fires once per group run, not on each loop pass, so this adds one listener
        // per run.
        characterWillBlockAttack.OnReceiveAttack += OnReceiveAttack;
    }

    /// <summary>
    /// Called when the groupgameAction is finished and stops listening the character receive attack event
    /// </summary>
    private void OnGroupGameActionDone() {
        characterWillBlockAttack.OnReceiveAttack -= OnReceiveAttack;
    }

    /// <summary>
    /// Not cleared on read. A blocked attack keeps this true until a later attack arrives
    /// unblocked.
    /// </summary>
    private bool CharacterLastAttackRecivedWasBlocked() {
        return lastAttackRecivedWasBlocked;
    }

    #endregion

    #region CharacterControllerCallbacks

    private void OnReceiveAttack(bool attackWasBlocked, bool attackWasParryed) {
        lastAttackRecivedWasBlocked = attackWasBlocked;
    }

    #endregion
}
