/*
 * Animator state behaviour that pushes inspector-set IK values to the character's
 * AbstractCharacterController. Depending on whenTrigger, it does this either when the state is
 * entered or when it is left, not both.
 */
using UnityEngine;

public class IkAnimatorState : StateMachineBehaviour {

	private enum WhenTriggerEnum {
		OnEnter,
		OnExit
	}

	/// <summary>
	/// Chooses whether SetupCharacterIk runs from OnStateEnter or from OnStateExit.
	/// </summary>
	[SerializeField] private WhenTriggerEnum whenTrigger;
	
	// inverse kinematics active control data
	[SerializeField] private bool ikControllActive = false;
	
		// left hand
	[SerializeField, Range (0f, 1f)] private float ikLeftHandWeight = 0f;
		// left elbow
	[SerializeField, Range (0f, 1f)] private float ikLeftElbowWeight = 0f;	
	
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		base.OnStateEnter(animator, stateInfo, layerIndex);

		if (whenTrigger == WhenTriggerEnum.OnEnter) {
			SetupCharacterIk(animator);
		}
	}
	
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		base.OnStateExit(animator, stateInfo, layerIndex);

		if (whenTrigger == WhenTriggerEnum.OnExit) {
			SetupCharacterIk(animator);
		}
	}

	private void SetupCharacterIk(Animator targetAnimator) {
		// Only the Animator's own GameObject is searched; if the controller is not there, this
		// state has no effect.
		AbstractCharacterController target = targetAnimator.GetComponent<AbstractCharacterController>();

		if (target != null) {
			target.SetupIk (ikControllActive, ikLeftHandWeight, ikLeftElbowWeight);
		}
	}
}
