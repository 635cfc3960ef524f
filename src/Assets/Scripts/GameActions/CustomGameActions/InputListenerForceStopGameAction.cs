/*
 * Lets a player input end a GroupGameAction early during a cinematic. On activation it either
 * stops the group at once or subscribes one-shot to a swipe, block or dodge input on
 * TouchMoveListener. The matching handler unsubscribes itself and force-stops the group. A swipe
 * is handled in two stages: its direction is captured on the swipe and handed to an
 * AttackCharacterGameAction when the swipe ends.
 */
using UnityEngine;

public class InputListenerForceStopGameAction : MonoBehaviour
{
    private enum PlayerInput
    {
        None,
        SwipeAttackInput,
        BlockInput,
        DodgeInput
    }

    [SerializeField]
    private PlayerInput inputs = default;
    [SerializeField]
    private AttackCharacterGameAction attackCharacterGameAction = default;

    /// <summary>
    /// Holds the swiped direction between OnSwipeAttack and OnSwipeAttackEnd.
    /// </summary>
    private MeleeWeapon.AttackDirection attackDirection;
    private GroupGameAction groupGameAction;

    private void Awake()
    {
        groupGameAction = GetComponent<GroupGameAction>();
    }

    private void Start()
    {
        groupGameAction.OnActivate += ObjectOnActivated;
    }
    
    private void ObjectOnActivated()
    {
        switch (inputs)
        {
            // None ends the group immediately without waiting for any input.
            case PlayerInput.None:
                groupGameAction.ForceStop();
                break;

            case PlayerInput.SwipeAttackInput:
                // The swipe and block cases turn on the cinematic touch UI, and their final
                // handlers turn it off again.
                TouchMoveListener.Instance.CanShowTouchUiOnCinematic = true;
                TouchMoveListener.Instance.OnSwipeAttack += OnSwipeAttack;
                break;

            case PlayerInput.BlockInput:
                TouchMoveListener.Instance.CanShowTouchUiOnCinematic = true;
                TouchMoveListener.Instance.OnBlockInput += OnBlockInput;
                break;

            case PlayerInput.DodgeInput:
                TouchMoveListener.Instance.OnDodgeInput += OnDodgeInput;
                break; 
        }
    }

    private void OnDodgeInput()
    {
        TouchMoveListener.Instance.OnDodgeInput -= OnDodgeInput;
        groupGameAction.ForceStop();
    }

    private void OnSwipeAttack(MeleeWeapon.AttackDirection attackDirection)
    {
        this.attackDirection = attackDirection;
        TouchMoveListener.Instance.OnSwipeAttack -= OnSwipeAttack;
        // Stopping waits for the swipe to end. The end handler is attached only after a swipe
        // arrives, so a swipe end that comes earlier is ignored.
        TouchMoveListener.Instance.OnSwipeAttackEnd += OnSwipeAttackEnd;
    }

    private void OnSwipeAttackEnd()
    {
        TouchMoveListener.Instance.CanShowTouchUiOnCinematic = false;
        TouchMoveListener.Instance.OnSwipeAttackEnd -= OnSwipeAttackEnd;

        // The direction is handed over only when an attack action is assigned, and the group is
        // stopped either way.
        if (attackCharacterGameAction != null)
        {
            attackCharacterGameAction.AttackDirection = attackDirection;
        }

        groupGameAction.ForceStop();
    }

    private void OnBlockInput()
    {
        TouchMoveListener.Instance.CanShowTouchUiOnCinematic = false;
        TouchMoveListener.Instance.OnBlockInput -= OnBlockInput;
        groupGameAction.ForceStop();
    }
}
