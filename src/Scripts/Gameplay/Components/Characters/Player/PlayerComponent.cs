/*
 * Extends CharacterComponent with player-only behaviour: a static Instance set on awake and
 * cleared on destroy, XP and level with change events, and money changes mirrored to events and
 * analytics. It also keeps a list of enemies currently targeting the player. The list is created
 * in InitializeOnStart and updated by GotTargeted, and the count, boss and middle-point queries
 * read it, so those calls need Start to have run. Each update checks whether the lock target is
 * too far away, then either switches to a nearer hostile or drops the lock after the player keeps
 * moving away.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerComponent : CharacterComponent
{
	#region Fields

	/// <summary>
	/// Only the first instance to awake is kept; later ones just log a warning.
	/// </summary>
	private static PlayerComponent instance;

	[SerializeField]
	[Header("############### PlayerComponent ###############")]
	[Disable]
	private float xp;

	[SerializeField]
	private GameObject drivingParticle;
	[SerializeField]
	private FlankSpotsManager flankSpotsManager;
	[SerializeField]
	private Transform combatGangCamReference;
	[SerializeField]
	private Transform combatDuelCamReference;
	[SerializeField]
	private Transform normalCamPosReference;
	[SerializeField]
	private Transform normalCamLookAtReference;
	[SerializeField]
	private Transform interactionCamPosReference;

	/// <summary>
	/// Scales every GainXp amount before it is added.
	/// </summary>
	private float xpGainMultiplier = 1;
	private float moneyCollectGainMultiplier = 1;
	
	private List<EnemyComponent> enemiesTargetingMe;

	/// <summary>
	/// Grows while the player moves away from a distant lock target and shrinks otherwise; above
	/// 1.2 seconds the lock is dropped.
	/// </summary>
	private float timeMovingAwayFromTarget;
	/// <summary>
	/// Starts at negative infinity so HasPlayedSlowMotionKillRecently is false until the first
	/// slow-motion kill.
	/// </summary>
	private float lastTimeSlowMotionKillPlayed;

	private GameObject lastAttackerThatCausedDamage;

	private int areaInTheLevel = -1;
	
	[SerializeField]
	private float combatMovementSpeedFactor = 0.75f;
	[SerializeField]
	private float slowMotionDurationOnDeath = 1.25f;
	[SerializeField]
	[Range(0, 1)]
	private float slowMotionTimeScaleOnDeath = 0.4f;
	/// <summary>
	/// Fraction of TotalHealth that must be lost during the combat session for
	/// HasLostConsiderableHealthForSlowMotionKill to return true.
	/// </summary>
	[SerializeField]
	private float damageRatioForSlowMotionKill = 0.25f;

	/// <summary>
	/// Makes InitializeXp apply only its first call.
	/// </summary>
	private bool xpInitialized;
	
	/// <summary>
	/// Raised by both AddMon and SubtractMon with the quantity exactly as passed, so the argument
	/// alone does not tell a gain from a loss.
	/// </summary>
	public Action<int> OnPlayerMonChange;
	/// <summary>
	/// Receives the raw amount and the amount after xpGainMultiplier.
	/// </summary>
	public Action<float, float> OnPlayerXpChange;
	public Action<int> OnPlayerLevelUp;
	public Action OnPlayerGotTargeted;

	public delegate void OnBeingTargetedByMultipleHandler(bool beingTargetedByMultiple);
	/// <summary>
	/// Raised with true when the targeting count reaches exactly two, and with false when it falls
	/// back to exactly one, so a third or later enemy does not raise it again.
	/// </summary>
	public event OnBeingTargetedByMultipleHandler OnBeingTargetedByMultipleEnemies;

	#endregion
	
	#region Accessors

	public static PlayerComponent Instance
	{
		get { return instance; }
	}

	public float MoneyCollectGainMultiplier
	{
		get
		{
			return moneyCollectGainMultiplier;
		}
		set
		{
			moneyCollectGainMultiplier = value;
		}
	}

	public float XpGainMultiplier
	{
		get
		{
			return xpGainMultiplier;
		}
		set
		{
			xpGainMultiplier = value;
		}
	}
	
	public Transform CombatGangCamReference
	{
		get
		{
			return combatGangCamReference;
		}
	}

	public Transform CombatDuelCamReference
	{
		get
		{
			return combatDuelCamReference;
		}
	}

	public Transform NormalCamPosReference
	{
		get
		{
			return normalCamPosReference;
		}
	}

	public Transform NormalCamLookAtReference
	{
		get
		{
			return normalCamLookAtReference;
		}
	}

	public Transform InteractionCamPosReference
	{
		get
		{
			return interactionCamPosReference;
		}
	}

	public FlankSpotsManager FlankSpotsManager
	{
		get
		{
			return flankSpotsManager;
		}
	}

	/// <summary>
	/// Uses the first weapon present among primary, secondary and tertiary; the tertiary one is
	/// read without a check, so at least one must be set. Example: AttackPower 10, modifier 1.5 and
	/// weapon damage 2 give 30.
	/// </summary>
	public float AttackPowerWithPrimaryWeapon
	{
		get
		{
			if (PrimaryWeapon != null)
			{
				return AttackPower * AttackPowerModifier * PrimaryWeapon.Item.WeaponData.Damage;
			}
			else
			{
				if (SecondaryWeapon != null)
				{
					return AttackPower * AttackPowerModifier * SecondaryWeapon.Item.WeaponData.Damage;
				}
				else
				{
					return AttackPower * AttackPowerModifier * TerciaryWeapon.Item.WeaponData.Damage;
				}
			}
		}
	}

	/// <summary>
	/// Same weapon fallback order as AttackPowerWithPrimaryWeapon, without the power factors.
	/// </summary>
	public float CurrentWeaponDamage
	{
		get
		{
			if (PrimaryWeapon != null)
			{
				return PrimaryWeapon.Item.WeaponData.Damage;
			}
			else
			{
				if (SecondaryWeapon != null)
				{
					return SecondaryWeapon.Item.WeaponData.Damage;
				}
				else
				{
					return TerciaryWeapon.Item.WeaponData.Damage;
				}
			}
		}
	}

	/// <summary>
	/// Same fallback order, scaling GetDefencePower by the chosen weapon's defense value.
	/// </summary>
	public float DefensePowerWithPrimaryWeapon
	{
		get
		{
			if (PrimaryWeapon != null)
			{
				return GetDefencePower() * PrimaryWeapon.Item.WeaponData.Defense;
			}
			else
			{
				if (SecondaryWeapon != null)
				{
					return GetDefencePower() * SecondaryWeapon.Item.WeaponData.Defense;
				}
				else
				{
					return GetDefencePower() * TerciaryWeapon.Item.WeaponData.Defense;
				}
			}
		}
	}

	public List<EnemyComponent> EnemiesTargetingMe
	{
		get
		{
			return enemiesTargetingMe;
		}
		set
		{
			enemiesTargetingMe = value;
		}
	}

	public int AreaInTheLevel
	{
		get
		{
			return areaInTheLevel;
		}
		set
		{
			areaInTheLevel = value;
		}
	}

	public GameObject LastAttackerThatCausedDamage
	{
		get
		{
			return lastAttackerThatCausedDamage;
		}
	}

	public GameObject DrivingParticle
	{
		get
		{
			return drivingParticle;
		}
		set
		{
			drivingParticle = value;
		}
	}
	
	#endregion
	
	#region Unity API
	
	protected override void InitializeOnAwake()
	{
		base.InitializeOnAwake();

		if (instance == null)
		{
			instance = this;
		}
		else
		{
			Debug.LogWarning("[PlayerComponent] PlayerComponent has multiple instances and it should have only one.", this);
		}
		
		// Unsubscribed in BeingDestroyed; records the attacker and may retarget the lock.
		OnDamageTaken += DamageTaken;
		lastAttackerThatCausedDamage = null;
	}

	protected override void BeingDestroyed()
	{
		base.BeingDestroyed();
		
		OnDamageTaken -= DamageTaken;
		
		// Only the registered instance clears the singleton, so destroying a duplicate leaves the
		// real one in place.
		if (instance == this)
			instance = null;
	}


	protected override void InitializeOnStart()
	{
		base.InitializeOnStart();

		enemiesTargetingMe = new List<EnemyComponent>();
		
		timeMovingAwayFromTarget = 0;
		lastTimeSlowMotionKillPlayed = -Mathf.Infinity;
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		bool movingAwayFromTarget = false;
		
		if (lockTarget != null)
		{
			float sqrDistFromLockTarget = (transform.position - lockTarget.transform.position).sqrMagnitude;
			if (sqrDistFromLockTarget > sqrMaxDistanceToKeepLockTarget)
			{
				// Switching to the nearest hostile is preferred; the move-away check runs only
				// when no different hostile is found and the agent is moving (squared speed above
				// 0.1).
				var potentialLockTarget = FindNearestHostileCharacter(true);
				if (potentialLockTarget != null && potentialLockTarget != lockTarget)
				{
					SetLockTarget(potentialLockTarget);
				}
				else if (characterController.NavMeshAgent.velocity.sqrMagnitude>.1f)
				{
					// Heights are zeroed so only horizontal directions are compared.
					var ownLocal = lockTarget.transform.position - transform.position;
					ownLocal.y = 0;
					
					var velocityDir = characterController.NavMeshAgent.velocity.normalized;
					velocityDir.y = 0;

					var dot = Vector3.Dot(ownLocal.normalized, velocityDir.normalized);

					// A dot below -0.9 means moving within about 26 degrees of straight away from
					// the target.
					if (dot < -.9f)
					{
						//lost him.
						movingAwayFromTarget = true;
					}
				}
				
			}
		}

		if (movingAwayFromTarget)
		{
			timeMovingAwayFromTarget += Time.deltaTime;

			if (timeMovingAwayFromTarget > 1.2f)
			{
				SetLockTarget(null);
			}
		}
		else if (timeMovingAwayFromTarget > 0)
		{
			// Decaying at the same rate forgives short retreats: 0.8 seconds away followed by 0.5
			// seconds otherwise leaves 0.3.
			timeMovingAwayFromTarget -= Time.deltaTime;
		}
	}
	
	#endregion
	
	#region Public & Internal Methods

	public float getCombatMovementSpeedFactor()
	{
		return combatMovementSpeedFactor;
	}
    
	/// <summary>
	/// Unlike AddMon and SubtractMon, this raises no event and does not touch analytics.
	/// </summary>
	public override void SetMon( int quantity )
	{
		base.SetMon( quantity );
	}
    
	public override void AddMon( int quantity )
	{
		base.AddMon( quantity );

		if( OnPlayerMonChange != null )
			OnPlayerMonChange( quantity );

		if (AnalyticsManager.Instance != null)
		{
			AnalyticsManager.Instance.PlayerMoneyLifetimeEarned += quantity;
		}
	}
    
	public override void SubtractMon( int quantity )
	{
		base.SubtractMon( quantity );

		if( OnPlayerMonChange != null )
			OnPlayerMonChange( quantity );

		if (AnalyticsManager.Instance != null)
		{
			AnalyticsManager.Instance.PlayerMoneyLifetimeSpent += quantity;
		}
	}

	protected override void OnCurrentMeleeWeaponBroken(Item item)
	{
		base.OnCurrentMeleeWeaponBroken(item);

		if (HudManager.Instance != null)
			HudManager.Instance.RefreshCombatHud();
	}

	protected override void ChangeCombatMode(bool combatOn)
	{
		base.ChangeCombatMode(combatOn);

		if (HudManager.Instance != null)
			HudManager.Instance.RefreshCombatHud();
	}
    
	/// <summary>
	/// Adds an enemy only once even if it targets twice, and removes it on untargeting. A targeter
	/// that is not an EnemyComponent is logged as an error. OnPlayerGotTargeted fires in every
	/// case.
	/// </summary>
	protected override void GotTargeted( CharacterComponent theOneWhoTargets, bool gotTargetedOn)
	{
		base.GotTargeted( theOneWhoTargets, gotTargetedOn );

		EnemyComponent enemyTargetingMe = theOneWhoTargets as EnemyComponent;

		if( enemyTargetingMe != null )
		{
			if( gotTargetedOn )
			{
				if( enemiesTargetingMe.Contains( enemyTargetingMe ) == false )
					enemiesTargetingMe.Add( enemyTargetingMe );

				if (enemiesTargetingMe.Count == 2 && OnBeingTargetedByMultipleEnemies != null)
				{
					OnBeingTargetedByMultipleEnemies(true);
				}
			}
			else
			{
				enemiesTargetingMe.Remove( enemyTargetingMe );

				if (enemiesTargetingMe.Count == 1 && OnBeingTargetedByMultipleEnemies != null)
				{
					OnBeingTargetedByMultipleEnemies(false);
				}
			}
		}
		else
		{
			Debug.LogError( "[PlayerComponent] enemyTargeting given is null or can't cast it to EnemyComponent!", this );
		}

		if( OnPlayerGotTargeted != null )
			OnPlayerGotTargeted();
	}

	/// <summary>
	/// Reads the list without a null check, so it relies on InitializeOnStart having run.
	/// </summary>
	public override bool IsBeingTargeted()
	{
		return enemiesTargetingMe.Count > 0;
	}

	public bool IsBeingTargetedByMultiple()
	{
		return enemiesTargetingMe.Count > 1;
	}

	public int GetNumberOfEnemiesTargetingMe()
	{
		return enemiesTargetingMe.Count;
	}

	public bool IsBeingTargetedByABoss()
	{
		return enemiesTargetingMe != null && enemiesTargetingMe.Exists(q => q.IsBoss);
	}

	public bool IsLockTargetABoss()
	{
		if (lockTarget != null)
		{
			// The explicit cast expects the lock target to be an EnemyComponent.
			EnemyComponent enemyLockTarget = (EnemyComponent) lockTarget;

			return enemyLockTarget != null ? enemyLockTarget.IsBoss : false;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// When an attack starts, plays a parry animation if the attacker can be parried; when it ends,
	/// hides the block icon and stops the HUD from showing it again.
	/// </summary>
	protected override void IsBeingAttackedNow(CharacterComponent attacker, bool isBeingAttackedNow)
	{
		base.IsBeingAttackedNow(attacker, isBeingAttackedNow);
		
		if (isBeingAttackedNow)
		{
			if (CanParry(attacker.gameObject))
			{
				characterController.PlayParryAnimation();
			}
		}
		else
		{
			if (HudManager.Instance != null)
			{
				HudManager.Instance.DisableBlockIcon();
				HudManager.Instance.CanShowBlockIcon = false;
			}
		}
	}
	
	/// <summary>
	/// Returns the arithmetic mean of the targeting enemies' positions; for example, (0,0,0) and
	/// (4,0,2) give (2,0,1). A null list falls back to the player's own position.
	/// </summary>
	public Vector3 GetMiddlePointOfAllEnemiesTargetingMe()
	{
		Vector3 middlePoint;
		
		if( enemiesTargetingMe != null)
		{
			middlePoint = Vector3.zero;

			for(int i=0; i<enemiesTargetingMe.Count; ++i)
			{
				middlePoint += enemiesTargetingMe[i].transform.position;
			}

			middlePoint /= enemiesTargetingMe.Count;
		}
		else
		{
			Debug.LogError( "[PlayerComponent] enemiesTargetingMe is null.", this );

			middlePoint = transform.position;
		}

		return middlePoint;
	}

	/// <summary>
	/// Tells enemies the player died, hides the block icon, and slows time to
	/// slowMotionTimeScaleOnDeath for slowMotionDurationOnDeath seconds.
	/// </summary>
	protected override void OnDeath()
	{
		base.OnDeath();

		AIManager.Instance.NotifyEnemiesThatPlayerDied();

		HudManager.Instance.DisableBlockIcon();
		TimeScaleManager.Instance.StartAlternateTimeScale(slowMotionDurationOnDeath, slowMotionTimeScaleOnDeath, false, false);
	}

	public override void RegisterAttackHit()
	{
		base.RegisterAttackHit();

		// Grants XP only while a statistic try is active and the current strike counter beats the
		// count it has recorded; the XP granted is what TriggerStatistic returns.
		if (StatisticsManager.Instance.NewStatisticTry != null && strikeCounterValue > StatisticsManager.Instance.NewStatisticTry.StrikeCounterStatistic.Count)
		{
			GainXp(StatisticsManager.Instance.TriggerStatistic(StatisticsManager.StatisticTriggerType.StrikeCounter));
		}
	}
	
	/// <summary>
	/// Hostility is decided by the Enemy tag alone.
	/// </summary>
	public override bool IsCharacterHostile(CharacterComponent characterToCheck)
	{
		return characterToCheck != null && characterToCheck.tag == "Enemy";
	}

	public void InitializeXp(float xpInitialValue)
	{
		if (!xpInitialized)
		{
			this.xp = xpInitialValue;
			xpInitialized = true;
		}
	}

	public void GainXp(float amount)
	{
		// Example: an amount of 50 with a multiplier of 1.5 adds 75.
		float realXpGained = xpGainMultiplier * amount;
		xp += realXpGained;
        
		if( OnPlayerXpChange != null )
			OnPlayerXpChange(amount, realXpGained);
        
		// At most one upgrade is requested per call.
		if( ProgressionManager.Instance.PlayerCanUpgrade(this) )
		{
			ProgressionManager.Instance.UpgradePlayer( this );
		}
	}

	public float GetXp()
	{
		return xp;
	}
    
	public void InitializePlayerByLevel( int levelToInit )
	{
		InitializeLevel(levelToInit);
	}

	/// <summary>
	/// Increments level before raising OnPlayerLevelUp, so listeners receive the new level.
	/// </summary>
	public void UpLevel()
	{
		level++;
        
		if( OnPlayerLevelUp != null )
			OnPlayerLevelUp( level );

		AnalyticsManager.Instance.PlayerUpLevel();
	}

	/// <summary>
	/// True within 10 seconds of the last OnSlowMotionKillPlay.
	/// </summary>
	public bool HasPlayedSlowMotionKillRecently()
	{
		return Time.time - lastTimeSlowMotionKillPlayed < 10;
	}

	public bool HasLostConsiderableHealthForSlowMotionKill()
	{
		float damageTaken = combatSessionInitialHealth - GetHealth();

		// Example: TotalHealth 200 and a ratio of 0.25 require more than 50 health lost since the
		// combat session began.
		float thresholdDamage = damageRatioForSlowMotionKill * TotalHealth;

		return damageTaken > thresholdDamage;
	}

	public void OnSlowMotionKillPlay()
	{
		lastTimeSlowMotionKillPlayed = Time.time;
	}

	private void DamageTaken(GameObject attacker)
	{
		lastAttackerThatCausedDamage = attacker;

		if (!HasCurrentMeleeWeapon() && canAvoidDefenselessMelee)
		{
			// Locks onto the attacker when the player has no melee weapon and
			// canAvoidDefenselessMelee is set; GetComponent gives null when the attacker has no
			// CharacterComponent.
			SetLockTarget(attacker.GetComponent<CharacterComponent>());
		}
	}

	#endregion
}
