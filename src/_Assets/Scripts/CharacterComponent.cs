/*
 * Extends the base character with combat state shared between characters: lock-on targeting, parry
 * windows, hostility, hit and strike counters, Ki powers and skill-derived abilities. Every
 * enabled instance registers in a static list, and hostile searches scan that list to find nearby
 * enemies or pick the nearest lock target. An attacker tells its lock target when an attack starts
 * or stops. Its attack state drives the warning and parry icons, and the defender records which
 * attacker it is ready to parry. Before a hit resolves, DefineAttackResult stores a per-attacker
 * result and damage that the Get methods read back later. Skill levels are turned into flags and
 * values by ApplySkills, which runs on awake and again whenever a skill level is set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.SceneManagement;
using KiPowers;
using System;
using SmartObjects;

public class CharacterComponent : Character
{
    /// <summary>
    /// Read by GetLevel. InitializeLevel can overwrite it before progression setup runs.
    /// </summary>
    [SerializeField] [Header ("############### CharacterComponent ###############")] [Range (0, 30)] protected int level;
    /// <summary>
    /// Adjusted only through SetMon, AddMon and SubtractMon. None of these enforces a lower bound,
    /// so SubtractMon can take it below zero.
    /// </summary>
    [SerializeField] private int mon;
    [SerializeField] private bool canHitMultipleEnemies;
    /// <summary>
    /// The character this one is locked onto. SetLockTarget keeps it in step with the target's
    /// beingTargetBy and with combat mode.
    /// </summary>
    protected CharacterComponent lockTarget;
    [SerializeField] protected GameObject onTargetIndicator;
    public enum AttackState { NOT_ATTACKING, CAN_RECEIVE_PARRY, CAN_RECEIVE_PERFECT_PARRY, CONTINUE_ATTACK_WITH_COMBO, CANNOT_RECEIVE_PARRY };

    /// <summary>
    /// GameObject of the attacker this character may currently parry. CanParry compares against it,
    /// and clearing the parry resets it to null.
    /// </summary>
    private GameObject isReadyToParryAttackFrom;
    /// <summary>
    /// Set only together with isReadyToParryAttackFrom, and only when the parry was flagged
    /// perfect. Otherwise null.
    /// </summary>
    private GameObject isReadyToPerfectParryAttackFrom;
    /// <summary>
    /// Holds a single targeter. GotTargeted overwrites it when a new character locks on and sets it
    /// to null when any targeter releases.
    /// </summary>
    protected CharacterComponent beingTargetBy;
    public delegate void CombatModeChangeHandler(bool combatOn);
    public event CombatModeChangeHandler OnCombatModeChange;
    public System.Action OnDeathAction;
    public System.Action OnLostGuided;
    public System.Action OnEndedGuide;
    public bool IsPartOfASimultaneousAttack { get { return isPartOfASimultaneousAttack; } set { isPartOfASimultaneousAttack = value; } }
    public int PowerPoints { get; set; }
    public int SkillPoints { get; set; }
    public delegate void LockTargetChangeHandler(GameObject newLockTarget);
    public event LockTargetChangeHandler OnLockTargetChange;
    private bool inCombatMode;
    public bool InCombatMode { get { return inCombatMode; } }
    private float capsuleRadius;
    private bool isPlayer;
    public bool IsPlayer { get { return isPlayer; } }
    protected const float WARNING_OFFSET = 1.9f;
    /// <summary>
    /// Seconds allowed between hits for RegisterAttackHit to count them as one combo.
    /// </summary>
    private const float INTERVAL_TIME_TO_BE_COMBO = 1.25f;
    public const int MAX_HITS_COMBO = 3;
    /// <summary>
    /// Static registry of enabled characters, filled in OnEnable and emptied in OnDisable. It is
    /// null whenever no character is enabled, so readers check for null first.
    /// </summary>
    public static List<CharacterComponent> allCharacterComponents;
    [SerializeField] protected Transform headPivot;
    public int ComboHitsCounter { get { return comboHitsCounter; } }
    [SerializeField]protected Transform chestFrontPivot;
    public CharacterComponent LockTarget { get { return lockTarget; } }
    public Transform HeadPivot { get { return headPivot; } }
    public Transform ChestFrontPivot { get { return chestFrontPivot; } }
    public AbstractCharacterController CharacterController { get { return characterController; } }


    /// <summary>
    /// Square of maxDistanceToKeepLockTarget, computed once in InitializeOnAwake. Changing the
    /// serialized distance later does not update it.
    /// </summary>
    protected float sqrMaxDistanceToKeepLockTarget;

    [SerializeField]
    [Header("Parry")]
    private Transform uiParryIconPivot;
    [SerializeField] private bool useUiParryIcon;
    private GameObject attackWarning; // the icon above the character signaling a imminent attack
    private GameObject stunSignal; // the icon above the character signaling that it was stunned
    /// <summary>
    /// Distance from the character's origin to the head pivot, measured once on awake. Half of it
    /// positions the parry icon pivot.
    /// </summary>
    private float headPivotHeight;
    private float halfHeadPivotHeight;
    private AttackState attackState;
    /// <summary>
    /// Starts at negative infinity, so IsOverParryNegativeEffect returns false until
    /// StartParryNegativeEffect is called.
    /// </summary>
    private float timeWhenGotParried;
    protected bool defensiveModeOn;

    [Header("Patrol")]
    [SerializeField] private PatrolRoute patrolRoute;
    [SerializeField] [Header("Route Guide")] private PatrolRoute routeToGuide;
    [SerializeField] private CharacterComponent characterWillBeGuided;
    [SerializeField] private float maxDistanceToGuide;
    public PatrolRoute PatrolRoute { get { return patrolRoute; } set { patrolRoute = value; } }
    public bool IsGuiding { get { return isGuiding; } set { isGuiding = value; } }
    public PatrolRoute RouteToGuide { get { return routeToGuide; } set { routeToGuide = value; } }
    public CharacterComponent CharacterWillBeGuided { get { return characterWillBeGuided; } set { characterWillBeGuided = value; } }
    public float MaxDistanceToGuide { get { return maxDistanceToGuide; } set { maxDistanceToGuide = value; } }

    [SerializeField] public float dodgeKiCostFactor = 1f;
    public bool DefensiveModeOn { get { return defensiveModeOn; } }

    [Header ("Ki Powers")] 
    [SerializeField] private KiPowers.MyKiPowerStruct[] myKiPowersSetup;
    /// <summary>
    /// Maps each Ki power id to its level. Built from myKiPowersSetup on awake, and InvokeKiPower
    /// reads it to get the level to cast at.
    /// </summary>
    private Dictionary<KiPowerBase.IdEnum, int> myKiPowersDictionary;
    public Dictionary<KiPowerBase.IdEnum, int> MyKiPowersDictionary { get {return myKiPowersDictionary;} set {myKiPowersDictionary = value;}}

    [SerializeField] [Header ("Skills(for player, this setup will be overwritten by persistence)")]
    private List<SkillData.IdEnum> unlockedSkillsIds;
    public List<SkillData.IdEnum> UnlockedSkillsIds { get { return unlockedSkillsIds; } set { unlockedSkillsIds = value; } }
    [Range (0, 2)] [SerializeField] private int deflectArrows;
    /// <summary>
    /// Each skill setter re-runs ApplySkills, so derived flags such as canBlockProjectile follow
    /// the new level straight away.
    /// </summary>
    public int DeflectArrows { get { return deflectArrows; } set { deflectArrows = value; ApplySkills (); } }
    [Range (0, 2)] [SerializeField] private int quickDraw;
    public int QuickDraw { get { return quickDraw; } set { quickDraw = value; ApplySkills (); } }
    [Range (0, 2)] [SerializeField] private int swimming;
    public int Swimming { get { return swimming; } set { swimming = value; ApplySkills (); } }
    [SerializeField] [Range (0, 2)] private int lightfooted;
    public int Lightfooted { get { return lightfooted; } set { lightfooted = value; ApplySkills (); } }
    [SerializeField] [Range (0, 2)] private int nimbleLegs;
    public int NimbleLegs { get { return nimbleLegs; } set { nimbleLegs = value; ApplySkills (); } }
    private float howMuchTimeCanSwim;
    public float HowMuchTimeCanSwim { get { return howMuchTimeCanSwim; } }
    protected bool canAvoidDefenselessMelee;
    protected bool canAvoidDefenselessProjectile;
    public bool CanAvoidDefenselessMelee { get { return canAvoidDefenselessMelee; } }
    public bool CanAvoidDefenselessProjectile { get { return canAvoidDefenselessProjectile; } }
    protected bool canBlockProjectile;
    public bool CanBlockProjectile { get { return canBlockProjectile; } }
    [SerializeField] private int skillPickLock;
    [SerializeField] private int skillStun;
    public bool CanHitMultipleEnemies { get { return canHitMultipleEnemies;} }
    public bool IsInCinematicMode { get; set;}
    /// <summary>
    /// Attackers that have announced an attack on this character through IsBeingAttackedNow and
    /// have not yet announced its end.
    /// </summary>
    protected List<CharacterComponent> attackersAttackingMeNow;
    /// <summary>
    /// Attack result stored per attacker by DefineAttackResult so it can be read back later through
    /// GetPreDefinedAttackedResult.
    /// </summary>
    protected Dictionary<CharacterComponent, CombatService.AttackResult> preDefinedAttackedResult;
    public CombatService.AttackResult GetPreDefinedAttackedResult(CharacterComponent attacker)
    {
        // A missing attacker is inserted with NONE, so the method never throws for an unknown key.
        // It does grow the dictionary as a side effect.
        if(!preDefinedAttackedResult.ContainsKey(attacker))
        {
            preDefinedAttackedResult.Add(attacker, CombatService.AttackResult.NONE);
        }
        
        return preDefinedAttackedResult[attacker];
    }

    protected Dictionary<CharacterComponent, float> preDefinedDamage;
    public float GetPreDefinedDamage(CharacterComponent attacker)
    {
        // Same lazy insertion as the result lookup. Unknown attackers read as zero damage.
        if(!preDefinedDamage.ContainsKey(attacker))
        {
            preDefinedDamage.Add(attacker, 0);
        }
        
        return preDefinedDamage[attacker];
    }


    private bool isOnStrikeDownMode;
    public bool IsOnStrikeDownMode { get{return isOnStrikeDownMode;} set{isOnStrikeDownMode = value;} }
    private int strikeDownModeKiThreshold;
    public int StrikeDownModeKiThreshold { get{return strikeDownModeKiThreshold;} set{strikeDownModeKiThreshold = value;} }
    
    private bool isOnAutomaticBlockMode;
    public bool IsOnAutomaticBlockMode { get{return isOnAutomaticBlockMode;} set{isOnAutomaticBlockMode = value;} }


    // Combat controllers
    protected float combatSessionInitialHealth;
    private float lastAttackHitTime;
    private int comboHitsCounter;
    /******************************COUNTER FOR STRIKE DOWN***************************************************/
    protected int strikeCounterValue;
    /// <summary>
    /// Seconds since the last counted hit. OnUpdate advances it, and once it passes 5 seconds the
    /// strike counter is reset and hidden.
    /// </summary>
    private float strikeCounterTime;
    private const float STRIKE_COUNTER_DECREASING_START_TIME = 5f;
    private float strikeCounterHighestCombo;
    private bool strikeCounterActive;
    /*********************************************************************************************************/

    private HealthCircleComponent kicircleComponent;
    public HealthCircleComponent KiCircleComponent { get { return kicircleComponent; } }
    private SmartObjectsInteractor smartObjectsInteractor;
    /// <summary>
    /// Per-character hostility flags set through SetHostile. Characters with no entry read as not
    /// hostile.
    /// </summary>
    private Dictionary<CharacterComponent, bool> hostileCharacters;

    private Armor armor;
    private EquipmentManager equipment;
    public EquipmentManager Equipment { get { return equipment; } set { equipment = value; } }
    private Backpack backpack;
    public Backpack Backpack { get { return backpack; } set { backpack = value; } }
    [SerializeField] private bool isGuiding;


    private bool canDetectEnemyOnCinematic;
    public bool CanDetectEnemyOnCinematic { get { return canDetectEnemyOnCinematic; } set { canDetectEnemyOnCinematic = value; } }
    private bool canEngageInCombatOnCinematic;
    public bool CanEngageInCombatOnCinematic { get { return canEngageInCombatOnCinematic; } set { canEngageInCombatOnCinematic = value; } }
    private bool parryAllAttacksOnCinematic;
    public bool ParryAllAttacksOnCinematic { get { return parryAllAttacksOnCinematic; } set { parryAllAttacksOnCinematic = value; } }

    private GameObject defensiveSignal;

    /// <summary>
    /// Turning the icon off also removes any warning and parry icon already shown.
    /// </summary>
    public bool UseUiParryIcon { get { return useUiParryIcon; } set { useUiParryIcon = value; if(!useUiParryIcon) { ClearAttackSignalAndParryUi(); } } }
    public Transform UiParryIconPivot
    {
        get
        {
            // The pivot is moved to half the head height above the character on each read, so
            // callers get a current position.
            SetParryUiPivotPosition();
            return uiParryIconPivot;
        }
    }

    [SerializeField] [Header ("Others")] private bool spillBlood = true;
    public bool SpillBlood { get { return spillBlood; } }

    public float getBaseAttackRange()
    {
        return baseAttackRange;
    }

    private bool levelInitialized;
    [SerializeField] private float baseAttackRange = 0.9f;
    [SerializeField] private float maxDistanceToKeepLockTarget = 12;
    [SerializeField] private float maxTimeOverParryNegativeEffect = 3f;


    private bool alreadySeenByEnemy;
    public bool AlreadySeenByEnemy { get { return alreadySeenByEnemy; } set { alreadySeenByEnemy = value; } }
    private bool alreadyUsedDodge;
    public bool AlreadyUsedDodge { get { return alreadyUsedDodge; } set { alreadyUsedDodge = value; } }
    private bool alreadyAttackedWithMeleeWeapon;
    public bool AlreadyAttackedWithMeleeWeapon { get { return alreadyAttackedWithMeleeWeapon; } set { alreadyAttackedWithMeleeWeapon = value; } }
    private bool alreadyAttackedWithRangedWeapon;
    public bool AlreadyAttackedWithRangedWeapon { get { return alreadyAttackedWithRangedWeapon; } set { alreadyAttackedWithRangedWeapon = value; } }
    private bool alreadyAttackedWithNoBladeMeleeWeapon;
    public bool AlreadyAttackedWithNoBladeMeleeWeapon { get { return alreadyAttackedWithNoBladeMeleeWeapon; } set { alreadyAttackedWithNoBladeMeleeWeapon = value; } }
    private bool alreadyAttackedWithNoBluntMeleeWeapon;
    public bool AlreadyAttackedWithNoBluntMeleeWeapon { get { return alreadyAttackedWithNoBluntMeleeWeapon; } set { alreadyAttackedWithNoBluntMeleeWeapon = value; } }
    private bool alreadyAttackedWithNoPoleMeleeWeapon;
    public bool AlreadyAttackedWithNoPoleMeleeWeapon { get { return alreadyAttackedWithNoPoleMeleeWeapon; } set { alreadyAttackedWithNoPoleMeleeWeapon = value; } }
    public int SkillPickLock { get { return skillPickLock; } set { skillPickLock = value; } }
    public int SkillStun { get { return skillStun; } set { skillStun = value; } }
    

    private bool isPartOfASimultaneousAttack;
    /// <summary>
    /// Percentage of total Ki. Example: TotalKi 200, a controller DodgeKiCost of 10 and the default
    /// factor of 1 give 200 × 0.1 × 1 = 20 Ki.
    /// </summary>
    public float DodgeKiCost { get{ return TotalKi * (CombatAnimationController.Instance.DodgeKiCost / 100f) * dodgeKiCostFactor; } }

    protected override void InitializeOnAwake()
    {
        base.InitializeOnAwake();
        smartObjectsInteractor = GetComponent<SmartObjectsInteractor>();
        IsInCinematicMode = false;
        hostileCharacters = new Dictionary<CharacterComponent, bool>();
        preDefinedAttackedResult = new Dictionary<CharacterComponent, CombatService.AttackResult>();
        preDefinedDamage = new Dictionary<CharacterComponent, float>();
        attackersAttackingMeNow = new List<CharacterComponent>();
        beingTargetBy = null;
        inCombatMode = false;
        // Player status is fixed here from the tag. Changing the tag afterwards does not update
        // it.
        isPlayer = gameObject.tag == "Player";

        attackWarning = null;
        // Missing pivots are filled in before anything reads them. The head pivot falls back to
        // the root and the chest pivot to the head, so later code can use them without null
        // checks.
        if (uiParryIconPivot == null)
        {
            uiParryIconPivot = new GameObject("uiParryIconPivot").transform;
            uiParryIconPivot.transform.parent = this.transform;
            uiParryIconPivot.localPosition = Vector3.zero;
        }
        if (headPivot == null)
        {
            Debug.LogWarning("[CharacterComponent] headPivot not assigned for " + this.name + ", please assign it on its inspector.", this);
            headPivot = this.transform;
        }
        if (chestFrontPivot == null)
        {
            Debug.LogWarning("[CharacterComponent] chestFrontPivot not assigned for " + this.name + ", please assign it on its inspector.", this);
            chestFrontPivot = headPivot;
        }
        // Must come after the head pivot fallback. When the pivot is the root itself, the height
        // is 0 and the parry icon sits at the character's origin.
        headPivotHeight = (headPivot.transform.position - this.transform.position).magnitude;
        halfHeadPivotHeight = headPivotHeight / 2f;
        attackState = AttackState.NOT_ATTACKING;
        timeWhenGotParried = float.NegativeInfinity;
        isReadyToParryAttackFrom = null;
        isReadyToPerfectParryAttackFrom = null;
        lastAttackHitTime = float.NegativeInfinity;
        comboHitsCounter = 0;

        myKiPowersDictionary = new Dictionary<KiPowerBase.IdEnum, int>();
        // Dictionary.Add throws on a repeated id, so each power may appear only once in the setup
        // array.
        Array.ForEach(myKiPowersSetup, (KiPowers.MyKiPowerStruct element) => {myKiPowersDictionary.Add(element.id, element.level);});

        // Runs on awake so skill-derived flags are ready before Start. The move-speed part is
        // skipped while characterController is still null.
        ApplySkills();
        
        sqrMaxDistanceToKeepLockTarget = maxDistanceToKeepLockTarget * maxDistanceToKeepLockTarget;
        defensiveModeOn = false;
        kicircleComponent = GetComponentInChildren<HealthCircleComponent>();
        equipment = GetComponent<EquipmentManager>();
        backpack = GetComponent<Backpack>();

        isPartOfASimultaneousAttack = false;
    }

    protected override void InitializeOnStart()
    {
        base.InitializeOnStart();
        // Non-player characters start each scene with full health and Ki, except in duel mode. The
        // player's values are left as they are.
        if (gameObject.tag != "Player" && GameState.state != GameState.STATE.DuelMode)
        {
            SetHealth(TotalHealth);
            SetKi(TotalKi);
        }
        CapsuleCollider capsule = GetComponent<CapsuleCollider>();
        if (capsule != null)
        {
            capsuleRadius = capsule.radius;
        }
        else
        {
            // Fallback radius used by ThereIsFreeWalkSpaceTo when the object has no capsule
            // collider.
            capsuleRadius = 0.5f;
            Debug.LogWarning("[CharacterComponent] There is no Capsule Collider on enemy " + name, this);
        }
    }
    protected override void BeingDestroyed()
    {
        base.BeingDestroyed();
    }

    void OnEnable()
    {
        if (allCharacterComponents == null)
        {
            allCharacterComponents = new List<CharacterComponent>();
        }
        allCharacterComponents.Add(this);
    }
    void OnDisable()
    {
        if (allCharacterComponents != null)
        {
            allCharacterComponents.Remove(this);
            // The list is dropped when empty, and OnEnable creates a new one for the next
            // character.
            if (allCharacterComponents.Count == 0)
            {
                allCharacterComponents = null;
            }
        }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        // Strike counter decay. Each hit sets the timer back to 0, and after 5 seconds without a
        // hit the counter goes back to zero.
        if(strikeCounterActive)
        {
            strikeCounterTime += Time.deltaTime;
            if(strikeCounterTime > STRIKE_COUNTER_DECREASING_START_TIME)
            {
                strikeCounterValue = 0;
                strikeCounterActive = false;
                HudManager.Instance.HideStrikeCounter();
            }
        }
    }

    public void InitializeLevel(int level)
    {
        // levelInitialized is checked here but never set in this class, so each call applies the
        // level and runs progression setup.
        if (!levelInitialized)
        {
            this.level = level;
            ProgressionManager.Instance.SetupCharacterByLevel(this);
        }
    }

    public int GetLevel()
    {
        return level;
    }

    public virtual void SetMon(int quantity)
    {
        this.mon = quantity;
    }

    public virtual void AddMon(int quantity)
    {
        this.mon += quantity;
    }

    public virtual void SubtractMon(int quantity)
    {
        this.mon -= quantity;
    }

    public int GetMon()
    {
        return mon;
    }

    public Vector3 GetVisionPosition()
    {
        return this.transform.position + (this.transform.up * getHeight());
    }

    protected virtual void ChangeCombatMode(bool combatOn)
    {
        // Acts only on an actual change, so listeners are not called twice for the same state.
        // Entering combat records health at that moment as the session's starting health.
        if (inCombatMode != combatOn)
        {
            inCombatMode = combatOn;
            if (OnCombatModeChange != null)
            {
                OnCombatModeChange(combatOn);
            }
            if (inCombatMode)
            {
                combatSessionInitialHealth = GetHealth();
            }
        }
    }

    public void SetLockTarget(CharacterComponent lockTargetParameter)
    {
        // Order matters. The old target is released before the new one is told, then combat mode
        // follows whether any target remains, and listeners get the new GameObject or null.
        if (lockTargetParameter != lockTarget)
        {
            if (lockTarget != null)
            {
                lockTarget.GotTargeted(this, false);
            }
            lockTarget = lockTargetParameter;
            if (lockTarget != null)
            {
                lockTarget.GotTargeted(this, true);
            }
            ChangeCombatMode(lockTarget != null);
            if (OnLockTargetChange != null)
            {
                GameObject lockTargetGameObject = lockTarget != null ? lockTarget.gameObject : null;
                OnLockTargetChange(lockTargetGameObject);
            }
        }
    }

    public bool HasLockTargetOf(CharacterComponent lockTargetParameter)
    {
        // Returns false for null even when no target is set, so a null argument never counts as a
        // match.
        return lockTargetParameter != null && lockTargetParameter == lockTarget;
    }

    public virtual bool IsBeingTargeted()
    {
        return beingTargetBy != null;
    }

    public void InformEnemyOfImminentAttack(bool isAttackingNow)
    {
        if (lockTarget != null)
        {
            // Does nothing without a lock target, so attacks on characters that were not locked on
            // are never announced to them.
            lockTarget.IsBeingAttackedNow(this, isAttackingNow);
        }
    }

    public void SetParryTo(CharacterComponent attacker, bool isPerfectParry)
    {
        if (attacker != null)
        {
            // A parry is accepted only while the attacker's state is CAN_RECEIVE_PARRY or
            // CAN_RECEIVE_PERFECT_PARRY. Other states only log a warning.
            if (attacker.CanReceiveAnyParryFromAttack())
            {
                // The defender needs at least as much Ki as the damage a PARRY result would deal.
                // Otherwise a "Defense failed!" floating text is shown and no parry is recorded.
                if (this.GetKi() >= CombatAnimationController.Instance.DefineCombatDamage(attacker, this, CombatService.AttackResult.PARRY))
                {
                    isReadyToParryAttackFrom = attacker.gameObject;
                    isReadyToPerfectParryAttackFrom = isPerfectParry ? attacker.gameObject : null;
                    attacker.SetParryUiToConfirmed();
                    // The parry animation plays only if this attacker is currently announced as
                    // attacking; the readiness is stored either way.
                    if (attackersAttackingMeNow.Contains(attacker))
                    {
                        characterController.PlayParryAnimation();
                    }
                }
                else
                {
                    HudManager.Instance.CreateFloatingText(base.gameObject, "Defense failed!", Color.red, HudManager.FloatingTextType.Parry);
                }
            }
            else
            {
                Debug.LogWarning("[CharacterComponent] SetParryTo function called with " + attacker.name + " as attacker, but " + attacker.name + " is not set to receive parry!", this);
            }
        }
        else
        {
            // A null attacker clears both parry slots. IsBeingAttackedNow uses this when the
            // parried attacker stops.
            isReadyToParryAttackFrom = null;
            isReadyToPerfectParryAttackFrom = null;
        }
    }

    public bool CanPerfectParry(GameObject attacker)
    {
        return attacker != null && isReadyToPerfectParryAttackFrom == attacker;
    }

    public bool CanParry(GameObject attacker)
    {
        return attacker != null && isReadyToParryAttackFrom == attacker;
    }

    protected virtual void GotTargeted(CharacterComponent theOneWhoTargets, bool gotTargetedOn)
    {
        // Any call with false clears the targeter, whichever character it currently holds.
        if (gotTargetedOn && theOneWhoTargets != null)
        {
            beingTargetBy = theOneWhoTargets;
        }
        else
        {
            beingTargetBy = null;
        }
    }

    protected virtual void IsBeingAttackedNow(CharacterComponent attacker, bool isBeingAttackedNow)
    {
        if (isBeingAttackedNow)
        {
            // The Contains check keeps each attacker at most once, so one stop notification
            // removes it completely.
            if (!attackersAttackingMeNow.Contains(attacker))
            {
                attackersAttackingMeNow.Add(attacker);
            }
        }
        else
        {
            attackersAttackingMeNow.Remove(attacker);
            // When the attacker this character was ready to parry ends its attack, the readiness
            // is dropped so it cannot be applied to a later attack.
            if (attacker.gameObject == isReadyToParryAttackFrom)
            {
                SetParryTo(null, false);
            }
        }
    }

    public void StartParryNegativeEffect()
    {
        timeWhenGotParried = Time.time;
    }

    public bool IsOverParryNegativeEffect()
    {
        // Example: with a 3 second limit and a parry at t = 10, this returns true until t = 13.
        float timeElapsedSinceGotParried = Time.time - timeWhenGotParried;
        return (timeElapsedSinceGotParried) < maxTimeOverParryNegativeEffect;
    }

    /// <summary>
    /// Takes a squared radius. Hostility is checked from the other character's side, through its
    /// IsCharacterHostile(this). Only a height gap under 1.5 units counts as the same level. Dead
    /// characters and characterException are skipped, and the first match ends the loop.
    /// </summary>
    protected bool HasHostileCharacterWithinRadius(float sqrRadius, bool needsToBeOnSamePlane, CharacterComponent characterException)
    {
        bool result = false;
        if (allCharacterComponents != null)
        {
            for (int i = 0; i < allCharacterComponents.Count; i++)
            {
                if (allCharacterComponents[i] != null)
                {
                    if (allCharacterComponents[i] != this && allCharacterComponents[i] != characterException && !allCharacterComponents[i].IsDead() && allCharacterComponents[i].IsCharacterHostile(this))
                    {
                        bool isOnTheSameLevel;
                        if (needsToBeOnSamePlane)
                        {
                            float heightDiff = Mathf.Abs(this.transform.position.y - allCharacterComponents[i].transform.position.y);
                            isOnTheSameLevel = heightDiff < 1.5f;
                        }
                        else
                        {
                            isOnTheSameLevel = true;
                        }
                        if (isOnTheSameLevel)
                        {
                            float sqrDistance = (this.transform.position - allCharacterComponents[i].transform.position).sqrMagnitude;
                            if (sqrDistance < sqrRadius)
                            {
                                result = true;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // A null entry is logged and skipped rather than stopping the search.
                    Debug.LogError("[CharacterComponent] There is a null element on allCharacterComponents list.", this);
                }
            }
        }
        return result;
    }

    protected CharacterComponent FindNearestHostileCharacter(bool needsToBeOnSamePlane)
    {
        CharacterComponent nearestCharacter = null;
        if (allCharacterComponents != null)
        {
            // The search starts at the lock-keep distance, so characters beyond it are never
            // chosen. With the default 12 only those closer than 12 units, squared distance below
            // 144, qualify. On equal distances the earlier list entry wins.
            float sqrNearestDistance = sqrMaxDistanceToKeepLockTarget;
            for (int i = 0; i < allCharacterComponents.Count; i++)
            {
                if (allCharacterComponents[i] != null)
                {
                    if (allCharacterComponents[i] != this && !allCharacterComponents[i].IsDead() && allCharacterComponents[i].IsCharacterHostile(this))
                    {
                        bool isOnTheSameLevel;
                        if (needsToBeOnSamePlane)
                        {
                            float heightDiff = Mathf.Abs(this.transform.position.y - allCharacterComponents[i].transform.position.y);
                            // This search allows a 2 unit height gap, wider than the 1.5 used by
                            // HasHostileCharacterWithinRadius.
                            isOnTheSameLevel = heightDiff < 2f;
                        }
                        else
                        {
                            isOnTheSameLevel = true;
                        }
                        if (isOnTheSameLevel)
                        {
                            float sqrDistance = (this.transform.position - allCharacterComponents[i].transform.position).sqrMagnitude;
                            if (sqrDistance < sqrNearestDistance)
                            {
                                nearestCharacter = allCharacterComponents[i];
                                sqrNearestDistance = sqrDistance;
                            }
                        }
                    }
                }
                else
                {
                    Debug.LogError("[CharacterComponent] There is a null element on allCharacterComponents list.", this);
                }
            }
        }
        return nearestCharacter;
    }

    public bool SetNearestLockTarget()
    {
        // Passing null to SetLockTarget when no one is found also releases any current target and
        // leaves combat mode.
        CharacterComponent nearestCharacter = FindNearestHostileCharacter(true);
        SetLockTarget(nearestCharacter);
        return nearestCharacter != null;
    }

    public bool HasLockTarget()
    {
        return lockTarget != null;
    }

    public virtual void OnPlayerIdentification(GameObject enemyGameObject)
    {
        Debug.LogWarning("[CharacterComponent] This OnSeeEnemy is not implemented. Need to call an override version.", this);
    }

    // raycasts validations
    /******************************************************************************************************/
    public bool ThereIsFreeWalkSpaceTo(Vector3 targetPosition, int layers, bool debugLog = false)
    {
        Vector3 direction = targetPosition - transform.position;
        // The capsule runs from one unit above the origin up to the character's height. It uses
        // 1.1 times the collider radius and sweeps the full distance to the target, so any hit on
        // the given layers blocks the path.
        Vector3 footPosition = transform.position + transform.up;
        Vector3 headPosition = transform.position + (transform.up * getHeight());
        RaycastHit hit;
        bool result = !Physics.CapsuleCast(headPosition, footPosition, capsuleRadius * 1.1f, direction, out hit, direction.magnitude, layers);
        if (debugLog && hit.collider != null)
        {
            Debug.Log(transform.name + " Capsule Cast collided on " + hit.collider);
        }
        return result;
    }

    public bool ThereIsALineOfSightTo(Vector3 targetPosition)
    {
        // Characters are included in the blocking layers, so another character between the eyes
        // and the target also breaks line of sight.
        bool result = !Physics.Linecast(GetVisionPosition(), targetPosition, (BushidoCollision.BlockSightLayers | BushidoCollision.AllCharactersLayer));
        return result;
    }
    /******************************************************************************************************/
    public virtual void StartDefense()
    {
        Debug.LogWarning("[CharacterComponent] Function StartDefense not implmented on this level of class.", this);
    }

    public virtual void FinishDefense()
    {
        Debug.LogWarning("[CharacterComponent] Function FinishDefense not implmented on this level of class.", this);
    }
    public void DefineAttackResult(CharacterComponent attacker, bool isProjectile, float projectileDamage = 0f)
    {
        // Keys are added before anything else so the indexers below can assign without throwing.
        if(!preDefinedAttackedResult.ContainsKey(attacker))
        {
            preDefinedAttackedResult.Add(attacker, CombatService.AttackResult.NONE);
        }
        if(!preDefinedDamage.ContainsKey(attacker))
        {
            preDefinedDamage.Add(attacker, 0f);
        }
        
        CombatService combatService = CombatService.Instance;
        CombatService.AttackResult result;
        // The cinematic flag forces a PARRY result and skips CombatService.
        if(parryAllAttacksOnCinematic)
        {
            result = CombatService.AttackResult.PARRY;
        }
        else
        {
            result = combatService.DefineAttackResult(attacker, this, isProjectile);
        }
        preDefinedAttackedResult[attacker] = result;

        float finalDamage;
        if(isProjectile)
        {
            finalDamage = projectileDamage;
        }
        else
        {
            finalDamage = attacker.GetCurrentMeleeWeaponDamage(result);
        }

        // Only player attacks get real predicted damage. For any other attacker the stored damage
        // is 0.
        if (attacker.IsPlayer)
        {
            // Strike-down mode compares this character's health with the attacker's threshold.
            // Below it, the damage is infinite, which guarantees the kill check below passes.
            if (attacker.IsOnStrikeDownMode && GetHealth() < attacker.StrikeDownModeKiThreshold)
            {
                preDefinedDamage[attacker] = float.PositiveInfinity;
            }
            else
            {
                preDefinedDamage[attacker] = combatService.CalculateFinalDamageAppliedAttackResult(attacker, this, preDefinedAttackedResult[attacker], finalDamage);
            }
            // The slow-motion kill is considered only when the predicted damage would take health
            // below zero. It also needs the player not targeted by several enemies and having lost
            // enough health, plus a weapon that can reach this character (or a projectile), and no
            // other hostile within squared distance 110 (about 10.5 units).
            if(GetHealth() - preDefinedDamage[attacker] < 0)
            {
                PlayerComponent castedAttacker = (PlayerComponent)attacker;
                if(castedAttacker != null)
                {
                    if(!castedAttacker.IsBeingTargetedByMultiple() && castedAttacker.HasLostConsiderableHealthForSlowMotionKill())
                    {
                        WeaponBase weapon = attacker.GetCurrentMeleeWeapon();
                        if(isProjectile || weapon != null)
                        {
                            if(isProjectile || weapon.CanHit(this.transform))
                            {
                                bool hasHostileCharacterNear = castedAttacker.HasHostileCharacterWithinRadius(110f, false, this);
                                if(!hasHostileCharacterNear)
                                {
                                    // The first time-scale argument is 2 when the victim has a
                                    // lock target and 0.4 otherwise.
                                    float randomChance = this.HasLockTarget() ? 2f : 0.4f;
                                    TimeScaleManager.Instance.StartAlternateTimeScale(randomChance, 0.15f, true, false);
                                    castedAttacker.OnSlowMotionKillPlay();
                                }
                            }
                        }
                        else
                        {
                            Debug.LogError("[CharacterComponent] On DefineAttackResult but attacker has no weapon!", this);
                        }
                    }
                }
                else
                {
                    Debug.LogError("[CharacterComponent] Attacker set as player but can't cast PlayerComponent from it.", this);
                }
            }
        }
        else
        {
            preDefinedDamage[attacker] = 0;
        }
    }

    public void ChangeAttackState(AttackState newAttackState)
    {
        // Repeating the current state does nothing, so icons are never created twice in a row.
        if (newAttackState != this.attackState)
        {
            if (newAttackState == AttackState.CAN_RECEIVE_PARRY)
            {
                // Only non-player characters show warning and parry icons. The player's attack
                // state changes without any UI.
                if (!IsPlayer)
                {
                    CreateAttackSignalUI();
                    CreateParrySignalUI();
                }
            }
            else if (newAttackState == AttackState.CAN_RECEIVE_PERFECT_PARRY)
            {
                if (!IsPlayer)
                {
                    ChangeParryUiState(true);
                }
            }
            else if (newAttackState == AttackState.CANNOT_RECEIVE_PARRY)
            {
                if (!IsPlayer)
                {
                    CreateAttackSignalUI();
                }
            }
            else if (this.attackState == AttackState.CAN_RECEIVE_PARRY || this.attackState == AttackState.CAN_RECEIVE_PERFECT_PARRY || this.attackState == AttackState.CANNOT_RECEIVE_PARRY)
            {
                if (!IsPlayer)
                {
                    ClearAttackSignalAndParryUi();
                }
            }
            this.attackState = newAttackState;

        }
    }

    public AttackState GetAttackState()
    {
        return this.attackState;
    }

    public bool CanReceiveAnyParryFromAttack()
    {
        return attackState == AttackState.CAN_RECEIVE_PARRY || attackState == AttackState.CAN_RECEIVE_PERFECT_PARRY;
    }

    public bool CanReceivePerfectParry()
    {
        return attackState == AttackState.CAN_RECEIVE_PERFECT_PARRY;
    }

    public bool IsSetToAnAttackState()
    {
        return !(attackState == AttackState.NOT_ATTACKING);
    }

    private void CreateAttackSignalUI() // attack warning indicator
    {

        // Only one warning exists at a time. The special-attack signal takes precedence over the
        // simultaneous-attack signal, which takes precedence over the normal one.
        if (attackWarning == null)
        {
            Vector3 position = headPivot.position;
            attackWarning = ParticlesController.Instance.CreateParticle(ParticlesController.ParticleType.ATTACK_WARNING, false, position);
            // Parented to the head pivot so the warning follows the character's head.
            attackWarning.transform.parent = headPivot;

            SwitchParrySignalVisual switchScript = attackWarning.GetComponent<SwitchParrySignalVisual>();
            if(characterController is CharacterBaseController && (characterController as CharacterBaseController).HasSpecialAttackSet)
            {
                switchScript.SetSpecialSignal();
            }
            else
            {
                if(isPartOfASimultaneousAttack)
                {
                    switchScript.SetSimultaneousSignal();
                }
                else
                {
                    switchScript.SetNormalSignal();
                }
            }
        }
    }

    private void CreateParrySignalUI() // parry button indicator
    {
        if (useUiParryIcon)
        {
            SetParryUiPivotPosition();
            HudManager.Instance.CreateParryIcon(base.gameObject, uiParryIconPivot, true);
        }
    }

    private void SetParryUiPivotPosition()
    {
        if (uiParryIconPivot != null)
        {
            Vector3 position = transform.position + Vector3.up * halfHeadPivotHeight;
            uiParryIconPivot.transform.position = position;
        }
    }

    private void ChangeParryUiState(bool toPerfect)
    {
        // The icon is switched to perfect only while an attack warning exists, meaning
        // CAN_RECEIVE_PARRY was entered first.
        if (attackWarning != null)
        {
            if (toPerfect)
            {
                if(useUiParryIcon)
                {
                    HudManager.Instance.ChangeParryIconToPerfect(base.gameObject);
                }
            }
        }
    }

    private void SetParryUiToConfirmed()
    {
        if (useUiParryIcon)
        {
            HudManager.Instance.ConfirmParryIcon(base.gameObject);
        }
    }

    private void ClearAttackSignalAndParryUi()
    {
        if (attackWarning != null)
        {
            UnityEngine.Object.Destroy(attackWarning);
            attackWarning = null;
        }
        // The parry icon removal is requested even when no warning existed.
        HudManager.Instance.DestroyParryIconOf(base.gameObject);
    }

    public void CreateStunSignalUi()
    {
        if (stunSignal == null)
        {
            // Only one stun icon exists at a time. It is snapped onto the head pivot at zero local
            // offset.
            stunSignal = ParticlesController.Instance.CreateParticle(ParticlesController.ParticleType.STUN_SIGNAL, false);
            stunSignal.transform.parent = headPivot;
            stunSignal.transform.localPosition = Vector3.zero;
        }
    }

    public void CleanStunSignalUi()
    {
        if (stunSignal != null)
        {
            UnityEngine.Object.Destroy(stunSignal);
            stunSignal = null;
        }
    }

    public void CreateDefensiveUi()
    {
        if (defensiveSignal == null)
        {
            Vector3 position = headPivot.position;
            defensiveSignal = ParticlesController.Instance.CreateParticle(ParticlesController.ParticleType.DEFENSIVE_SIGNAL, false, position);
            defensiveSignal.transform.parent = headPivot;
        }
    }

    public void ClearDefensiveUi()
    {
        if (defensiveSignal != null)
        {
            UnityEngine.Object.Destroy(defensiveSignal);
            defensiveSignal = null;
        }
    }

    protected override void OnDeath()
    {
        base.OnDeath();
        // Death clears targeting in both directions, resets the attack state (which removes icons)
        // and clears the controller's attack state. Only then are OnDeathAction listeners called.
        GotTargeted(beingTargetBy, false);
        ChangeAttackState(AttackState.NOT_ATTACKING);
        characterController.ClearAttackState();
        SetLockTarget(null);
        if(OnDeathAction != null)
        {
            OnDeathAction();
        }
    }

    public virtual void RegisterAttackHit()
    {
        // Only the player keeps a strike counter. Each hit raises it and restarts its 5 second
        // decay.
        if(isPlayer)
        {
            strikeCounterValue++;
            if(strikeCounterActive)
            {
                strikeCounterTime = 0f;
                HudManager.Instance.ShowStrikeCounter(strikeCounterValue);
                HudManager.Instance.ShowStrikeCounterText(strikeCounterValue);
            }
            else
            {
                strikeCounterActive = true;
                strikeCounterTime = 0f;
                HudManager.Instance.ShowStrikeCounter(strikeCounterValue);
                HudManager.Instance.ShowStrikeCounterText(strikeCounterValue);
            }
        }

        float intervalTimeBetweenHits = Time.time - lastAttackHitTime;

        // Example: hits at t = 0, 1, 2 and 3 give combo counts 1, 2, 3, 1. A gap of 1.25 seconds
        // or more starts over at 1. The first hit is always 1 because the last-hit time starts at
        // negative infinity.
        if (intervalTimeBetweenHits < INTERVAL_TIME_TO_BE_COMBO)
        {
            comboHitsCounter++;
            if (comboHitsCounter > 3)
            {
                comboHitsCounter = 1;
            }
        }
        else
        {
            comboHitsCounter = 1;
        }
        lastAttackHitTime = Time.time;
    }

    public void ClearHitsCounter()
    {
        comboHitsCounter = 0;
    }

    public void ClearStrikeCounter()
    {
        if(isPlayer)
        {
            if(strikeCounterActive)
            {
                strikeCounterValue = 0;
                strikeCounterTime = 0f;
                strikeCounterActive = false;
                HudManager.Instance.HideStrikeCounter();
            }
        }
    }

    public bool IsInteractingWithSmartObject()
    {
        return GetSmartObjectIfInteracting() != null;
    }

    public SmartObject GetSmartObjectIfInteracting()
    {
        if (smartObjectsInteractor != null)
        {
            if (smartObjectsInteractor.LastSmartObjectInteracted != null)
            {
                // Returns the last smart object only while it still reports interacting. A
                // finished interaction yields null.
                return (smartObjectsInteractor.LastSmartObjectInteracted.IsInteracting()) ? smartObjectsInteractor.LastSmartObjectInteracted : null;
            }
            else
            {
                return null;
            }
        }
        else
        {
            return null;
        }
    }

    public bool IsCloseToLastInteraction(float sqrDistanceToConsiderClose)
    {
        // Assumes a SmartObjectsInteractor was found on this object during awake.
        return smartObjectsInteractor.IsCloseToLastInteraction(sqrDistanceToConsiderClose);
    }

    public void SetHostile(CharacterComponent character, bool isHostile)
    {
        // Adds a new entry or overwrites an existing one, so repeated calls keep only the latest
        // flag.
        if (!hostileCharacters.ContainsKey(character))
        {
            hostileCharacters.Add(character, isHostile);
        }
        else
        {
            hostileCharacters[character] = isHostile;
        }
    }

    public virtual bool IsCharacterHostile(CharacterComponent characterToCheck)
    {
        bool isHostile;
        // TryGetValue leaves false for unknown characters, which makes them non-hostile by
        // default.
        hostileCharacters.TryGetValue(characterToCheck, out isHostile);
        return isHostile;
    }

    public virtual bool IsAwareOfAnEnemy()
    {
        return false;
    }

    public bool HasArmor()
    {
        return armor != null;
    }

    public void SetArmor(Armor armor)
    {
        this.armor = armor;
    }

    public Armor GetArmor()
    {
        return this.armor;
    }



    // KI POWERS


    public void InvokeKiPower(KiPowerBase.IdEnum id)
    {
        if(HasKiPower(id))
        {
            int kiPowerLevel = myKiPowersDictionary[id];
            // The cost is a percentage of total Ki at the power's level. Example: TotalKi 150 and
            // a cost of 20 give 30 Ki. Current Ki must be strictly greater than the cost, so
            // exactly 30 is not enough.
            float kiCost = (TotalKi * KiPowersManager.Instance.GetKiCost(id, kiPowerLevel))/100f;
            if(GetKi() > kiCost)
            {
                SubtractKi(kiCost);
                StartCoroutine(CoroutineInvokeKiPower(id, kiPowerLevel));
            }
            else
            {
                if(IsPlayer)
                {
                    NotifyManager.Instance.ShowSimplePushNotification("Not enough Ki!", UISimplePushNotification.SimpleNotificationStartPosition.Left);
                }
            }
        }
    }

    private IEnumerator CoroutineInvokeKiPower(KiPowerBase.IdEnum id, int kiPowerLevel)
    {
        // Invocation starts on the controller before the power is spawned and stops once the
        // power's invocation time has passed.
        characterController.StartKiPowerInvokation();
        GameObject obj = KiPowersManager.Instance.InstantiateKiPower(id, kiPowerLevel, this.gameObject);
        KiPowerBase kiPower = obj.GetComponent<KiPowerBase>();
        kiPower.Execute();
        yield return new WaitForSeconds(kiPower.GetInvokationTime());
        characterController.StopKiPowerInvokation();
    }

    public bool HasKiPower(KiPowers.KiPowerBase.IdEnum id)
    {
        return myKiPowersDictionary.ContainsKey(id);
    }


    private void ApplySkills () {
        // ArcheryCombat
        canBlockProjectile = deflectArrows > 0;
        // Deflect level 1 only blocks projectiles. Level 2 also avoids defenseless projectile
        // hits.
        canAvoidDefenselessProjectile = deflectArrows >= 2;

        // MeleeCombat
        canAvoidDefenselessMelee = quickDraw >= 2;

        // Stamina
        if (swimming > 0) {
            // Skill levels run from 1 and the value array from 0, so swimming level 1 reads
            // element 0.
            howMuchTimeCanSwim = SkillsManager.Instance.Skills[SkillData.IdEnum.Swimming].LevelCustomValue[swimming - 1];
        } else {
            howMuchTimeCanSwim = 0;
        }

        if(characterController != null)
        {
            // With lightfooted at 0 the move speed is left as it is, not reset.
            if (lightfooted > 0) {
                characterController.NormalMoveSpeed = SkillsManager.Instance.Skills[SkillData.IdEnum.Lightfooted].LevelCustomValue[lightfooted - 1];
            }
        }

    }

    public bool HasTheAbilityToSwim()
    {
        return swimming > 0;
    }

    public bool CanAttackOnDrawWeapon()
    {
        // All conditions must hold, in this order: the quick draw skill, a melee weapon, a lock
        // target within 1.65 times the melee range, and a TwoHandedSwift weapon. Example: a range
        // of 1 allows targets closer than 1.65 units.
        return quickDraw > 0 
                && HasCurrentMeleeWeapon() 
                && lockTarget != null 
                && (lockTarget.transform.position - transform.position).magnitude < GetMeleeAttackRange() * 1.65f
                && GetCurrentMeleeWeapon().Item.WeaponData.WeaponClass == WeaponData.ClassEnum.TwoHandedSwift;
    }
}
