/*
 * When a bow-shooting animation state ends, clears the character's long-range weapon in use,
 * unless the controller is already set to prepare another shot; it logs an error when the
 * Animator's object has no AbstractCharacterController.
 */
using UnityEngine;

public class BowShootingAnimatorState : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        AbstractCharacterController abstractCharacterController = animator.GetComponent<AbstractCharacterController>();

        if (abstractCharacterController != null)
        {
            // Only clear the reference of selected LongRangeWeapon, if the system/player is not in Mid-Shooting pose.
            if (!abstractCharacterController.IsSetToPrepareLongRangeWeapon())
            {
                abstractCharacterController.ClearLongRangeWeaponInUse();
            }
        }
        else
        {
            Debug.LogError("[BowShootingAnimatorState] Could not get AbstractCharacterController from " +
                           animator.gameObject.name + "!", this);
        }
    }
}
