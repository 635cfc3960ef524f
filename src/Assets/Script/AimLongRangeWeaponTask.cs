/*
 * Behavior-tree action that keeps an enemy aiming and shooting its long-range weapon at the
 * player. OnUpdate cycles between waiting out a cooldown measured from the last shot and aiming at
 * the player every frame until the aim time has passed and the controller reports a visible enemy
 * target and a ready weapon. The task succeeds once the player is dead and fails after a shot that
 * leaves no long-range weapon. OnEnd undoes the preparation if the task is interrupted mid-aim.
 */
using UnityEngine;


using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;


[TaskCategory("Bushido Saga")]
[TaskDescription("Aim weapon if target on sight and shoot.")]
public class AimLongRangeWeaponTask : BaseAction {
	/// <summary>
	/// STAND_BY waits out the cooldown; AIMING tracks the player until a shot is taken.
	/// </summary>
	private enum LongRangeAimingStep {
		STAND_BY,
		AIMING
	}

	[SerializeField]
	private float timeBetweenShots = 4.0f;

	[SerializeField]
	private float maxTimeAiming = 3.0f;

	private float timeOfLastShoot;
	private float timeAiming;
	private LongRangeAimingStep currentAimingStep;

	// reference to player
	private PlayerComponent playerComponent;

	#region BehaviorDesigner_Tasks_Functions

	/// <summary>
	/// timeOfLastShoot starts at negative infinity so the first STAND_BY check passes and the first
	/// update already begins aiming.
	/// </summary>
	public override void OnAwake ()
	{
		base.OnAwake ();

		playerComponent = PlayerController.Instance.getPlayerComponent();

		SetTarget (playerComponent.transform);
		currentAimingStep = LongRangeAimingStep.STAND_BY;
		timeAiming = 0;
		timeOfLastShoot = float.NegativeInfinity;
	}

	public override void OnStart ()
	{
		characterController.StopMovement ();
		characterController.ClearAttackState ();
		characterController.ResetEquippingWeaponState ();

		characterComponent.SetLockTarget (null);
	}

	public override TaskStatus OnUpdate ()
	{
		TaskStatus result;

		bool isEnemyDead = playerComponent.IsDead ();
		if (isEnemyDead) {
			result = TaskStatus.Success;
		} else {
			if (currentAimingStep == LongRangeAimingStep.STAND_BY) {								
				// With the defaults 4 and 3, a shot at t=10 starts aiming again just after t=14,
				// and the next shot comes no earlier than about t=17, because the aim time adds on
				// top of the cooldown.
				if ((Time.time - timeOfLastShoot) > this.timeBetweenShots) {
					currentAimingStep = LongRangeAimingStep.AIMING;
					characterController.StartLongRangePreparation();
				}
				result = TaskStatus.Running;
			} else if (currentAimingStep == LongRangeAimingStep.AIMING) {
				// Get direction to player
				Vector3 directionToPlayer = playerComponent.transform.position - transform.position;

				// Aims to target
				characterController.AimLongRangeWeapon (directionToPlayer, false);

				// Increment time aiming
				timeAiming += Time.deltaTime;

				// Check if time is over
				if (timeAiming > maxTimeAiming) {
					// Check if it has line of sight to enemy and if it is an enemy
					if (characterController.HasLongRangeTargetOnSight () && characterController.IsLongRangeTargetOnSightAnEnemy ()
						&& characterController.IsLongRangeWeaponReady ()) {
						// Shoot!
						characterController.ShootLongRangeWeapon ();
						timeOfLastShoot = Time.time;
						
						currentAimingStep = LongRangeAimingStep.STAND_BY;
						timeAiming = 0;
	
						if (characterController.HasLongRangeWeaponAvailable()) {
							result = TaskStatus.Running;
						} else {
							result = TaskStatus.Failure;
						}
					} else {
						// If sight or readiness fails after the aim time, the task keeps aiming
						// and retries every frame without resetting timeAiming.
						result = TaskStatus.Running;
					}
				} else {
					result = TaskStatus.Running;
				}
			} else {
				Debug.LogError("[AimLongRangeWeaponTask] Invalid aiming step.");
				result = TaskStatus.Failure;
			}
		}

		return result;
	}

	public override void OnEnd ()
	{
		// Checks if it was preparing to shoot.
		if (currentAimingStep == LongRangeAimingStep.AIMING) {			
			// OnStart does not reset the step, so resetting here lets a later run of the task
			// begin from STAND_BY with a fresh aim timer.
			characterController.UnprepareLongRangeWeapon();
			currentAimingStep = LongRangeAimingStep.STAND_BY;
			timeAiming = 0;
		}
	}

	#endregion
}
