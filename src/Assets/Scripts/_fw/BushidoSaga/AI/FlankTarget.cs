using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskDescription("Flank the target and wait for the right time to attack")]
[TaskCategory("Bushido Saga")]
public class FlankTarget : Action
{
    /// <summary>
    /// These thresholds are squared distances: 2 to 50 is roughly 1.4 to 7.1 units.
    /// </summary>
    private const float MIN_THRESHOLD_SQR_DISTANCE_TO_FLANK_SPOT = 2f;
    private const float MAX_THRESHOLD_SQR_DISTANCE_TO_FLANK_SPOT = 50f;

    
    /// <summary>
    /// Seconds between flank spot searches while a spot is blocked or missing.
    /// </summary>
    private const float MAX_TIME_BETWEEN_SEARCH_FOR_FLANK_SPOT = 1f;

    private float thresholdSqrDistanceToFlankSpot;
    private bool onProcessToReachFlankSpot;
    private float timeSinceLastReachedFlankSpot;
    private EnemyComponent enemyComponent;
    private CharacterBaseController characterController;
    private FlankSpot flankSpotOfPreviousFrame;
    private PlayerComponent target;
    private float timeOnFlankSpotInMelee;
    private float maxTimeToStayOnSameFlankSpotInMelee;
    private float timeBetweenSearchAFlankSpot;

    /// <summary>
    /// Position of the flank spot, smoothed over time.
    /// </summary>
    private Vector3 flankSpotPosition;
    private Vector3 flankSpotPosSmoothVel;

    public FlankTarget() { }

    public override void OnAwake()
    {
        enemyComponent = GetComponent<EnemyComponent>();
        if (enemyComponent == null)
        {
            Debug.LogError("[FlankTarget] Could not find EnemyComponent component.");
        }

        characterController = GetComponent<CharacterBaseController>();
        if (characterController == null)
        {
            Debug.LogError("[FlankTarget] Could not find CharacterBaseController component.");
        }

        onProcessToReachFlankSpot = false;
        // Each instance rolls its own squared threshold, so re-approach distances vary between
        // enemies.
        thresholdSqrDistanceToFlankSpot = Random.Range(MIN_THRESHOLD_SQR_DISTANCE_TO_FLANK_SPOT, MAX_THRESHOLD_SQR_DISTANCE_TO_FLANK_SPOT);
        flankSpotOfPreviousFrame = null;
        target = PlayerController.Instance.getPlayerComponent();
        timeSinceLastReachedFlankSpot = 0f;
        timeOnFlankSpotInMelee = 0;
        maxTimeToStayOnSameFlankSpotInMelee = enemyComponent.GetRandomTimeToStayInSameFlankSpotInMelee();
        // Adding deltaTime keeps it infinite, so the first comparison against the one-second limit
        // always passes.
        timeBetweenSearchAFlankSpot = float.PositiveInfinity; // We want it to try to search for the very first time.
    }

    public override void OnStart()
    {
        if (!enemyComponent.IsDead())
        {
            if (!enemyComponent.IsOnFlank())
            {
                enemyComponent.StartFlank(target);
            }

            if (enemyComponent.CurrentFlankSpot != null)
            {
                flankSpotPosition = enemyComponent.CurrentFlankSpot.transform.position;
            }
            else
            {
                Debug.LogWarning("[FlankTarget] " + enemyComponent.name + " could not get any flank spot. Assigning its own position.");
                // Without a spot, smoothing starts from the enemy itself.
                flankSpotPosition = enemyComponent.transform.position;
            }
        }
    }

    public override TaskStatus OnUpdate()
    {
        TaskStatus status;
        if (!enemyComponent.IsDead())
        {
            // check if this character is dancing around
            if (enemyComponent.IsOnFlank())
            {
                // Verifies if can correct the flank position
                AbstractCharacterController playerController = target.GetComponent<AbstractCharacterController>();
                // This dereferences CurrentFlankSpot, so IsOnFlank must imply a current spot.
                Vector3 targetFlankSpotPosition = enemyComponent.CurrentFlankSpot.transform.position;
                if (!playerController.IsStopped())
                {
                    // Velocity is in units per second, so this predicts the spot about one second
                    // ahead. The prediction is only used if the line to it is clear of sight
                    // blockers and characters.
                    Vector3 theoreticPosition = enemyComponent.CurrentFlankSpot.transform.position + playerController.NavMeshAgent.velocity;
                    if (!Physics.Linecast(enemyComponent.CurrentFlankSpot.transform.position, theoreticPosition, (BushidoCollision.BlockSightLayers | BushidoCollision.AllCharactersLayer)))
                    {
                        targetFlankSpotPosition = theoreticPosition;
                    }
                }

                // Flattened to the enemy's height so vertical offset does not count in the
                // distances below.
                targetFlankSpotPosition.y = transform.position.y;

                // The 0.5 s smooth time needs flankSpotPosSmoothVel to persist between ticks.
                flankSpotPosition = Vector3.SmoothDamp(flankSpotPosition, targetFlankSpotPosition, ref flankSpotPosSmoothVel, 0.5f);

                // This is the offset from the enemy to the smoothed spot, so transform.position
                // plus it equals flankSpotPosition.
                Vector3 cloesestPointOnLine = flankSpotPosition - transform.position;
                float sqrDistanceToLineDestination = cloesestPointOnLine.sqrMagnitude;
                float distanceStoppingLocomotionWhenTargetSearch = characterController.GetAutoMoveThresholdStopDistance();
                float sqrDistanceStoppingLocomotionWhenTargetSearch = distanceStoppingLocomotionWhenTargetSearch * distanceStoppingLocomotionWhenTargetSearch;
                // Squared on both sides. For example, a stop distance of 1.5 compares against
                // 2.25.
                bool isClosestToTarget = (sqrDistanceToLineDestination < sqrDistanceStoppingLocomotionWhenTargetSearch);

                bool isWithinAttackRange;
                if (characterController.HasSpecialAttackSet)
                {
                    // for characters with this behaviour, currently only the boss, due to its attack range
                    isWithinAttackRange = true;
                }
                else
                {
                    isWithinAttackRange = enemyComponent.IsWithinRangeOfAttack(target.transform, 1f);
                }

                // If close to player, we lock the target for combat.
                if (!enemyComponent.HasLockTarget())
                {
                    // 2.5 is a squared distance, about 1.58 units from the smoothed spot.
                    if (isWithinAttackRange || sqrDistanceToLineDestination < 2.5f)
                    {
                        enemyComponent.SetLockTarget(target);
                    }
                }

                if (!isClosestToTarget)
                {
                    // If the attack is not available or it is not the right distance, approach.
                    if (!isWithinAttackRange || !enemyComponent.AuthorizedToAttack)
                    {
                        // Enemies in a simultaneous attack skip approaching and are handled as if
                        // already on the spot.
                        if (!enemyComponent.IsPartOfASimultaneousAttack)
                        {
                            timeSinceLastReachedFlankSpot += Time.deltaTime;
                            if (onProcessToReachFlankSpot)
                            {
                                bool isThereFreeSpaceTo = enemyComponent.ThereIsFreeWalkSpaceTo(flankSpotPosition, BushidoCollision.AllCharactersLayer, false);
                                bool isFlankSpotValidToUse = enemyComponent.CurrentFlankSpot.ValidToUse;
                                // It moves directly only with free space, a valid spot and a path.
                                if (isThereFreeSpaceTo && isFlankSpotValidToUse && characterController.HasPath())
                                {
                                    // So the character can move to the location.
                                    characterController.AutoMove(transform.position + cloesestPointOnLine);
                                }
                                else
                                {
                                    // Note: this was here to avoid an infinite loop when the spot is taken and it needs to search for
                                    // another free one, while the player stay in the same place
                                    timeBetweenSearchAFlankSpot += Time.deltaTime;
                                    // Retries are throttled to once per second. Between retries it
                                    // stops if the spot is invalid, otherwise it keeps moving.
                                    if (timeBetweenSearchAFlankSpot > MAX_TIME_BETWEEN_SEARCH_FOR_FLANK_SPOT)
                                    {
                                        timeBetweenSearchAFlankSpot = 0f;

                                        // The spot is switched only when blocked or invalid. A
                                        // missing path alone just retries the move.
                                        if (!isThereFreeSpaceTo || !isFlankSpotValidToUse)
                                        {
                                            // Tries to go to another flank spot.
                                            bool foundFlankSpot = enemyComponent.TryToSwitchToAnotherFlankSpot();
                                            // If fails, clear it.
                                            if (!foundFlankSpot)
                                            {
                                                // Clearing the spot makes IsOnFlank false from now
                                                // on, so the later ticks take the periodic search
                                                // branch.
                                                enemyComponent.ClearCurrentFlankSpot();
                                                characterController.StopMovement();
                                            }
                                        }
                                        else
                                        {
                                            // So the character can move to the location.
                                            characterController.AutoMove(transform.position + cloesestPointOnLine);
                                        }
                                    }
                                    else if (!isFlankSpotValidToUse)
                                    {
                                        characterController.StopMovement();
                                    }
                                    else
                                    {
                                        characterController.AutoMove(flankSpotPosition);
                                    }
                                }
                            }
                            else
                            {
                                // Verifies if this is a new flank spot.
                                bool isNewFlankSpot = flankSpotOfPreviousFrame != enemyComponent.CurrentFlankSpot;
                                if (isNewFlankSpot)
                                {
                                    onProcessToReachFlankSpot = true;
                                }
                                else if (!enemyComponent.AuthorizedToMeleeDistance)
                                {
                                    // We only ok up to going to the flank spot if this enemy is not in melee distance yet and is able to attack.
                                    // Melee attack should be prioritized in order to make the enemy try to reach the player and attack him first.
                                    // Otherwise, the enemy would keep circling the player without getting close enough to attack.
                                    if (sqrDistanceToLineDestination > thresholdSqrDistanceToFlankSpot || timeSinceLastReachedFlankSpot > enemyComponent.IntervalTimeForMeleeToMoveToFlank)
                                    {
                                        onProcessToReachFlankSpot = true;
                                    }
                                }
                                else
                                {
                                    onProcessToReachFlankSpot = true;
                                }

                                if (!onProcessToReachFlankSpot)
                                {
                                    // It's really close to flank spot and it's not able to attack so it stops.
                                    characterController.StopMovement();
                                }
                            }

                            status = TaskStatus.Running;
                        }
                        else 
                        {
                            if (onProcessToReachFlankSpot)
                            {
                                onProcessToReachFlankSpot = false;
                            }

                            if (enemyComponent.AuthorizedToAttack)
                            {
                                // So he can call the skill and other can use attack spot
                                status = TaskStatus.Success;

                                characterController.StopMovement();
                            }
                            else 
                            {
                                // if he is on the spot and isn't authorized to attack, he stops to look at the player.
                                status = TaskStatus.Running;

                                characterController.StopMovement();

                                // So this enemy doesn't stay too much in the same attack spot.
                                timeOnFlankSpotInMelee += Time.deltaTime;
                                // The dwell limit is re-rolled after every switch attempt, whether
                                // or not the switch succeeded.
                                if (timeOnFlankSpotInMelee > maxTimeToStayOnSameFlankSpotInMelee)
                                {
                                    enemyComponent.TryToSwitchToAnotherFlankSpot();
                                    timeOnFlankSpotInMelee = 0f;
                                    maxTimeToStayOnSameFlankSpotInMelee = enemyComponent.GetRandomTimeToStayInSameFlankSpotInMelee();
                                }
                            }

                            // Reaching or holding the spot restarts the melee re-approach
                            // interval.
                            timeSinceLastReachedFlankSpot = 0f;
                        }
                    }
                    else
                    {
                        if (onProcessToReachFlankSpot)
                        {
                            onProcessToReachFlankSpot = false;
                        }

                        // So he can call the skill and other can use attack spot
                        status = TaskStatus.Success;

                        characterController.StopMovement();

                        timeSinceLastReachedFlankSpot = 0f;
                    }
                }
                else
                {
                    if (onProcessToReachFlankSpot)
                    {
                        onProcessToReachFlankSpot = false;
                    }

                    if (enemyComponent.AuthorizedToAttack)
                    {
                        // So he can call the skill and other can use attack spot
                        status = TaskStatus.Success;

                        characterController.StopMovement();
                    }
                    else 
                    {
                        status = TaskStatus.Running;

                        characterController.StopMovement();

                        // So this enemy doesn't stay too much in the same attack spot.
                        timeOnFlankSpotInMelee += Time.deltaTime;
                        if (timeOnFlankSpotInMelee > maxTimeToStayOnSameFlankSpotInMelee)
                        {
                            enemyComponent.TryToSwitchToAnotherFlankSpot();
                            timeOnFlankSpotInMelee = 0f;
                            maxTimeToStayOnSameFlankSpotInMelee = enemyComponent.GetRandomTimeToStayInSameFlankSpotInMelee();
                        }
                    }
                    timeSinceLastReachedFlankSpot = 0f;
                }
            }
            else
            {
                // This is a lazy prevention when it shouldn't be flanking.
                timeBetweenSearchAFlankSpot += Time.deltaTime;
                bool foundFlankSpot;
                if (timeBetweenSearchAFlankSpot > MAX_TIME_BETWEEN_SEARCH_FOR_FLANK_SPOT)
                {
                    // Tries to go to another flank spot.
                    foundFlankSpot = enemyComponent.TryToSwitchToAnotherFlankSpot();
                    timeBetweenSearchAFlankSpot = 0f;
                }
                else
                {
                    foundFlankSpot = false;   
                }

                // While not flanking it stops every tick, except on the tick a new spot is found.
                if (!foundFlankSpot)
                {
                    characterController.StopMovement();
                }

                status = TaskStatus.Running;
            }
        }
        else
        {
            status = TaskStatus.Failure;
        }

        // Recorded every tick, including after death, for the new-spot check.
        flankSpotOfPreviousFrame = enemyComponent.CurrentFlankSpot;

        return status;
    }
}
