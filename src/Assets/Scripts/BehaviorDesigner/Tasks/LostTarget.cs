using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskDescription("When character loses sight of its target and needs to search for it.")]
[TaskCategory("Bushido Saga")]
public class LostTarget : Action 
{
	// maximum time until return to idle
	private const float TIME_UNTIL_LOSE_AWARENESS = 16f;

	// randomly selected search time
	private const float MIN_TIME_SEARCH_TIME = 3f;
	private const float MAX_TIME_SEARCH_TIME = 8f;

	// randomly selected time between rotations
	private const float MIN_TIME_BETWEEN_ROTATIONS = 1f;
	private const float MAX_TIME_BETWEEN_ROTATIONS = 5f;

	private float searchTime = 0f;
	private float currentLostTime = 0f;
	private Transform playerTarget;
	private AbstractCharacterController characterController;
	private EnemyComponent enemyComponent;
	private float timeBetweenRotations = 0f;
	private float timeToNextRotation = 0f;
	private bool canSearchForLostTarget;

	private Vector3 lastPlayerTargetPosition = Vector3.zero;

	public override void OnAwake()
	{
		base.OnAwake();
		playerTarget = PlayerController.Instance.transform;
		characterController = gameObject.GetComponent<AbstractCharacterController>();
		enemyComponent = gameObject.GetComponent<EnemyComponent>();
		ResetVariables();
		canSearchForLostTarget = true;
	}

	public override void OnStart ()
	{
		// With the target lost, the flank spot and lock target are dropped before searching.
		enemyComponent.ClearCurrentFlankSpot();
		enemyComponent.SetLockTarget(null);

		searchTime = Random.Range(MIN_TIME_SEARCH_TIME, MAX_TIME_SEARCH_TIME);
		timeBetweenRotations = Random.Range(MIN_TIME_BETWEEN_ROTATIONS, MAX_TIME_BETWEEN_ROTATIONS);

		// if enemy holds on hand a yumi or a yari, he needs to move with its slowed speed, which is not ideal for searching a target. Bugfix #323.
		canSearchForLostTarget = !(characterController.HasLongRangeWeaponAvailable() && characterController.CanMoveWithLongRangeWeapon == false);

		// Starting the clock at searchTime skips the chase phase and goes straight to rotating.
		// With searchTime 5, awareness is lost after 11 more seconds.
		currentLostTime = canSearchForLostTarget ? 0f : searchTime;
	}
	
	public override TaskStatus OnUpdate()
	{
		currentLostTime += Time.deltaTime;
		TaskStatus status;
		// Awareness cleared elsewhere ends this task with Success at once.
		if(enemyComponent.IsAwareOfAnEnemy() == false)
		{
			// this means that someone else (for example, the master of this enemy) detected the player, so stop everything and let them work.
			status = TaskStatus.Success;
		}
		else if(currentLostTime < TIME_UNTIL_LOSE_AWARENESS)
		{
			if(canSearchForLostTarget && currentLostTime < searchTime)
			{
				// A new AutoMove is issued only when the player has moved since the last one. It
				// follows the player's live position, not a last-known one.
				if(lastPlayerTargetPosition != playerTarget.transform.position)
				{
					characterController.AutoMove(playerTarget.transform.position);
					lastPlayerTargetPosition = playerTarget.transform.position;
				}

				Debug.DrawLine(transform.position, playerTarget.transform.position, Color.cyan);
			}
			else if(currentLostTime > timeToNextRotation)
			{
				// The direction is random in the XZ plane with components in -1..1. It is
				// re-rolled every timeBetweenRotations seconds.
				timeToNextRotation = currentLostTime + timeBetweenRotations;
				Vector3 searchDirection = new Vector3(Random.Range(-1f, 1f), 0f, Random.Range(-1f, 1f));
				characterController.SmoothRotation_OneCall(searchDirection, 360f);
				// stop after one call. otherwise mjust continuously run this.
				characterController.StopMovement();
			}

			status = TaskStatus.Running;
		}
		else
		{
			// Counters are reset here so the next run starts from zero.
			status = TaskStatus.Success;
			enemyComponent.ClearPlayerAwareness();
			ResetVariables();
		}
		return status;
	}

	private void ResetVariables()
	{
		currentLostTime = 0f;
		timeToNextRotation = 0f;
	}
}
