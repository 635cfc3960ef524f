/*
 * Ties an attack animation state to the character controller on the Animator's object: entering
 * the state calls OnAttackStart and leaving it calls ClearAttackState. If no
 * AbstractCharacterController is found there, it only logs an error and the state plays on
 * unchanged.
 */
using UnityEngine;

public class AttackAnimatorState : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        AbstractCharacterController abstractCharacterController = animator.GetComponent<AbstractCharacterController>();

        if (abstractCharacterController != null)
        {
            abstractCharacterController.OnAttackStart();
        }
        else
        {
            Debug.LogError("[AttackAnimatorState] Could not get AbstractCharacterController from " +
                           animator.gameObject.name + "!", this);
        }
    }

    /// <summary>
    /// Pairs with OnStateEnter so the attack state set at the start is cleared when the animator
    /// leaves this state.
    /// </summary>
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        AbstractCharacterController abstractCharacterController = animator.GetComponent<AbstractCharacterController>();

        if (abstractCharacterController != null)
        {
            abstractCharacterController.ClearAttackState();
        }
        else
        {
            Debug.LogError("[AttackAnimatorState] Could not get AbstractCharacterController from " +
                           animator.gameObject.name + "!", this);
        }
    }
}
