/*
 * Calls the character controller's OnPrayingAnimationEnd callback each time this animator state
 * exits. The controller is cached after the first lookup that finds it, and a null callback is
 * skipped.
 */
using UnityEngine;

public class PrayingAnimatorState : StateMachineBehaviour {

	private AbstractCharacterController characterController;

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (characterController == null) {
			characterController = animator.GetComponent<AbstractCharacterController> ();
		}

		if (characterController != null && characterController.OnPrayingAnimationEnd != null) {
			characterController.OnPrayingAnimationEnd ();
		}
	}
}
