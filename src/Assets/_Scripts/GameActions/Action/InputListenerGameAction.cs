/*
 * Holds a GameAction open until the player gives one chosen touch input through TouchMoveListener,
 * then completes it. On activation it subscribes to the matching event. Each handler unsubscribes
 * itself so that one input completes the action once, and a finished swipe hands its direction to
 * the linked AttackCharacterGameAction.
 */
using UnityEngine;

[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/InputListener")]
public class InputListenerGameAction : MonoBehaviour {

    #region Fields
    [SerializeField] private InputListenerGameAction.PlayerInput inputs;

    /// <summary>
    /// Optional; when set, it receives the swipe direction before this action completes.
    /// </summary>
    [SerializeField] private AttackCharacterGameAction attackCharacterGameAction;

    private MeleeWeapon.AttackDirection attackDirection;

    private GameAction gameAction;
    #endregion

    #region UnityCallbacks
    private void Awake() {
        gameAction = GetComponent<GameAction>();
    }

    private void Start() {
        gameAction.OnActivate += ObjectOnActivated;
    }
    #endregion

    private enum PlayerInput {
        None,
        SwipeAttackInput,
        BlockInput,
        DodgeInput,
    }

    private void ObjectOnActivated(GameAction obj) {
        switch (inputs) {
            case InputListenerGameAction.PlayerInput.None:
                // None completes the action as soon as it activates.
                gameAction.Done();
            break;
            case InputListenerGameAction.PlayerInput.SwipeAttackInput:
                TouchMoveListener.Instance.CanShowTouchUiOnCinematic = true;
                TouchMoveListener.Instance.OnSwipeAttack += OnSwipeAttack;
            break;
            case InputListenerGameAction.PlayerInput.BlockInput:
                TouchMoveListener.Instance.CanShowTouchUiOnCinematic = true;
                TouchMoveListener.Instance.OnBlockInput += OnBlockInput;
            break;
            case InputListenerGameAction.PlayerInput.DodgeInput:
                // Unlike swipe and block, dodge leaves CanShowTouchUiOnCinematic unchanged.
                TouchMoveListener.Instance.OnDodgeInput += OnDodgeInput;
            break;
        }
    }

    private void OnDodgeInput() {
        TouchMoveListener.Instance.OnDodgeInput -= OnDodgeInput;
        gameAction.Done();
    }
    
    /// <summary>
    /// The swipe alone doesn't complete the action; the direction is kept, and completion waits for
    /// OnSwipeAttackEnd.
    /// </summary>
    private void OnSwipeAttack(MeleeWeapon.AttackDirection attackDirection) {
        this.attackDirection = attackDirection;
        TouchMoveListener.Instance.OnSwipeAttack -= OnSwipeAttack;
        TouchMoveListener.Instance.OnSwipeAttackEnd += OnSwipeAttackEnd;
    }

    private void OnSwipeAttackEnd() {
        TouchMoveListener.Instance.CanShowTouchUiOnCinematic = false;
        TouchMoveListener.Instance.OnSwipeAttackEnd -= OnSwipeAttackEnd;
        if (attackCharacterGameAction != null) {
            attackCharacterGameAction.AttackDirection = attackDirection;
        }
        gameAction.Done();
    }

    private void OnBlockInput() {
        TouchMoveListener.Instance.CanShowTouchUiOnCinematic = false;
        TouchMoveListener.Instance.OnBlockInput -= OnBlockInput;
        gameAction.Done();
    }
}
