using UnityEngine;

[AddComponentMenu("GameActions/CustomAction/Conditions/LastAttackWasParryed")]
public class LastAttackWasParryedGroupGameActionCondition : MonoBehaviour {

    #region Variables

    [SerializeField] private AbstractCharacterController characterWillParryAttack;
    private bool lastAttackRecivedWasParryed;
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
        groupGameAction.conditionsToNotRepeat += CharacterLastAttackRecivedWasParryed;
    }

    #endregion

    #region GroupActionCallbacks

    /// <summary>
    /// Called when the groupgameAction is activated and starts listening the character receive attack event
    /// </summary>
    private void OnGroupGameActionActivate() {
        // OnActivate fires once per group run, not on each loop pass, so this adds one listener
        // per run.
        characterWillParryAttack.OnReceiveAttack += OnReceiveAttack;
    }

    /// <summary>
    /// Called when the groupgameAction is finished and stops listening the character receive attack event
    /// </summary>
    private void OnGroupGameActionDone() {
        characterWillParryAttack.OnReceiveAttack -= OnReceiveAttack;
    }

    /// <summary>
    /// Not cleared on read. A parry keeps this true until a later attack arrives unparried.
    /// </summary>
    private bool CharacterLastAttackRecivedWasParryed() {
        return lastAttackRecivedWasParryed;
    }

    #endregion

    #region CharacterControllerCallbacks

    private void OnReceiveAttack(bool attackWasBlocked, bool attackWasParryed) {
        lastAttackRecivedWasParryed = attackWasParryed;
    }

    #endregion
}
