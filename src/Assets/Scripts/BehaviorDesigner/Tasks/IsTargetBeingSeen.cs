/*
 * Behavior tree conditional that succeeds while this character counts the player as detected. It
 * fails outright unless the player is hostile. Otherwise it succeeds when another nearby enemy is
 * already aware, when the player is in the view cone with an unblocked line of sight, or when the
 * player is heard running; hearing is tried only after sight fails. A failure within
 * minTimeToConsiderNotSeen seconds of the last success is turned back into Success.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskDescription("Checks if the target is in the field of view or hearing of the enemy.")]
[TaskCategory("Bushido Saga")]
public class IsTargetBeingSeen : Conditional
{
	[SerializeField] private float minTimeToConsiderNotSeen = 1f; // this ensures that recently seen targets remain triggered as seen to prevent erratic behavior.

	private CharacterComponent characterComponent;
	private float sqrFarDistanceView;
	private float sqrCloseDistanceView;
	private float farAngleOfViewDiv2;
	private float closeAngleOfViewDiv2;
	private CharacterComponent enemyToCheck;
	private AbstractCharacterController enemyToCheckController;
	/// <summary>
	/// Time.time of the last success. It starts at negative infinity, so the elapsed time is
	/// infinite and no grace period applies before the first detection.
	/// </summary>
	private float lastTimeSeenTarget;

	public override void OnAwake()
	{
		characterComponent = GetComponent<CharacterComponent>();
		// Squared ranges are cached once so each check can compare squared distances without
		// square roots; a far view of 20 gives 400. Later changes to the character's view settings
		// are not picked up.
		sqrFarDistanceView = characterComponent.GetFarDistanceView() * characterComponent.GetFarDistanceView();
		sqrCloseDistanceView = characterComponent.CloseDistanceView * characterComponent.CloseDistanceView;
		// Halved because Vector3.Angle measures from forward to one side only (0 to 180), so a 120
		// degree view becomes 60 on each side.
		farAngleOfViewDiv2 = characterComponent.FarAngleOfView / 2;
		closeAngleOfViewDiv2 = characterComponent.CloseAngleOfView / 2;
		enemyToCheck = PlayerController.Instance.getPlayerComponent();
		enemyToCheckController = PlayerController.Instance;
		lastTimeSeenTarget = Mathf.NegativeInfinity;
		base.OnAwake();
	}

	public override TaskStatus OnUpdate()
	{
		TaskStatus status;
		if (characterComponent.IsCharacterHostile(enemyToCheck))
		{
			bool shouldReturnSuccess = false;
			// Shared alert: any other character collider within 8 units whose EnemyComponent is
			// aware of an enemy makes this succeed with no sight test. The character's own
			// transform is skipped.
			Collider[] nearbyColliders = Physics.OverlapSphere(transform.position, 8f, BushidoCollision.CharacterLayer);
			if (nearbyColliders.Length > 0)
			{
				for (int i = 0; i < nearbyColliders.Length; i++)
				{
					if (nearbyColliders[i].transform != transform)
					{
						EnemyComponent enemyComponent = nearbyColliders[i].GetComponent<EnemyComponent>();
						if (enemyComponent != null && enemyComponent.IsAwareOfAnEnemy())
						{
							shouldReturnSuccess = true;
							break;
						}
					}
				}
			}
			if (shouldReturnSuccess)
			{
				status = TaskStatus.Success;
			}
			else if (!enemyToCheck.IsDead())
			{	
				if (CanSee(enemyToCheck))
				{
					// Eye points sit 1.5 character heights above each position along its up axis.
					// Any hit on the sight-blocking layers between them counts as blocked.
					Vector3 origin = characterComponent.transform.position + characterComponent.transform.up * characterComponent.getHeight() * 1.5f;
					Vector3 end = enemyToCheck.transform.position + enemyToCheck.transform.up * enemyToCheck.getHeight() * 1.5f;
					RaycastHit hit;
					bool hasHit = Physics.Linecast(origin, end, out hit, BushidoCollision.BlockSightLayers);
					bool canSee = !hasHit;
					if (canSee)
					{
						enemyToCheck.AlreadySeenByEnemy = true;
						status = TaskStatus.Success;
						Debug.DrawLine(origin, end, Color.green);
					}
					else
					{
						Debug.DrawLine(origin, hit.point, Color.red, 1f);
						status = TaskStatus.Failure;
					}
				}
				else
				{
					status = TaskStatus.Failure;
				}
				if(status == TaskStatus.Failure)
				{
					if(CanHear(enemyToCheckController, enemyToCheck.StealthCloseRangeModifier))
					{
						status = TaskStatus.Success; // is automatically considered heard if its player, if it was a enemy character it would need to be properly on sight.
					}
					else
					{
						status = TaskStatus.Failure;
					}
				}
			}
			else
			{
				status = TaskStatus.Failure;
			}
		}
		else
		{
			status = TaskStatus.Failure;
		}
		// Example with minTimeToConsiderNotSeen at 1: after a success at time 10, a failure at
		// 10.6 still returns Success (0.6 < 1), while a failure at 11.2 returns Failure.
		if (status == TaskStatus.Success)
		{
			lastTimeSeenTarget = Time.time;
		}
		else
		{
			float deltaTimeSinceSeeTarget = Time.time - lastTimeSeenTarget;
			if (deltaTimeSinceSeeTarget < minTimeToConsiderNotSeen)
			{
				status = TaskStatus.Success;
			}
		}
		return status;
	}

	private bool CanSee(CharacterComponent target)
	{
		bool canSee;
		Vector3 directionOfEnemy = target.transform.position - transform.position;
		float angle = Vector3.Angle(transform.forward, directionOfEnemy);

		// sqrdistance for better performance
		float sqrDist = (characterComponent.transform.position - enemyToCheck.transform.position).sqrMagnitude;
		// The stealth modifier scales the squared range, so 0.25 halves the distance: a far view
		// of 20 gives 400 * 0.25 = 100, which is 10 units. The angle limit is half the far view
		// angle minus the target's angle subtraction.
		if (sqrDist < sqrFarDistanceView * target.StealthFarRangeModifier && angle < farAngleOfViewDiv2 - target.StealthCloseDetectAngleSubtract)
		{
			canSee = true;
		}
		else
		{
			canSee = false;
		}
		return canSee;
	}

	private bool CanHear(AbstractCharacterController target, float stealthCloseRangeModifier)
	{
		bool heared;
		// Only a target that is running outside a combat animation can be heard. It must also be
		// inside the close range, with the stealth modifier applied to the squared value, and
		// inside half the close view angle.
		if (target.IsInCombatAnimation() == false && target.IsRunning())
		{
			Vector3 directionOfEnemy = target.transform.position - transform.position;
			float angle = Vector3.Angle(transform.forward, directionOfEnemy);

			// sqrdistance for better performance
			float sqrDist = (characterComponent.transform.position - enemyToCheck.transform.position).sqrMagnitude;
			if (sqrDist < sqrCloseDistanceView * stealthCloseRangeModifier && angle < closeAngleOfViewDiv2)
			{
				heared = true;
			}
			else
			{
				heared = false;
			}
		}
		else
		{
			heared = false;
		}
		return heared;
	}
}
