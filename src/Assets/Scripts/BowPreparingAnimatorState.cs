/*
 * On entering a bow-preparation animation state, tells the AbstractCharacterController on the
 * Animator's object to begin long-range preparation, and logs an error if no such controller
 * exists.
 */
using UnityEngine;

public class BowPreparingAnimatorState : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        AbstractCharacterController abstractCharacterController = animator.GetComponent<AbstractCharacterController>();

        if (abstractCharacterController != null)
        {
            abstractCharacterController.OnLongRangePreparation();
        }
        else
        {
            Debug.LogError("[BowPreparingAnimatorState] Could not get AbstractCharacterController from " +
                           animator.gameObject.name + "!", this);
        }
    }
}
