/*
 * Extends the shared character component with enemy combat behaviour: loot and XP values,
 * reactions to incoming attacks, a timed defensive mode that raises BaseDefense, and use of flank
 * spots around the player. Awake caches the character controller and behaviour tree and hooks the
 * damage event. Start registers the enemy with AIManager and subscribes to the controller's attack
 * command, and destruction unregisters it again. currentFlankSpot is changed in StartFlank,
 * TryToSwitchToAnotherFlankSpot, ClearCurrentFlankSpot and OnDeath, together with the spot's own
 * occupation. The defensive mode flag and its defense bonus always change together in
 * TurnOnDefensiveMode.
 */
using BehaviorDesigner.Runtime;

using UnityEngine;
using UnityEngine.Serialization;

public class EnemyComponent : CharacterComponent 
{
	#region Unity Attributes

	[Header("############### EnemyComponent ###############")]

	[SerializeField] private int minMonDropAmount = 1;
	[SerializeField] private int maxMonDropAmount = 3;

	[SerializeField] private int xpGivenWhenKilled = 0;

	[SerializeField] private int minKiDropAmout = 0;
	[SerializeField] private int maxKiDropAmout = 0;

	/// <summary>
	/// Compared in StartFlank: when no spot is found, an enemy with strictly higher aggro takes the
	/// spot held by the lowest-aggro occupant.
	/// </summary>
	[SerializeField] private float aggro = 1.0f; // 0 to Infinite

	[SerializeField] private float minTimeBetweenOwnAttacks = 1.0f;

	[SerializeField] private float intervalTimeForMeleeToMoveToFlank = 6.0f;
	[SerializeField] private float minTimeStayOnSameFlankSpotInMelee = 1.0f;
	[SerializeField] private float maxTimeStayOnSameFlankSpotInMelee = 6.0f;

	/// <summary>
	/// GetMeleeDistance scales the melee attack range by this value; with the default 0.95, a range
	/// of 2.0 gives 1.9, just inside the enemy's reach.
	/// </summary>
	[SerializeField] private float meleeDistanceProportionToAttackRange = 0.95f;

	[SerializeField] private bool hasReactionTimeOnEnemyView = false;

	[SerializeField] private bool addPlayerAsHostile = false;

	[SerializeField] private bool isBoss = false;
	/// <summary>
	/// Chance from 0 to 1 that a predicted parry is replaced by a dodge, used only while
	/// canDodgeOverParry is set.
	/// </summary>
	[SerializeField] private float probabilityToDodgeOverParry = 0.25f;

	/// <summary>
	/// Lower bound used by IsWithinRangeOfAttack; the attribute keeps values that were saved under
	/// the former field name.
	/// </summary>
	[FormerlySerializedAs("minDistanceToAttack")]
	[SerializeField] private float minDistanceToNormalMeleeAttack = 1.4f;

	#region Defense Variables

	[Header("Enemy defense attributes")]
	[SerializeField] private bool canPerformDefensiveMoves = true;

	[SerializeField] private bool canEnterDefensiveMode = true;
	/// <summary>
	/// A roll against defensiveModeChance is made when a new block starts outside defensive mode;
	/// the mode then lasts defensiveModeDuration seconds and adds defensiveModeBonus to
	/// BaseDefense.
	/// </summary>
	[SerializeField] private float defensiveModeChance = 0.3f;
	[SerializeField] private float defensiveModeDuration = 4.0f;
	[SerializeField] private int defensiveModeBonus = 50;
	[SerializeField] private float radiusToShootLongRange = 8.0f;
	[SerializeField] private bool canDodgeOverParry = true;

	#endregion

	#endregion

	/// <summary>
	/// Looked up under onTargetIndicator in Awake and left null when there is no indicator, a case
	/// that ChangeLockTargetIndicatorState tolerates.
	/// </summary>
	private LockTargetComponent lockTargetComponent;

	/// <summary>
	/// Seconds spent in the current defensive mode; reset on every toggle and by each further
	/// block, and compared with defensiveModeDuration in OnUpdate.
	/// </summary>
	private float timeOnDefensiveMode;

	private AbstractCharacterController controller;
	private BehaviorTree tree;

	/// <summary>
	/// Set by OnPlayerIdentification and cleared by ClearPlayerAwareness; while it is null, damage
	/// counts as taken while unaware.
	/// </summary>
	private CharacterComponent playerOnPerception = null;

	/// <summary>
	/// Makes IsAwareOfAnEnemy true even when no player is perceived; other code can only write it.
	/// </summary>
	private bool isAlwaysAwareOfPlayer;

	private FlankSpotsManager targetFlankSpotsManager;
	private FlankSpot currentFlankSpot = null;

	/// <summary>
	/// Both flags are only stored and read back through properties, except that
	/// TryToSwitchToAnotherFlankSpot passes authorizedToMeleeDistance to the newly taken spot.
	/// </summary>
	private bool authorizedToMeleeDistance = false;
	private bool authorizedToAttack = false;

	//if wasn't attack because of aggro, try to combat again after this time
	private float timeOfLastDamageWhenUnaware = float.NegativeInfinity;

	private bool onReactionTime = false;

	#region Properties

	public bool OnReactionTime
	{
		get { return onReactionTime; } 
		set { onReactionTime = value; }
	}

	public float TimeOfLastDamageWhenUnaware
	{
		get { return timeOfLastDamageWhenUnaware;}
	}

	public float IntervalTimeForMeleeToMoveToFlank
	{
		get { return intervalTimeForMeleeToMoveToFlank; }
	}

	public FlankSpot CurrentFlankSpot
	{
		get { return currentFlankSpot; }
	}

	public bool AuthorizedToMeleeDistance
	{
		get { return authorizedToMeleeDistance; }
		set { authorizedToMeleeDistance = value; }
	}

	public bool AuthorizedToAttack
	{
		get { return authorizedToAttack; }
		set { authorizedToAttack = value; }
	}

	public float Aggro
	{
		get { return aggro; }
	}

	public int GetKiDropAmount()
	{
		return Random.Range(minKiDropAmout, maxKiDropAmout);
	}

	/// <summary>
	/// The integer Random.Range excludes its upper bound, so the +1 makes the maximum reachable:
	/// the defaults 1 and 3 yield 1, 2 or 3.
	/// </summary>
	public int GetMonDropAmount()
	{
		return Random.Range(minMonDropAmount, maxMonDropAmount + 1);
	}

	public float MinTimeBetweenOwnAttacks
	{
		get { return minTimeBetweenOwnAttacks; }
	}

	public bool IsBoss
	{
		get { return isBoss; }
	}

	public int XpGivenWhenKilled
	{
		get { return xpGivenWhenKilled; }
	}

	public float RadiusToShootLongRange
	{
		get { return radiusToShootLongRange; }
	}

	public bool CanDodgeOverParry
	{
		get { return canDodgeOverParry; }
		set { canDodgeOverParry = value; }
	}

	public bool IsAlwaysAwareOfPlayer
	{
		set { isAlwaysAwareOfPlayer = value; }
	}

	#endregion

	/// <summary>
	/// Hooks DamageTaken to the damage event and resets state for each life; BeingDestroyed removes
	/// the hook again.
	/// </summary>
	protected override void InitializeOnAwake()
	{
		base.InitializeOnAwake();
		controller = GetComponent<AbstractCharacterController>();
		tree = GetComponent<BehaviorTree>();
		InitializeLevel(level);
		OnDamageTaken += DamageTaken;
		timeOfLastDamageWhenUnaware = float.NegativeInfinity;
		timeOnDefensiveMode = 0;
		isAlwaysAwareOfPlayer = false;
		if (onTargetIndicator != null)
		{
			lockTargetComponent = onTargetIndicator.GetComponentInChildren<LockTargetComponent>();
		}
	}

	/// <summary>
	/// With no AIManager instance the enemy stays unregistered; addPlayerAsHostile needs
	/// PlayerController.Instance to exist at this point.
	/// </summary>
	protected override void InitializeOnStart()
	{
		base.InitializeOnStart();

		if (AIManager.Instance != null)
		{
			AIManager.Instance.RegisterEnemy(this);
			AIManager.Instance.RegisterEnemyAI(this);
		}

		if (addPlayerAsHostile)
		{
			SetHostile(PlayerController.Instance.getPlayerComponent(), true);
		}

		// Any attack command from the controller ends defensive mode and lowers the guard through
		// OnAttackCommand.
		controller.OnAttackCommand += OnAttackCommand;
	}

	protected override void BeingDestroyed()
	{
		base.BeingDestroyed();
		OnDamageTaken -= DamageTaken;
		if (AIManager.Instance != null)
		{
			AIManager.Instance.UnregisterEnemy(this);
			AIManager.Instance.UnregisterEnemyAI(this);
		}
	}

	/// <summary>
	/// Ends defensive mode once its timer passes defensiveModeDuration; with the default 4 s and no
	/// further blocks, the bonus is removed on the first frame after 4 s.
	/// </summary>
	protected override void OnUpdate()
	{
		base.OnUpdate();
		if (defensiveModeOn)
		{
			timeOnDefensiveMode += Time.deltaTime;
			if (timeOnDefensiveMode > defensiveModeDuration)
			{
				TurnOnDefensiveMode(false);
			}
		}
	}

	/// <summary>
	/// Stops movement and disables the behaviour tree; resume only re-enables the tree and does not
	/// restart movement itself.
	/// </summary>
	public void pause()
	{
		controller.StopMovement();
		if (tree != null)
		{
			tree.enabled = false;
		}
	}

	public void resume()
	{
		if (tree != null)
		{
			tree.enabled = true;
		}
	}

	/// <summary>
	/// Shows the indicator only when a non-null targeter targets this enemy; a null targeter always
	/// hides it.
	/// </summary>
	protected override void GotTargeted(CharacterComponent theOneWhoTargets, bool gotTargetedOn)
	{
		base.GotTargeted(theOneWhoTargets, gotTargetedOn);

		if(onTargetIndicator != null)
		{
			onTargetIndicator.SetActive(theOneWhoTargets == null ? false : gotTargetedOn);
		}
		else
		{
			Debug.LogWarning("[CharacterComponent] asTargetIndicator is not set therefore this character won't have any visual indicator when being target.", this);
		}
	}

	/// <summary>
	/// Releases what this enemy holds before the base death handling runs: the targeter re-locks
	/// onto the nearest target, the flank spot is freed, and any defensive bonus is removed.
	/// </summary>
	protected override void OnDeath()
	{
		if (beingTargetBy != null)
		{
			beingTargetBy.SetNearestLockTarget();
		}
		
		if(currentFlankSpot != null)
		{
			currentFlankSpot.ClearOccupation();
			currentFlankSpot = null;
		}

		TurnOnDefensiveMode(false);
		base.OnDeath();
	}
		
	/// <summary>
	/// Runs on each hit. Only while no player is perceived does it turn this enemy, and one
	/// neighbour within 8 units, toward the attacker at once, then record the time of the unaware
	/// hit.
	/// </summary>
	private void DamageTaken(GameObject attacker)
	{
		if (playerOnPerception == null)
		{
			if (attacker != null)
			{
				// Setting y to zero keeps the turn in the horizontal plane.
				Vector3 rotation = attacker.transform.position - transform.position;
				rotation.y = 0;

				controller.SmoothRotation_OneCall(rotation, 360);

				//Look to other close enemies to make them turn fast
				Collider[] cols= Physics.OverlapSphere(transform.position, 8.0f, BushidoCollision.CharacterLayer);
				if (cols != null)
				{
					// The self check skips this enemy's own collider, and break stops after the
					// first other enemy found, so at most one neighbour is turned.
					for (int i = 0; i < cols.Length; i++)
					{
						if (cols[i].transform != transform)
						{
							EnemyComponent enemy = cols[i].GetComponent<EnemyComponent>();
							if (enemy != null)
							{
								Vector3 directionToAttacker = attacker.transform.position - enemy.transform.position;
								directionToAttacker.y = 0;

								enemy.characterController.SmoothRotation_OneCall(directionToAttacker, 360);
								break;
							}
						}
					}
				}
			}

			timeOfLastDamageWhenUnaware = Time.time;
		}
	}

	/// <summary>
	/// The predicted result decides the reaction. BLOCK raises the guard and may start defensive
	/// mode; PARRY or PERFECT_PARRY either dodges or sets up a parry. Both clear the controller's
	/// attack state. When the attack ends, the guard drops.
	/// </summary>
	protected override void IsBeingAttackedNow(CharacterComponent attacker, bool isBeingAttackedNow)
	{
		base.IsBeingAttackedNow(attacker, isBeingAttackedNow);

		if (isBeingAttackedNow)
		{
			CombatService.AttackResult attackedResult = GetPreDefinedAttackedResult(attacker);

			if(attackedResult == CombatService.AttackResult.BLOCK)
			{
				if (!controller.IsDefending())
				{
					StartDefense();
					// A new block while already in defensive mode restarts its timer, so repeated
					// blocks keep the mode alive; outside it, a roll below defensiveModeChance
					// (0.3 by default) starts it.
					if (canEnterDefensiveMode)
					{
						if (!defensiveModeOn)
						{
							float val = Random.Range(0.0f, 1.0f);
							if (val < defensiveModeChance)
							{
								TurnOnDefensiveMode(true);
							}
						}
						else
						{
							timeOnDefensiveMode = 0;
						}
					}
				}
				controller.ClearAttackState();
			}
			else if(attackedResult == CombatService.AttackResult.PARRY
			|| attackedResult == CombatService.AttackResult.PERFECT_PARRY)
			{
				float dodgeProb = Random.Range(0.0f, 1.0f);
				// With the default 0.25 and canDodgeOverParry on, about one predicted parry in
				// four becomes a dodge.
				if (canDodgeOverParry && dodgeProb < probabilityToDodgeOverParry)
				{
					Vector3 direction = new Vector3(Random.Range(0.0f, Screen.width), Random.Range(0.0f, Screen.height), 0.0f);
					controller.Dodge(direction);
				}
				else
				{
					SetParryTo(attacker, attackedResult == CombatService.AttackResult.PERFECT_PARRY);
				}
				controller.ClearAttackState();
			}

			// Runs whatever result was predicted.
			if (CanParry(attacker.gameObject))
			{
				characterController.PlayParryAnimation();	
			}			
		}
		else
		{
			FinishDefense();
		}
	}

	public override void StartDefense()
	{
		controller.SetDefense(true);
	}

	public override void FinishDefense()
	{
		if (controller.IsDefending())
		{
			controller.SetDefense(false);
		}
	}

	/// <summary>
	/// The equality check makes repeated calls harmless, so the bonus is added and removed once per
	/// switch: BaseDefense 100 becomes 150 with the default bonus, then returns to 100.
	/// </summary>
	private void TurnOnDefensiveMode(bool turnOn)
	{
		if (defensiveModeOn != turnOn)
		{
			defensiveModeOn = turnOn;
			timeOnDefensiveMode = 0;
			if (turnOn)
			{
				BaseDefense += defensiveModeBonus;
				CreateDefensiveUi();
			}
			else
			{
				BaseDefense -= defensiveModeBonus;
				ClearDefensiveUi();
			}
		}
	}


	/// <summary>
	/// False while the controller performs a special attack, even when defensive moves are enabled.
	/// </summary>
	public bool CanPerformDefensiveMoves()
	{
		return canPerformDefensiveMoves && !controller.IsInSpecialAttack();
	}

	/// <summary>
	/// Keeps the most recently identified character as the perceived player; objects without a
	/// CharacterComponent are logged and ignored.
	/// </summary>
	public override void OnPlayerIdentification(GameObject playerGameObject)
	{
		CharacterComponent character = playerGameObject.GetComponent<CharacterComponent>();

		if (character != null)
		{
			if (character != playerOnPerception)
			{
				playerOnPerception = character;
			}
		}
		else
		{
			Debug.LogError("[EnemyComponent] Enemy game object passed has no CharacterComponent on it.", this);
		}
	}

	/// <summary>
	/// Drops the perceived player, gives up the flank spot and clears the lock target;
	/// NotifyThatPlayerDied uses the same path.
	/// </summary>
	public void ClearPlayerAwareness()
	{
		playerOnPerception = null;
		ClearCurrentFlankSpot();

		SetLockTarget(null);
	}

	public override bool IsAwareOfAnEnemy()
	{
		return playerOnPerception != null || isAlwaysAwareOfPlayer;
	}

	public bool IsOnFlank()
	{
		return currentFlankSpot != null;
	}

	/// <summary>
	/// Does nothing for a dead enemy. Takes the closest spot the player's manager returns. If there
	/// is none, it takes the spot of the lowest-aggro occupant, but only when its own aggro is
	/// strictly higher, so equal aggro leaves it without a spot.
	/// </summary>
	public void StartFlank(PlayerComponent playerComponent)
	{
		if (!IsDead())
		{
			targetFlankSpotsManager = playerComponent.FlankSpotsManager;

			currentFlankSpot = targetFlankSpotsManager.FindClosestFlankSpot(this);
			if (currentFlankSpot != null)
			{
				currentFlankSpot.SetOccupation(this);
			}
			else
			{
				EnemyComponent enemyWithLowestAggro = targetFlankSpotsManager.GetEnemyWithLowestAggroOnFlankSpot();
				if (enemyWithLowestAggro != null)
				{
					if (aggro > enemyWithLowestAggro.Aggro)
					{
						// Read before ClearCurrentFlankSpot, which sets the other enemy's
						// reference to null.
						currentFlankSpot = enemyWithLowestAggro.CurrentFlankSpot;

						enemyWithLowestAggro.ClearCurrentFlankSpot();

						if (currentFlankSpot != null)
						{
							currentFlankSpot.SetOccupation(this);
						}
						else
						{
							Debug.LogError("[EnemyComponent] Could not get Flank Spot from an enemy.", this);
						}
					}
				}
			}
		}
	}

	public void ClearCurrentFlankSpot()
	{
		if (currentFlankSpot != null)
		{
			currentFlankSpot.ClearOccupation();
			currentFlankSpot = null;
		}
	}

	/// <summary>
	/// Needs the manager stored by an earlier StartFlank. On success the old spot is released
	/// before the new one is claimed and given the current melee authorization; when no spot is
	/// found, it returns false and keeps the current spot.
	/// </summary>
	public bool TryToSwitchToAnotherFlankSpot()
	{
		bool sucessful;
		if (targetFlankSpotsManager != null)
		{
			FlankSpot anotherFlankSpot = targetFlankSpotsManager.FindAvailableRandomFlankSpot(this, controller);
			if (anotherFlankSpot != null)
			{
				if (currentFlankSpot != null)
				{
					currentFlankSpot.ClearOccupation();
				}
				currentFlankSpot = anotherFlankSpot;
				currentFlankSpot.SetOccupation(this);				
				sucessful = true;

				currentFlankSpot.SetOnMelee(authorizedToMeleeDistance);
			}
			else
			{
				sucessful = false;
			}
		}
		else
		{
			sucessful = false;
			Debug.LogError("[EnemyComponent] If changing spot, it should already have target's flank spots manager.", this);
		}

		return sucessful;
	}

	public void NotifyThatPlayerDied()
	{
		ClearPlayerAwareness();
	}

	public float GetMeleeDistance()
	{
		return GetMeleeAttackRange() * meleeDistanceProportionToAttackRange;
	}

	public float GetMinDistanceToAttack()
	{
		return minDistanceToNormalMeleeAttack;
	}

	/// <summary>
	/// True only strictly between the minimum distance and the scaled melee distance. Example: a
	/// melee range of 2.0 gives 1.9, and a relaxationRatio of 1.2 widens it to 2.28; with the
	/// minimum of 1.4, a distance of 2.0 passes while 1.4 and 2.3 fail.
	/// </summary>
	public bool IsWithinRangeOfAttack(Transform target, float relaxationRatio = 1.0f)
	{
		float distanceToTarget = (transform.position - target.transform.position).magnitude;

		float maxDistanceToAttack = GetMeleeDistance() * relaxationRatio;
		float minDistanceToAttack = GetMinDistanceToAttack();

		return (distanceToTarget < maxDistanceToAttack) && (distanceToTarget > minDistanceToAttack);
	}

	/// <summary>
	/// The float Random.Range includes both ends; the defaults give a stay of 1 to 6 seconds.
	/// </summary>
	public float GetRandomTimeToStayInSameFlankSpotInMelee()
	{
		return Random.Range(minTimeStayOnSameFlankSpotInMelee, maxTimeStayOnSameFlankSpotInMelee);
	}

	public bool HasReactionTimeOnEnemyView()
	{
		return hasReactionTimeOnEnemyView;
	}

	public bool CanAttack()
	{
		return characterController.CanAttack();
	}

	private void OnAttackCommand()
	{
		TurnOnDefensiveMode(false);
		FinishDefense();
	}

	/// <summary>
	/// Damage that is allowed to break defensive mode ends it after the base damage handling.
	/// </summary>
	public override void DealDamage(float damage, GameObject attacker = null, bool canBreakDefensiveMode = false)
	{
		base.DealDamage(damage, attacker, canBreakDefensiveMode);

		//if received damage while on a defensive mode
		if (canBreakDefensiveMode && defensiveModeOn)
		{
			TurnOnDefensiveMode(false);
		}
	}

    /// <summary>
    /// Disables every Behavior component on this object, not only the cached tree.
    /// </summary>
    public void StopAllBehaviorTrees()
    {
        Behavior[] behaviorTrees = this.GetComponents<Behavior>();
        for (int i = 0; i < behaviorTrees.Length; i++)
            behaviorTrees[i].DisableBehavior(false);
    }

    public void ChangeLockTargetIndicatorState(bool isOnPlayerRange)
	{
		if(lockTargetComponent != null)
		{
			lockTargetComponent.ChangeState(isOnPlayerRange);
		}
	}
}
