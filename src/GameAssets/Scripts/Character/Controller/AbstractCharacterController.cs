using System;
using UnityEngine;
using UnityEngine.AI;
using System.Collections;

/// <summary>This classe represents a character controller.
/// It's responsible for deal with animations and NavMeshAgent.</summary>
[RequireComponent(typeof(CharacterAudioController))]
[RequireComponent(typeof(CharacterComponent))]
public abstract class AbstractCharacterController : CoreBehaviour
{
    /// <summary>
    /// Values are cast to int for the animator, so their order must match the interaction states.
    /// </summary>
    public enum InteractionType
    {
        OpenChest,
        PullAndPushObjects,
        Undefined,
    }

    /// <summary>States of equipping/unequipping the melee weapon</summary>
    private enum EquippingWeaponState
    {
        /// <summary>
        /// Gates the SwordDrawn and SwordSheated animation events and the draw and sheathe
        /// coroutines.
        /// </summary>
        NONE,
        DRAWING,
        SHEATHING,
    }

    /// <summary>Animation events constants</summary>
    protected const string ANIM_EVENT_SWORD_DRAWN = "SwordDrawn";
    protected const string ANIM_EVENT_SWORD_SHEATED = "SwordSheated";
    protected const string ANIM_EVENT_EFFECTIVE_ATTACK_START = "EffectiveAttackStart";
    protected const string ANIM_EVENT_SHOOT_ARROW = "ShootArrow";
    protected const string ANIM_EVENT_PERFECT_PARRY_START = "PerfectParryStart";
    protected const string ANIM_EVENT_PARRY_END = "ParryEnd";
    protected const string ANIM_EVENT_SPECIAL_ATTACK_HIT = "SpecialAttackHit";
    protected const string ANIM_EVENT_EVASION_TIME_START = "EvasionTimeStart";
    protected const string ANIM_EVENT_EVASION_TIME_END = "EvasionTimeEnd";
    protected const string ANIM_EVENT_WEAPON_FX_START = "FxOn";
    protected const string ANIM_EVENT_WEAPON_FX_END = "FxOff";

    private const float ONE_HAND_IDLE_THRESHOLD = 1f;
    private const float TWO_HANDLE_IDLE_THRESHOLD = 2f;
    private const float SPEAR_IDLE_THRESHOLD = 6f;

    /// <summary>
    /// Positions on the LongRangeType blend; they must match the blend tree thresholds.
    /// </summary>
    private const float LONG_BOW_ANIM_PARAM = 0f;
    private const float SHORT_BOW_ANIM_PARAM = 1f;
    private const float THROW_ANIM_PARAM = 2f;
    
    /// <summary>Default value for rotating.</summary>
    protected const float DEFAULT_SMOOTH_FACTOR_ROTATE_TO = 5f;

    /// <summary> Used when computing movement speed of normal locomotion animations.</summary>
    protected const float NORMAL_LOCOMOTION_DIVIDER = 4f;

    /// <summary> Used when computing movement speed of combat locomotion animations.</summary>
    protected const float COMBAT_LOCOMOTION_DIVIDER = 1.5f;

    /// <summary>Default stop distance when using navigation</summary>
    private const float THRESHOLD_AUTOMOVE_STOP_DISTANCE_BASE = 0.1f;

    /// <summary>An extra for safety when using navigation for combat</summary>
    private const float THRESHOLD_AUTOMOVE_STOP_DISTANCE_COMBAT = 0.2f;

    /// <summary>
    /// 0.2 squared is 0.04. Distances are compared squared to avoid a square root.
    /// </summary>
    public const float THRESHOLD_AUTOMOVE_STOP_SQR_DISTANCE_COMBAT = 
        THRESHOLD_AUTOMOVE_STOP_DISTANCE_COMBAT * THRESHOLD_AUTOMOVE_STOP_DISTANCE_COMBAT;

    /// <summary>The minimum distance that makes possible to start jump effect instead of simply continue walking</summary>
    private const float JUMP_STOP_SQR_DISTANCE = 0.01f;

    private const float JUMP_FALL_SHORT_SQR_DISTANCE = 0.5625f;

    /// <summary>The magnitude of the jump</summary>
    private const float JUMP_MAGNITUDE = 1.2f;

    /// <summary>This value uses to define jump time, by (jumpDistance / JUMP_DISTANCE_DIVIDER)</summary>
    private const float JUMP_DISTANCE_DIVIDER = 6; //this value came from experiments

    /// <summary>Range of distance to generate a point on the NavMesh to make a Navigation</summary> 
    private const float NAV_MESH_VALIDPOSITION_RANGE = 2;

    /// <summary>Multiplier applied to the move speeds while boosted</summary>
    private const float BOOST_RATIO = 1.4f;

    #region Exposed Attributes
    /// <summary>EXPOSED MEMBER VARIABLE!!! Attack speed animation speed multiplier value </summary>
    [SerializeField]
    private float attackSpeed = 1f;

    /// <summary>
    /// EXPOSED MEMBER VARIABLE!!! normalMoveSpeed animation speed multiplier value
    /// </summary>
    [SerializeField]
    private float normalMoveSpeed = 1f;

    /// <summary>
    /// EXPOSED MEMBER VARIABLE!!! combatMoveSpeed animation speed multiplier value, 
    /// Can move and strafe.
    /// </summary>
    [SerializeField]
    private float combatMoveSpeed = 1f;

    /// <summary>
    /// EXPOSED MEMBER VARIABLE!!! patrol Speed, to be used instead of normal speed, should override movement speed
    /// </summary>
    [SerializeField, Range(0f,1f)]
    private float patrolSpeed = 1f;

    /// <summary>Animator multiplier for normal locomotion</summary>
    private float normalMoveSpeedAnimationMultiplier = 1f;

    /// <summary>Animator multiplier for combat locomotion</summary>
    private float combatMoveAnimationMultiplier = 1f;

    [SerializeField]
    private bool canTakeHitOnDodge;
    
    /// <summary>
    /// EXPOSED MEMBER VARIABLE!!! Rotation speed value 
    /// Should be hard coded...
    /// </summary>
    [SerializeField]
    private float rotateSmoothingFactor = 10f;

    /// <summary>
    /// This is a component with line renderer to show long range weapon intial input aiming.
    /// </summary>
    [SerializeField]
    private LineRenderer longRangeAimForwardLineRender;

    /// <summary>
    /// Texture frms aiming player's sight.
    /// </summary>
    [SerializeField]
    private Texture longRangeAimTextureNormal;

    /// <summary>
    /// Texture used on a sight if an enemy is shown.
    /// </summary>
    [SerializeField]
    private Texture longRangeAimTextureEnemyOnSight;

    /// <summary>
    /// This is a component with line renderer to show long range weapon intial input aiming.
    /// </summary>
    [SerializeField]
    private LineRenderer longRangeInputLineRender;

    /// <summary>
    /// Target point for ranged targets to be used to calculate shoot angle and show aiming accoringly.
    /// This is the point that will be hit if the shot is the direction that the player is looking at.
    /// </summary>
    [SerializeField]
    private Transform targetPointForProjectile;
    #endregion


    /// <summary>
    /// This is a boolean that set true when the long range input type rotate is valid.
    /// In other words, true when input rotation is enough to make a shot, false when not.
    /// </summary>
    private bool longRangeInputReady = false;

    /// <summary>
    /// This point is to render the point where the weapon will aim at on the current aiming process.
    /// </summary>
    private Vector3 longRangeAimLinePos1;
    private Vector3 longRangeAimLinePos2;
    
    /// <summary>
    /// This represents the game object this being on sight or null if no target are on sight and
    /// ready for shot.
    /// </summary>
    protected GameObject longRangeTargetOnSight;
    
    /// <summary>
    /// Defines the max velocity reached (uses in air)
    /// </summary>
    protected float maxVelocity;

    /// <summary> Used to flag that the character are being rendered by a camera <summary>
    protected bool isVisible = false;

    /// <summary>
    /// Restricting velocity will no allow it over the maximum
    /// </summary>
    protected bool restrictVelocity;

    /// <summary>Allows the character to jump</summary>
    protected bool enableJump = true;

    #region Cached Components

    /// <summary>Reference to Animator</summary>
    protected Animator animator;

    /// <summary> Melee weapons component </summary>
    protected CharacterComponent characterComponent;

    /// <summary> Player character component </summary>
    protected PlayerComponent playerCharacter;
    #endregion

    protected CharacterAudioController characterAudioController;
    
    /// <summary>Renderer component used to check if this character is visible by a camera</summary>
    private Renderer myRenderer;
    
    /// <summary> Tells the actual state of equipping/unequipping weapon </summary>
    private EquippingWeaponState equippingWeaponState;

    /// <summary> Used to perform rotate smooth animation </summary>
    private string immediateRotateEventID;

    /// <summary>Reference to AnimatorController</summary>
    protected AnimatorController animeController;

    /// <summary> Every AnimatorStateInfo used is added here </summary>
    protected AnimatorStateInfo[] animatorStateInfos = new AnimatorStateInfo[2];

    #region Animation events
    /// <summary>
    /// Principal VFX positions.
    /// AbstractCharacterController events points
    /// Used to spawn critical hit visual feedbacks
    /// </summary>
    [SerializeField]
    private Transform horizontalEffectPoint;
    [SerializeField]
    private Transform verticalEffectPoint;

    public Action OnParryChanceOver;
    public Action OnAttackCommand;
    /// <summary>
    /// Arguments are whether the character is defending and whether it can parry the attacker.
    /// </summary>
    public Action<bool, bool> OnReceiveAttack;
    public Action OnCharacterAttackStart;
    public Action OnCharacterAttackFinish;
    public Action OnPrayingAnimationEnd;
    public Action OnStopMovement;
    public Action OnDodgeEnd;
    public Action OnLongRangePreparationAction;
    public Action OnClearLongRangeWeapon;
    public Action OnSheatheWeapon;

    #endregion
    
    #region Ki Power
    [SerializeField]
    private Transform specialAttacksAndKiPowersHolder;

    protected SpecialAttack.SpecialAttackController specialAttackController;
    #endregion

    #region State Properties

    /// <summary>
    /// Gets and sets NormalMoveSpeed
    /// </summary>
    public float NormalMoveSpeed
    {
        get
        {
            return normalMoveSpeed;
        }

        set
        {
            normalMoveSpeed = value;
            // For example, speed 2 gives multiplier 0.5.
            normalMoveSpeedAnimationMultiplier = normalMoveSpeed / 4f;
            // The setter can run before Awake has cached the Animator, so it is fetched here if
            // needed.
            if (animator == null)
            {
                animator = GetComponent<Animator>();
            }
            if (animator != null)
            {
                animator.SetFloat(AnimHashes.NormalLocomotionSpeedMultiplier, normalMoveSpeedAnimationMultiplier);
            }
            // Pushes the value to the agent according to the current combat mode.
            UpdateMoveSpeed();
        }
    }

    /// <summary>
    /// Gets and sets CombatMoveSpeed
    /// </summary>
    public float CombatMoveSpeed
    {
        get
        {
            return combatMoveSpeed;
        }

        set
        {
            combatMoveSpeed = value;
            // For example, speed 3 gives multiplier 1.5.
            combatMoveAnimationMultiplier = combatMoveSpeed / 2f;
            if (animator == null)
            {
                animator = GetComponent<Animator>();
            }
            if (animator != null)
            {
                animator.SetFloat(AnimHashes.CombatLocomotionSpeedMultiplier, combatMoveAnimationMultiplier);
            }
            UpdateMoveSpeed();
        }
    }

    public float PatrolSpeed
    {
        get
        {
            return patrolSpeed;
        }

        set
        {
            patrolSpeed = value;
        }
    }

    /// <summary>
    /// Gets and sets CanTakeHitOnDodge
    /// </summary>
    public bool CanTakeHitOnDodge
    {
        get
        {
            return canTakeHitOnDodge;
        }
    }


    /// <summary>
    /// Gets and sets AttackSpeed
    /// </summary>
    public float AttackSpeed
    {
        get
        {
            return attackSpeed;
        }

        set
        {
            attackSpeed = value;
        }
    }

    [SerializeField]
    private bool canMoveWithLongRangeWeapon = true;
    
    /// <summary>
    /// Gets CanMoveWithLongRangeWeapon
    /// </summary>
    public bool CanMoveWithLongRangeWeapon
    {
        get
        {
            return canMoveWithLongRangeWeapon;
        }
    }

    [SerializeField]
    [HeaderAttribute("IK")]
    private bool supportsIkControl = false;

    public MeleeWeapon.AttackDirection PreviousSetAttackDirection
    {
        get { return previousSetAttackDirection; }
        set { previousSetAttackDirection = value; }
    }

    public Transform SpecialAttacksAndKiPowersHolder { get { return specialAttacksAndKiPowersHolder; } }

    /// <summary> Returns true if currently on evasion Time </summary>
    public bool OnEvasionTime
    {
        get { return onEvasionTime; }
        set { onEvasionTime = value; }
    }

    [SerializeField]
    private Transform ikLeftHandShortTarget;
    [SerializeField]
    private Transform ikLeftHandLongTarget;
    [SerializeField]
    private Transform ikLeftElbowTarget;
    private bool ikControlActive = false;
    private float ikLeftHandWeight = 0f;
    private float ikLeftElbowWeight = 0f;
    private Transform ikLeftHandTarget;

    private GameObject objectToLookAt;
    private Vector3 autoMovePoint = Vector3.zero;
    private Transform autoMoveTransform;
    private bool autoMoveMatchTargetRotation = false;
    
    private float automoveThresholdStopDistance;        // To be used on automove to establish the distance enough to determinate end point.
    private bool onAutoMove = false;
    private bool autoMoveInEndingProcess = false;

    private bool isOnMoveSpeedBoost;

    /// <summary>
    /// Tracks which link the jump animation was triggered for.
    /// </summary>
    private OffMeshLink currentOffMeshLink;
    private float currentJumpAndDropTime;

    /// <summary>
    /// Both keys have value 0 at t = 0 and t = 1, with rising and falling tangents, giving a single
    /// hump. It is only evaluated for t in [0, 1].
    /// </summary>
    private AnimationCurve JumpCurve = new AnimationCurve(new Keyframe(0, 0, 1.5f, 3.5f), new Keyframe(1, 0, -3.5f, -1.5f));

    private Vector3 jumpOrDropVelocity = Vector3.zero;
    private Vector3 movementDirection = Vector3.zero;
    
    /// <summary>Reference for NavMeshAgent component</summary>
    private NavMeshAgent navMeshAgent;
    
    /// <summary>NavMeshAgent by forcing it a different speed for combat and non-combat locomotion animations</summary>
    public NavMeshAgent NavMeshAgent
    {
        get { return navMeshAgent; }
        set { navMeshAgent = value; }
    }

    private float stunTimer = 0f;
    private bool isStunTimerCounting = false;
    private bool onEvasionTime = false;
    private MeleeWeapon.AttackDirection previousSetAttackDirection = MeleeWeapon.AttackDirection.Down;

    #endregion
    
    #region Long range weapon members
    private LongRangeWeapon longRangeWeaponInUse;

    private Vector3 longRangePointSmoothDampVel;
    #endregion

    #region Melee weapon members
    private PhysicMaterial cachedMaterial;
    private GroundMaterialManager.GroundMaterialData currentGroundMaterialData;
    private float lastTimeFootstepRegistered;

    [SerializeField]
    private PhysicMaterial physicsMaterialOnIdle;
    [SerializeField]
    private PhysicMaterial physicsMaterialOnMovement;
    [Range(0, 2)]
    [SerializeField]
    private int defaultIdlePose = 0;
    
    #endregion

    /// <summary>Returns the direction the character intends to move</summary>
    public Vector3 GetCurrentIntendedMoveDirection()
    {
        return movementDirection;
    }
    
    /// <summary>Method called after instantiation to setup components references</summary>
    public virtual void Awake()
    {
        animator = GetComponent<Animator>();
        specialAttackController = GetComponent<SpecialAttack.SpecialAttackController>();
        navMeshAgent = GetComponent<NavMeshAgent>();

        normalMoveSpeedAnimationMultiplier = normalMoveSpeed / NORMAL_LOCOMOTION_DIVIDER;
        combatMoveAnimationMultiplier = combatMoveSpeed / COMBAT_LOCOMOTION_DIVIDER;
        animator.SetFloat(AnimHashes.NormalLocomotionSpeedMultiplier, normalMoveSpeedAnimationMultiplier);
        animator.SetFloat(AnimHashes.CombatLocomotionSpeedMultiplier, combatMoveAnimationMultiplier);
        if (navMeshAgent != null)
        {
            // The agent starts at normal speed; combat speed is applied when combat mode turns on.
            navMeshAgent.speed = normalMoveSpeed;
        }
        animator.SetFloat(AnimHashes.IdlePose, defaultIdlePose);

        characterComponent = GetComponent<CharacterComponent>();
        if (characterComponent != null)
        {
            // These subscriptions are removed in OnDestroy; keep both lists in sync.
            characterComponent.OnCombatModeChange += OnCombatModeChange;
            characterComponent.OnLockTargetChange += OnLockTargetChange;
            characterComponent.OnNewMeleeWeaponSet += OnNewWeaponSet;
        }
        else
        {
            Debug.LogError("[AbstractCharacterController] There is no CharacterComponent attached on " + name, this);
        }

        objectToLookAt = null;
        movementDirection = transform.forward;


        onAutoMove = false;     // movement came from direction touch using NavMesh destination
        automoveThresholdStopDistance = THRESHOLD_AUTOMOVE_STOP_DISTANCE_BASE;

        if (longRangeAimForwardLineRender != null)
        {
            longRangeAimForwardLineRender.enabled = false;
            longRangeAimForwardLineRender.useWorldSpace = true;
        }

        if (longRangeInputLineRender != null)
        {
            longRangeInputLineRender.enabled = false;
            longRangeInputLineRender.useWorldSpace = true;
        }

        longRangeInputReady = false;

        longRangeTargetOnSight = null;

        stunTimer = 0f;
        isStunTimerCounting = false;
        
        // Reset uses characterComponent and the agent, so it must stay after both lookups.
        Reset();
    }

    /// <summary>Initialize animation basic connections to this AbstractCharacterController</summary>
    public void initialize()
    {
        //These are for smooth look rotation (immediate)
        immediateRotateEventID = System.Guid.NewGuid().ToString();

        //Get the actual animator data right now
        animatorStateInfos[0] = animator.GetCurrentAnimatorStateInfo(0);
        // With other layer counts the second info keeps its previous value, which isSheathingSword
        // reads.
        if (animator.layerCount == 2)
        {
            animatorStateInfos[1] = animator.GetCurrentAnimatorStateInfo(1);
        }
        animator.SetLayerWeight(1, 1f);


        animeController = GetComponent<AnimatorController>();
        if (animeController == null)
        {
            animeController = gameObject.AddComponent<AnimatorController>();
        }

        characterAudioController = GetComponent<CharacterAudioController>();
        if (characterAudioController == null)
        {
            Debug.LogError("[AbstractCharacterController] " + name + " has no CharacterAudioController component on it!", this);
        }

        myRenderer = GetComponentInChildren<Renderer>();

        cachedMaterial = null;
        // Footsteps start with whatever data the manager gives for no material.
        currentGroundMaterialData = GroundMaterialManager.Instance.GetGroundMaterialData(cachedMaterial);

        // Footsteps within 0.125 s of initialization are suppressed.
        lastTimeFootstepRegistered = Time.time;
    }

    /// <summary>Remove unused delegates</summary>
    protected virtual void OnDestroy()
    {
        //Remove event handlers
        if (characterComponent != null)
        {
            characterComponent.OnCombatModeChange -= OnCombatModeChange;
            characterComponent.OnLockTargetChange -= OnLockTargetChange;
            characterComponent.OnNewMeleeWeaponSet -= OnNewWeaponSet;
        }

        //Clear any smooth camera animations
        if (GameManager.hasCustomUpdateKey(immediateRotateEventID))
        {
            GameManager.deleteCustomUpdate(immediateRotateEventID, true);
        }
    }

    #region Update functions

    /// <summary>Checks walking animations and movement for this character list</summary>
    protected override void onFixedUpdate()
    {
        // All Is* state queries read this cached array, so they can lag the animator by up to one
        // fixed step. Layer 1 is only refreshed when there are exactly two layers.
        animatorStateInfos[0] = animator.GetCurrentAnimatorStateInfo(0);
        if (animator.layerCount == 2)
        {
            animatorStateInfos[1] = animator.GetCurrentAnimatorStateInfo(1);
        }

        //Move by NavMesh
        if (onAutoMove)
        {
            UpdateAutomove();
        }
        
        UpdateSpeedsForwardAndStrafe();

        //Check if this character are being rendered by some camera
        if (myRenderer)
        {
            isVisible = myRenderer.isVisible;
        }

        //Smooth rotation:
        //If the character are not in a situation that can't be interrupted - RotateTo method
        //If the character and its target was defined, rotate to the target 
        if (objectToLookAt != null && !IsStunned() && !characterComponent.IsDead() && !IsInvokingKiPower()
            && (!IsAttacking() || characterComponent.IsPlayer) && !IsTakingHit())
        {
            if (CanRotateOnSpecialAttack()
                && (!characterComponent.IsPlayer || !IsAimingLongRangeWeapon())
                && (!IsDodging() || ((animatorStateInfos[0].fullPathHash == ActionStateManager.DODGE && IsEndingCurrentAnimation(0.8f)))))
            {
                RotateTo((objectToLookAt.transform.position - transform.position).normalized, rotateSmoothingFactor);
            }
        }
        else
        {
            animator.SetFloat(AnimHashes.Rotating, 0f);
        }
    }

    protected override void onUpdate()
    {
        
        if (isStunTimerCounting)
        {
            // Scaled time is used, so slow motion stretches a stun in real seconds. The stun ends
            // on the first frame the timer drops below zero.
            stunTimer -= Time.deltaTime;

            if (stunTimer < 0f)
            {
                EndStunEffect();
            }
        }
    }

    #endregion

    #region NavMesh and characters locomotion

    public void AutoMove(Transform toTransform, bool matchTargetRotation = false)
    {
        // toTransform must not be null, because its position is read here.
        AutoMove(toTransform, toTransform.position, matchTargetRotation);
    }

    public void AutoMove(Vector3 toPoint)
    {
        AutoMove(null, toPoint, false);
    }

    /// <summary>Auto move character</summary>
    private void AutoMove(Transform toTransform, Vector3 toPoint, bool matchTargetRotation)
    {
        NavMeshHit navMeshPoint;

        // Nothing happens when the character cannot move or no NavMesh point lies within 2 units
        // in the agent's area mask.
        if (CanMove() && NavMesh.SamplePosition(toPoint, out navMeshPoint, NAV_MESH_VALIDPOSITION_RANGE, navMeshAgent.areaMask))
        {
            autoMovePoint = navMeshPoint.position;
            autoMoveTransform = toTransform;
            SetNavAgentDestination(autoMovePoint);
            autoMoveMatchTargetRotation = matchTargetRotation;
            onAutoMove = true;
            // Clearing this lets a new destination given during the final turn restart travel.
            autoMoveInEndingProcess = false;
        }
    }

    public float GetAutoMoveThresholdStopDistance()
    {
        return automoveThresholdStopDistance;
    }

    public bool IsInAutoMove()
    {
        return onAutoMove;
    }

    /// <summary>Stop character movement</summary>
    public void StopMovement()
    {
        // Nothing happens while the agent is on an off-mesh link, not even OnStopMovement.
        // onAutoMove therefore stays true and UpdateAutomove keeps driving the jump until the link
        // completes.
        if (!navMeshAgent.isOnOffMeshLink)
        {
            // NavMeshAgent.ResetPath raises an error on an agent that is disabled or not placed on
            // a NavMesh, so it is guarded. The velocity below is zeroed either way.
            if (navMeshAgent.isActiveAndEnabled && navMeshAgent.isOnNavMesh)
            {
                navMeshAgent.ResetPath();
            }

            navMeshAgent.velocity = Vector3.zero;
            autoMoveTransform = null;
            onAutoMove = false; // Prevent ressurected to continue moving
            
            if (OnStopMovement != null)
            {
                OnStopMovement();
            }
        }
    }

    /// <summary> This make navmesh automove for player and enemy.
    /// Managed on update for now.
    /// This will apply for all characters, all characters will have navmesh.
    /// When close to the destination the automove ends, optionally matching the target rotation.
    ///</summary>
    public void UpdateAutomove()
    {
        #region Character rotation behaviour

        if (!autoMoveInEndingProcess)
        {
            #region DestinationPoint

            // steeringTarget is the next path corner. In combat mode facing is left to the look-at
            // rotation in onFixedUpdate.
            Vector3 rotationDirection = navMeshAgent.steeringTarget - transform.position;
            
            if (rotationDirection != Vector3.zero && !characterComponent.InCombatMode)
            {
                RotateTo(rotationDirection, rotateSmoothingFactor);
            }

            if (autoMoveTransform != null)
            {
                NavMeshHit navMeshPoint;

                // If the followed transform is more than 2 units from any NavMesh, the last valid
                // point is kept.
                if (NavMesh.SamplePosition(autoMoveTransform.position, out navMeshPoint, NAV_MESH_VALIDPOSITION_RANGE, navMeshAgent.areaMask))
                {
                    autoMovePoint = navMeshPoint.position;
                }
                
                // The destination is reset every fixed step so a moving transform is followed.
                navMeshAgent.SetDestination(autoMovePoint);
            }

            float distanceToDestinationSqr = (autoMovePoint - transform.position).sqrMagnitude;

            // Arrival means within 0.2 units (0.04 squared). It is measured in 3D, so height
            // difference counts.
            if (distanceToDestinationSqr <= THRESHOLD_AUTOMOVE_STOP_SQR_DISTANCE_COMBAT)
            {
                autoMoveInEndingProcess = true;
            }

            #endregion
        }
        else
        {
            if (autoMoveMatchTargetRotation && autoMoveTransform != null)
            {
                #region Match Target Rotation

                float defaultCompleteAutoMoveRotatingStep = 2f;

                float rotateToTargetAngleDelta = Vector3.Angle(transform.forward, autoMoveTransform.forward);

                // Turning continues every step until the facing is within 2 degrees of the
                // target's; then movement stops.
                if (rotateToTargetAngleDelta > defaultCompleteAutoMoveRotatingStep)
                {
                    RotateTo(autoMoveTransform.forward, rotateSmoothingFactor);
                }
                else
                {
                    autoMoveInEndingProcess = false;
                    StopMovement();
                }

                #endregion
            }
            else
            {
                autoMoveInEndingProcess = false;
                StopMovement();
            }
        }
        #endregion

        if (navMeshAgent.isOnOffMeshLink)
        {
            // The jump trigger fires once per link. currentOffMeshLink is cleared on completion so
            // the next link triggers again.
            if (currentOffMeshLink != navMeshAgent.currentOffMeshLinkData.offMeshLink)
            {
                currentOffMeshLink = navMeshAgent.currentOffMeshLinkData.offMeshLink;
                animator.SetTrigger(AnimHashes.Jump);
                animator.SetBool(AnimHashes.Grounded, false);
            }

            // The link ends once the character is within 0.1 units (0.01 squared) of its end
            // point.
            if ((transform.position - navMeshAgent.currentOffMeshLinkData.endPos).sqrMagnitude > JUMP_STOP_SQR_DISTANCE)
            {
                // Jump time is link length divided by 6. For example, a 3 unit link takes 0.5 s.
                float jumpTime = (navMeshAgent.currentOffMeshLinkData.startPos - navMeshAgent.currentOffMeshLinkData.endPos).magnitude / JUMP_DISTANCE_DIVIDER;

                animator.SetBool(AnimHashes.Falling, true);

                currentJumpAndDropTime += Time.fixedDeltaTime;
                // Clamping keeps the Lerp and curve parameter within [0, 1] even if the character
                // lingers after the jump time.
                currentJumpAndDropTime = Mathf.Clamp(currentJumpAndDropTime, 0f, jumpTime);

                Vector3 targetPosition = Vector3.Lerp(navMeshAgent.currentOffMeshLinkData.startPos, navMeshAgent.currentOffMeshLinkData.endPos, currentJumpAndDropTime / jumpTime); 
                // JumpCurve is 0 at both ends, so the arc starts and lands exactly on the link
                // points. Its height is scaled by JUMP_MAGNITUDE.
                targetPosition += Vector3.up * JumpCurve.Evaluate(currentJumpAndDropTime / jumpTime) * JUMP_MAGNITUDE;

                // With a smooth time of 10 fixed steps (0.2 s at a 0.02 s step) the position
                // trails the curve target. This is why the link is completed by distance to its
                // end and not by elapsed time.
                transform.position = Vector3.SmoothDamp(transform.position, targetPosition, ref jumpOrDropVelocity, 10f * Time.fixedDeltaTime);
                
                // 0.5625 is 0.75 squared, so the short landing starts within 0.75 units of the
                // link end.
                if ((transform.position - navMeshAgent.currentOffMeshLinkData.endPos).sqrMagnitude <= JUMP_FALL_SHORT_SQR_DISTANCE)
                {
                    animator.SetBool(AnimHashes.FallShort, true);
                }
            }
            else
            {
                navMeshAgent.CompleteOffMeshLink();
                currentOffMeshLink = null;
                currentJumpAndDropTime = 0f;

                animator.SetBool(AnimHashes.FallShort, false);
                animator.SetBool(AnimHashes.Falling, false);
                animator.SetBool(AnimHashes.Grounded, true);
            }
        }
        else
        {
            animator.SetBool(AnimHashes.FallShort, false);
            animator.SetBool(AnimHashes.Falling, false);
            animator.SetBool(AnimHashes.Grounded, true);
        }
    }

    private void UpdateSpeedsForwardAndStrafe()
    {
        // Avoid root motion on locomotion animations.
        if (isInNormalLocomotion() || isInCombatLocomotion() || isIdle() || isIdleCombat() || isInJumpOrFall() || IsDying())
        {
            animator.applyRootMotion = false;
        }
        else
        {
            animator.applyRootMotion = true;
        }

        /*
         * Reset animator forward movement if the agent is behind the
         * target/desired position so it'll reset the animation move speed
         * causing the character to cease movement through nav agent.
         */
        float sqrDistancefromPosition = combatMoveSpeed/8f;
        if (!characterComponent.InCombatMode)
        {
            sqrDistancefromPosition = normalMoveSpeed/6f;
        }

        if (navMeshAgent.isActiveAndEnabled && navMeshAgent.remainingDistance > sqrDistancefromPosition)
        {
            animator.SetBool(AnimHashes.Walking, true);
        }
        else
        {
            animator.SetBool(AnimHashes.Walking, false);
        }

        Vector2 velocityForwardStrafe = Vector2.zero;
        if (navMeshAgent.velocity.sqrMagnitude > sqrDistancefromPosition*sqrDistancefromPosition)
        {
            Vector3 dir = (navMeshAgent.steeringTarget - transform.position).normalized;

            // Vector3.Angle only returns 0 to 180 degrees, so when the steering direction is
            // behind the character the angle is mirrored into 180 to 360. This gives a full circle
            // around the blend tree.
            float angle = Vector3.Angle(dir, transform.right);
            if (Vector3.Dot(dir, transform.forward) < 0)
            {
                angle = Mathf.Abs(angle - 360);
            }

            angle = angle * Mathf.Deg2Rad;

            //This vector point represents the inversed direction the character needs to go to reach his destiny in the 2D animation blend tree.
            velocityForwardStrafe = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));

            if (velocityForwardStrafe.sqrMagnitude > 1f)
            {
                velocityForwardStrafe.Normalize();
            }
        }

        //smooth the animation change
        movementDirection = Vector2.MoveTowards(movementDirection, velocityForwardStrafe, 5f * Time.deltaTime);

        animator.SetFloat(AnimHashes.SpeedStrafe, movementDirection.x);
        animator.SetFloat(AnimHashes.SpeedForward, movementDirection.y);
    }

    /// <summary>Move character forward</summary>
    /// <param name="speed">Speed</param>
    public virtual void Move(float speed)
    {
        this.Move(speed, transform.forward, false);
    }

    /// <summary>Move character towards direction given</summary>
    /// <param name="speed">The speed of the movements</param>
    /// <param name="direction">The direction of the movement</param>
    /// <param name="drivingMode">If the character is encapsulated in some body</param>
    public virtual void Move(float speed, Vector3 direction, bool drivingMode)
    {
        navMeshAgent.Move(direction * navMeshAgent.speed * Time.deltaTime);
    }

    /// <summary>Check if character's running</summary>
    public bool IsRunning()
    {
        float value = animator.GetFloat(AnimHashes.SpeedForward);
        // SpeedForward follows the blended unit vector, so 0.85 means mostly forward movement.
        return value > 0.85f;
    }

    /// <summary>Set NavMeshDestination</summary>
    /// <param name="to">Vector3 to destination</param>
    private void SetNavAgentDestination(Vector3 to)
    {
        navMeshAgent.SetDestination(to);
    }

    /// <summary> Checks around position near area for a closest Position on a Navmesh </summary>
    public static bool GetClosestPositionOnNavMesh(Vector3 sourcePosition, out Vector3 closestPosition)
    {
        bool foundPosition = false;
        NavMeshHit navmeshHit;
        int samples = 0;
        closestPosition = sourcePosition;
        // Search radii grow as 1.5, 3, 4.5, 6 and 7.5 over all areas. On failure the source
        // position is returned with false.
        while (!foundPosition && samples < 5)
        {
            samples++;
            float range = samples * COMBAT_LOCOMOTION_DIVIDER;
            if (NavMesh.SamplePosition(sourcePosition, out navmeshHit, range, -1))
            {
                closestPosition = navmeshHit.position;
                foundPosition = true;
            }
        }
        if (!foundPosition)
        {
            closestPosition = sourcePosition;
            foundPosition = false;
        }

        return foundPosition;
    }

    /// <summary>Chack if NavMeshAgent agent has a path</summary>
    public bool HasPath()
    {
        return navMeshAgent.hasPath;
    }
    #endregion

    #region Commands
    /// <summary>Verify if the character want to jump somewhere and this is allowed</summary>
    public virtual void VerifyJump()
    {
    }

    /// <summary>Rotate the character to the direction given</summary>
    public virtual void RotateTo(Vector3 direction, float smoothFactor = DEFAULT_SMOOTH_FACTOR_ROTATE_TO)
    {
        Quaternion newRotation = TransformUtils.smothRotation(gameObject.transform.rotation, direction, smoothFactor);
        transform.rotation = newRotation;
    }

    /// <summary>Rotate the character to an specific direction</summary>
    /// <param name="direction">Direction to be used to look at</param>
    public void ImmediateRotation(Vector3 direction)
    {
        transform.rotation = TransformUtils.immediateRotation(transform.rotation, direction);
    }

    /// <summary>Rotate the character to an specific direction</summary>
    /// <param name="direction">Direction to be used to look at</param>
    public void SmoothRotation_OneCall(Vector3 direction, float angleSpeed = 360f)
    {
        // Any running one-call rotation is cancelled, so only one per character is active.
        if (GameManager.hasCustomUpdateKey(immediateRotateEventID))
        {
            GameManager.deleteCustomUpdate(immediateRotateEventID, true);
        }

        float smoothTimer = 0f;

        Quaternion targetRotation = Quaternion.LookRotation(direction, Vector3.up);
        Quaternion mainRotation = transform.rotation;
        float angle = Quaternion.Angle(gameObject.transform.rotation, targetRotation);

        // For example, 90 degrees at 360 degrees per second takes 0.25 s. A zero angle gives zero
        // duration, so the ratio below is infinite and the first tick snaps to the target and
        // removes the update.
        float duration = angle / angleSpeed;

        GameManager.createCustomUpdate(
            0f, 
            (id) =>
            {
                smoothTimer += Time.deltaTime;

                Quaternion myLerpQuat = Quaternion.Lerp(mainRotation, targetRotation, (smoothTimer / duration));

                transform.rotation = myLerpQuat;

                if (smoothTimer / duration >= 1f)
                {
                    // Snaps to the exact target before the update removes itself.
                    transform.rotation = targetRotation;
                    GameManager.deleteCustomUpdate(id, true);
                }
            }, true, immediateRotateEventID, false, false);
    }
    #endregion

    #region General Player Events

    /// <summary>Call character to draw or not the weapon</summary>
    /// <param name="combatOn">The weapon must be viewable or not</param>
    private void OnCombatModeChange(bool combatOn)
    {
        // InCombat is set first because IsInCombatAnimation reads this bool.
        animator.SetBool(AnimHashes.InCombat, combatOn);
        
        if (combatOn)
        {
            DrawMeleeWeapon();
            VerifyJump();
        }
        else
        {
            SheatheMeleeWeapon();
            VerifyJump();
        }

        UpdateMoveSpeed();
    }

    protected virtual void OnLockTargetChange(GameObject newLockTarget)
    {
        SetLookAtObject(newLockTarget);
    }

    #endregion

    /// <summary> Try to alternate current Meleeweapon on character </summary>
    public void TryToAlternateBetweenMeleeWeapons()
    {
        // The weapon is redrawn only in combat mode and only if alternating actually changed it.
        if (IsInCombatAnimation())
        {
            WeaponBase priorCurrent = characterComponent.GetCurrentMeleeWeapon();
            characterComponent.AlternateAvailableMeleeWeapon();

            if (priorCurrent != characterComponent.GetCurrentMeleeWeapon())
            {
                DrawMeleeWeapon();
                UpdateIk();
            }
        }
    }

    /// <summary> Draw the melee weapon </summary>
    private void DrawMeleeWeapon()
    {
        if (!characterComponent.IsDead())
        {
            if (characterComponent.GetCurrentMeleeWeapon() == null)
            {
                characterComponent.SetAvailableMeleeWeapon();
            }

            WeaponBase currentMeleeWeapon = characterComponent.GetCurrentMeleeWeapon();

            if (currentMeleeWeapon != null)
            {
                // Without quick draw the weapon is wielded later by the SwordDrawn event. With it,
                // any bow is cleared and the weapon is wielded at once with a quick-draw attack.
                if (!characterComponent.CanAttackOnDrawWeapon())
                {
                    StartCoroutine(DrawWeaponAnimAndWieldWeapon(0.5f));
                    // Cleared so a pending sheathe does not fight the draw.
                    animator.SetBool(AnimHashes.SheatheSword, false);
                }
                else
                {
                    if (longRangeWeaponInUse != null)
                    {
                        ClearLongRangeWeaponInUse();
                    }
                    
                    characterComponent.Wield(currentMeleeWeapon);
                    animator.SetTrigger(AnimHashes.AttackQuickDraw);
                }

                // StartCoroutine runs the coroutine only up to its first wait, so the coroutine's
                // loop condition sees DRAWING, not the previous state, when it first checks.
                equippingWeaponState = EquippingWeaponState.DRAWING;


                //Melee Weapon Idle Mode
                WeaponData.ClassEnum weaponType = currentMeleeWeapon.Item.WeaponData.WeaponClass;
                // The enum value drives the idle blend, so WeaponData class order must match the
                // animator.
                SetIdleType(weaponType);
            }
            else
            {
                Debug.Log("[AbstractCharacterController] No Melee Weapon available to draw on character: " + name, this);
            }
        }
    }
    
    /// <summary>Call sheathe animation</summary>
    private void SheatheMeleeWeapon()
    {
        WeaponBase currentMeleeWeapon = characterComponent.GetCurrentMeleeWeapon();

        if (!characterComponent.IsDead() && currentMeleeWeapon != null)
        {
            StartCoroutine(SheatheWeaponAnimAndUnwieldWeapon(0.5f));

            animator.SetBool(AnimHashes.DrawSword, false);
            equippingWeaponState = EquippingWeaponState.SHEATHING;
        }
    }

    /// <summary>Tells the character that he's taking an hit, force him to look towards the attackers</summary>
    /// <param name="attacker">Character that is attacking</param>
    public void DefendHit(AbstractCharacterController attacker)
    {
        animator.SetBool(AnimHashes.DefendHit, true);
        // DefendHit is a 0.1 s pulse; IsDefending is true while it is set.
        StartCoroutine(delayedSetAnimator(0.1f, AnimHashes.DefendHit, false));

        if (characterComponent != null)
        {
            // attacker must not be null.
            var component = attacker.GetComponent<CharacterComponent>();
            if (component != null)
            {
                characterComponent.SetLockTarget(component);
            }
            else
            {
                Debug.LogError("[AbstractCharacterController] Could not find CharacterComponent on " + attacker.name, this);
            }
        }
        else
        {
            Debug.LogError("[AbstractCharacterController] characterComponent is null!", this);
        }
    }

    /// <summary>Calls animation of attack on the character</summary>
    public virtual void AttackAnimation(MeleeWeapon.AttackDirection attackDirection)
    {
        // The base version only raises OnAttackCommand; attackDirection is for overrides.
        if (!IsStunned())
        {
            if (OnAttackCommand != null)
            {
                OnAttackCommand();
            }
        }
    }

    /// <summary>Calls attack animation with a random direction</summary>
    public void AttackAnimationRandomDirection() 
    {
        if (characterComponent.HasCurrentMeleeWeapon()) {
			MeleeWeapon.AttackDirection? attackDirection = PickRandomAvailableAttackDirectionForCurrentWeapon();

			if (attackDirection != null) {
				AttackAnimation((MeleeWeapon.AttackDirection)attackDirection);
			}
		}
	}

    /// <summary>Calls attack animation with previously set direction</summary>
    public void AttackAnimationWithPreviousSetDirection()
    {
        AttackAnimation(previousSetAttackDirection);
    }

	/// <summary>Selects a random attack direction for the character's current weapon.</summary>
	/// <returns>A random valid attack direction for the current weapon.</returns>
	public MeleeWeapon.AttackDirection? PickRandomAvailableAttackDirectionForCurrentWeapon()
	{
        MeleeWeapon.AttackDirection? attackDirection = null;

        if (characterComponent.HasCurrentMeleeWeapon())
        {
			MeleeWeapon weapon = characterComponent.GetCurrentMeleeWeapon() as MeleeWeapon;
            attackDirection = weapon.PickRandomAvailableAttackDirection();
		}

		return attackDirection;
	}
    
    /// <summary> 
    /// For Ki powers / attacks
    /// </summary>
    public void PlaySpecialAttackAnimation(int animationParam)
    {
        // Trigger and code are set together, so the animator reads both on its next evaluation.
        animator.SetTrigger(AnimHashes.SpecialAttack);
        animator.SetInteger(AnimHashes.SpecialAttackCode, animationParam);
    }

    #region Long range shots
    /// <summary>
    /// Ge te boolean telling if this character has a long range weapon available or not.
    /// </summary> 
    public bool HasLongRangeWeaponAvailable()
    {
        return characterComponent.GetLongRangeWeaponAvailable() != null;
    }
    
    /// <summary>
    /// This function calls animation for prepating a long range shoot such as bow, arrow, and throwing weapons.
    /// This animation proccess is linked to a blend state. The value of a real player's distance from an object
    /// will define the new state and the value of that blend animation.
    /// </summary>
    public void StartLongRangePreparation()
    {
        animator.SetBool(AnimHashes.BowLongPreparing, true);

        // The chained assignment stores the result even when it is null.
        LongRangeWeapon longRangeWeapon = longRangeWeaponInUse = characterComponent.GetLongRangeWeaponAvailable();

        if (longRangeWeapon != null)
        {
            if (longRangeWeapon.Item.WeaponData.WeaponClass == WeaponData.ClassEnum.LongBow)
            {
                animator.SetFloat(AnimHashes.LongRangeType, LONG_BOW_ANIM_PARAM);
            }
            else if (longRangeWeapon.Item.WeaponData.WeaponClass == WeaponData.ClassEnum.ShortBow)
            {
                animator.SetFloat(AnimHashes.LongRangeType, SHORT_BOW_ANIM_PARAM);
            }
            else if (longRangeWeapon.Item.WeaponData.WeaponClass == WeaponData.ClassEnum.Throw)
            {
                animator.SetFloat(AnimHashes.LongRangeType, THROW_ANIM_PARAM);
            }
            else
            {
                Debug.LogError("[AbstractCharacterController] Long Range weapon type not set on animator blend tree yet.", this);
                animator.SetFloat(AnimHashes.LongRangeType, LONG_BOW_ANIM_PARAM);
            }
        }
        else
        {
            Debug.LogError("[AbstractCharacterController] No long range weapon available during long range preparation!", this);
        }
        
        // If the animator is already in the aiming state, preparation runs now instead of waiting
        // for the OnLongRangePreparation event from the animation.
        if (IsAimingLongRangeWeapon())
        {
            OnLongRangePreparation();
        }
    }

    /// <summary>
    /// The long range preparation event for that long range preparation animation during an attacking proccess.
    /// </summary>
    public void OnLongRangePreparation()
    {
        longRangeWeaponInUse = characterComponent.GetLongRangeWeaponAvailable();
        if (longRangeWeaponInUse != null)
        {
            // The wielder is set before Wield and OnPreparation.
            longRangeWeaponInUse.SetWielder(GetCharacterComponent());
            characterComponent.Wield(longRangeWeaponInUse);
            longRangeWeaponInUse.OnPreparation();

            if (OnLongRangePreparationAction != null)
            {
                OnLongRangePreparationAction();
            }
        }
        else
        {
            Debug.LogError("[AbstractCharacterController] No long range weapon available on OnLongRangePreparation.", this);
        }
    }

    /// <summary>
    /// Deprepare a long range weapon and change bow animator to an idle one.
    /// This function should be called when an attack has been launched or no attack will be launched.
    /// </summary>
    public void UnprepareLongRangeWeapon()
    {
        animator.SetBool(AnimHashes.BowLongPreparing, false);
        
        if (longRangeAimForwardLineRender != null) {
			longRangeAimForwardLineRender.enabled = false;
		}

        if (longRangeInputLineRender != null)
        {
            longRangeInputLineRender.enabled = false;
        }

        ClearLongRangeWeaponInUse();
    }

    /// <summary>
    /// This function clears unprepared long range weapon and hides it from character body.
    /// The clearance is confirmed and proccessed.
    /// </summary>
    public void ClearLongRangeWeaponInUse()
    {
        // Does nothing without a weapon in use, so repeated calls raise OnClearLongRangeWeapon
        // only once.
        if (longRangeWeaponInUse != null)
        {
            longRangeWeaponInUse.OnUnpreparation();
            longRangeWeaponInUse.HideGraphicObject();
            longRangeWeaponInUse = null;

            if (OnClearLongRangeWeapon != null)
            {
                OnClearLongRangeWeapon();
            }
        }
    }

    /// <summary>
    /// This function controls the animation progress of the long range weapon to make the player perceive that the strength of the aiming
    /// is based on the user input. Also this function forces the character to rotate to the direction that it is aiming for.
    /// </summary>
    public void AimLongRangeWeapon(Vector3 aimingDirection, bool useAimingDirectionRadius)
    {
        float aimingRadius;
        if (useAimingDirectionRadius)
        {
            //Dividing by four so the maximum intended range is a quarter of  of the screen
            //It's a bit manual, but this ensures that it will ALWAYS be the intended percentage of the point, no matter the resolution!
            aimingRadius = aimingDirection.magnitude / 4f;
        }
        else
        {
            aimingRadius = 1;
        }

        float AIM_START_FULL_ANIM_STATE = animator.GetCurrentAnimatorStateInfo(0).length;

        // Start reseting aiming line.
        if (longRangeInputLineRender != null)
        {
            longRangeInputLineRender.enabled = true;
            longRangeInputLineRender.SetPosition(0, characterComponent.RightHand.transform.position);
            // The input line is drawn from the hand opposite to the drag direction.
            longRangeInputLineRender.SetPosition(1, (characterComponent.RightHand.transform.position - aimingDirection));
        }

        
        // The 0.1 base stop distance is reused here as the dead zone for aim input.
        if (aimingRadius < THRESHOLD_AUTOMOVE_STOP_DISTANCE_BASE)         // Not aiming
        {
            animator.SetBool(AnimHashes.BowLongPreparing, false);
        }
        else                // Aiming
        {
            
            if (aimingRadius < 0.5f)        // Rearrangement! Cancel current attack preparation, this input will not be enough!
            {

                // Partial input is mapped onto the preparation state. For example, radius 0.3 with
                // a 1 s state gives (0.3 - 0.1) * 1 / 0.4 = 0.5.
                float AIM_FULL_TO_CURRENT_AIM_STRENGHT_TIME_STATE_CURRENT = (aimingRadius - THRESHOLD_AUTOMOVE_STOP_DISTANCE_BASE) * AIM_START_FULL_ANIM_STATE /
                    (0.5f - THRESHOLD_AUTOMOVE_STOP_DISTANCE_BASE);

                animator.CrossFade(ActionStateManager.BowLongPreparing, 0.05F, 0, AIM_FULL_TO_CURRENT_AIM_STRENGHT_TIME_STATE_CURRENT);

                longRangeInputReady = false;

                if (longRangeInputLineRender != null)
                {
                    longRangeInputLineRender.material.color = Color.red;
                }

                if (longRangeAimForwardLineRender != null)
                {
                    longRangeAimForwardLineRender.enabled = false;
                }
            }
            else
            {
                longRangeInputReady = true;

                if (longRangeInputLineRender != null)
                {
                    longRangeInputLineRender.material.color = Color.white;
                }

                longRangeAimLinePos1 = characterComponent.RightHand.transform.position;

                // The sight line reaches 100 units ahead, flattened to hand height.
                Vector3 aimForward = transform.position + transform.forward * 100f;
                aimForward.y = longRangeAimLinePos1.y;

                RaycastHit hit;
                // A direct line is tried first. If it misses, a capsule 20 units tall with 1.1
                // times the agent radius sweeps along the same path to catch near misses.
                if (Physics.Linecast(longRangeAimLinePos1, aimForward, out hit, BushidoCollision.AllCharactersLayer))
                {
                    longRangeTargetOnSight = hit.collider.gameObject;
                }
                else
                {
                    float radius = NavMeshAgent.radius * 1.1f;
                    Vector3 direction = aimForward - longRangeAimLinePos1;
                    if (Physics.CapsuleCast(transform.position - Vector3.up * 10, transform.position + Vector3.up * 10, radius, direction, 
                        out hit, direction.magnitude , BushidoCollision.AllCharactersLayer))
                    {
                        longRangeTargetOnSight = hit.collider.gameObject;
                    }
                    else
                    {
                        longRangeTargetOnSight = null;
                    }
                }
                

                if (longRangeTargetOnSight != null)
                {
                    // hit holds the result of whichever cast found the target.
                    AbstractCharacterController targetController = hit.collider.GetComponent<AbstractCharacterController>();

                    if (targetController != null)
                    {
                        if (targetController.targetPointForProjectile != null)
                        {
                            aimForward = targetController.targetPointForProjectile.position;
                        }
                        else
                        {
                            Debug.LogWarning("[AbstractCharacterController] targetPointForProjectile is not set on " + targetController.name + ". " +
                                            "Set it for proper aiming line rendering!", targetController.gameObject);

                            // Without a target point the aim goes 0.675 of this character's agent
                            // height above the target's origin.
                            aimForward = targetController.transform.position + Vector3.up * NavMeshAgent.height * 0.675f;
                        }
                        
                    }
                    else
                    {
                        Debug.LogWarning("[AbstractCharacterController] Could not get AbstractCharacterController from character hit.", this);
                        aimForward = hit.point;
                    }

                    if (longRangeAimForwardLineRender != null)
                    {
                        longRangeAimForwardLineRender.material.mainTexture = longRangeAimTextureEnemyOnSight;
                    }
                }
                else
                {
                    if (longRangeAimForwardLineRender != null)
                    {
                        longRangeAimForwardLineRender.material.mainTexture = longRangeAimTextureNormal;
                    }
                }

                // The line end eases over 0.1 s. Its previous value persists between aims, so a
                // new aim starts from where the last one ended.
                longRangeAimLinePos2 = Vector3.SmoothDamp(longRangeAimLinePos2, aimForward, ref longRangePointSmoothDampVel, 0.1f);

                if (longRangeWeaponInUse != null)
                {
                    longRangeWeaponInUse.UpdateAiming(longRangeAimLinePos2 - longRangeAimLinePos1);
                }

                if (longRangeAimForwardLineRender != null)
                {
                    if (IsLongRangeWeaponReady())
                    {
                        longRangeAimForwardLineRender.enabled = true;
                        longRangeAimForwardLineRender.SetPosition(0, longRangeAimLinePos1);
                        longRangeAimForwardLineRender.SetPosition(1, longRangeAimLinePos2);
                    }
                    else
                    {
                        longRangeAimForwardLineRender.enabled = false;
                    }
                }
            }
            
            // Activate aiming on animator.
            animator.SetBool(AnimHashes.BowLongPreparing, true);
            Vector3 rotateToAimingPos = aimingDirection;
            rotateToAimingPos.y = 0;
            // The intended move direction follows the flattened aim so locomotion blends face the
            // shot. Rotation uses factor 15 instead of the default.
            movementDirection = rotateToAimingPos;
            RotateTo(rotateToAimingPos, 15);
        }
    }

    public bool IsSetToPrepareLongRangeWeapon()
    {
        return animator.GetBool(AnimHashes.BowLongPreparing);
    }

    /// <summary>
    /// This function sets if this player is aiming their long range weapon or not.
    /// Sets if that long range weapon animation is progressing or not.
    /// </summary>
    public bool IsAimingLongRangeWeapon()
    {
        return animatorStateInfos[0].fullPathHash == ActionStateManager.BowLongPreparing;
    }

    /// <summary>
    /// Thius function tells if enough input has been made on the long range weapon aiming by rotation.
    /// </summary>
    public bool IsLongRangeWeaponReady()
    {
        // Ready requires enough input, the aiming state, and the preparation animation past 65
        // percent.
        return longRangeInputReady && IsAimingLongRangeWeapon() && IsEndingCurrentAnimation(0.65f);
    }

    /// <summary>
    /// This function tells if this character has an enemy on sight.
    /// Used when shooting a long range weapon to either check if that shot
    /// will be an attack command or just a long range miss shot.
    /// </summary>
    public bool HasLongRangeTargetOnSight()
    {
        return longRangeTargetOnSight != null;
    }

    /// <summary>
    /// This function tells if the long range target on sight is some Enemy character.
    /// </summary>
    public bool IsLongRangeTargetOnSightAnEnemy()
    {
        bool attackable;
        if (longRangeTargetOnSight != null)
        {
            if (characterComponent.IsPlayer)
            {
                // Relies on the "Enemy" and "Player" tags. The player also checks hostility;
                // enemies target anything tagged Player.
                if (longRangeTargetOnSight.tag == "Enemy")
                {
                    EnemyComponent enemyComponent = longRangeTargetOnSight.GetComponent<EnemyComponent>();
                    if (enemyComponent != null)
                    {
                        attackable = enemyComponent.IsCharacterHostile(characterComponent);
                    }
                    else
                    {
                        attackable = false;
                        Debug.LogError("[AbstractCharacterController] No EnemyComponent found on a gameObject tagged Character.", this);
                    }
                }
                else
                {
                    attackable = false;
                }
            }
            else
            {
                attackable = (longRangeTargetOnSight.tag == "Player");
            }
        }
        else
        {
            attackable = false;
        }

        return attackable;
    }

    /// <summary>
    /// Tells this character's long range weapon to shoot an attack in a certain direction.
    /// This function is also the animation Event for the starting moment of a long range weapon shoot animation.
    /// </summary>
    public void ShootLongRangeWeapon()
    {
        if (longRangeAimForwardLineRender != null)
        {
            longRangeAimForwardLineRender.enabled = false;
        }

        if (longRangeInputLineRender != null)
        {
            longRangeInputLineRender.enabled = false;
        }

        // The bool is cleared before the trigger so the animator leaves the aiming state.
        animator.SetBool(AnimHashes.BowLongPreparing, false);
        animator.SetTrigger(AnimHashes.BowLongShooting);
        if (OnAttackCommand != null)
        {
            OnAttackCommand();
        }

        if (longRangeWeaponInUse != null)
        {
            if (!longRangeWeaponInUse.IsBroken() && longRangeWeaponInUse.HasAmmunition())
            {
                // A ranged shot counts as an attack without a blade, blunt or pole weapon for
                // these flags.
                characterComponent.AlreadyAttackedWithRangedWeapon = true;
                characterComponent.AlreadyAttackedWithNoBladeMeleeWeapon = true;
                characterComponent.AlreadyAttackedWithNoBluntMeleeWeapon = true;
                characterComponent.AlreadyAttackedWithNoPoleMeleeWeapon = true;
                longRangeWeaponInUse.Shoot(longRangeAimLinePos1, ((longRangeAimLinePos2 - longRangeAimLinePos1)).normalized);
            }
            else
            {
                Debug.Log("[AbstractCharacterController] Cant attack with long range weapon, is broken or there is no ammunition.");
            }
        }
        else
        {
            Debug.LogError("[AbstractCharacterController] longRangeWeaponInUse is null on the Shoot Long Range function!", this);
        }
    }
    #endregion

    #region CHAR_RECEIVE_ATTACK
    /// <summary>
    /// This function performs the defending/receiving attacking response of this character. This function
    /// will get call after receive an attack and this will verify what is the next response to that attack
    /// command.
    /// </summary>
    public virtual void ReceiveAttack(float stunToApplyInTheTarget = 0f, CharacterComponent attacker = null)
    {
        // A null attacker means the whole response is skipped, including any stun.
        if (!characterComponent.IsDead() && attacker != null)
        {
            // A hit counts as a combo only when the attacker's counter is exactly 3.
            bool isCombo = (attacker.ComboHitsCounter == 3);

            // Order matters: a parry wins over a plain defense, which wins over releasing an aimed
            // shot. Only otherwise is the hit taken.
            if (characterComponent.CanParry(attacker.gameObject))
            {
                CreateParticleEffectForBlock(attacker);
                characterAudioController.PlayParrySound();
            }
            else if (IsDefending())
            {
                characterAudioController.PlayDefenseSound();
                CreateParticleEffectForBlock(attacker);
            }
            else if (IsAimingLongRangeWeapon())
            {
                // Being hit while aiming releases the shot at once.
                ShootLongRangeWeapon();
                ClearAttackState();
            }
            else
            {
                // Invulnerable special attacks skip only the hit animation; sound and particle
                // still play.
                if (!IsSpecialAttackInvulnerable())
                {
                    animator.SetTrigger(AnimHashes.GotHit);
                    animator.SetBool(AnimHashes.GotHitCombo, isCombo);
                }
                characterAudioController.PlayReceivedHitSound();

                Vector3 particlePosition = transform.position;
                particlePosition = new Vector3(particlePosition.x, transform.position.y + characterComponent.getHeight(), transform.position.z);
                // The particle is moved one unit toward the main camera so it draws in front of
                // the body.
                particlePosition += (Camera.main.transform.position - transform.position).normalized;
                ParticlesController.Instance.CreateParticle(ParticlesController.ParticleType.DAMAGE_HIT, true, particlePosition);
            }

            // Movement stops for every branch, including parries and blocks.
            StopMovement();

            //Check the new position and look at its attacker.
            Vector3 rotationDirection = attacker.transform.position - transform.position;
            // The turn is flattened so the character never pitches toward a higher or lower
            // attacker.
            rotationDirection.y = 0f;
            ImmediateRotation(rotationDirection);

            if (!Mathf.Approximately(stunToApplyInTheTarget, 0f))
            {
                ApplyStunEffect(stunToApplyInTheTarget);
            }

            // Any received hit cancels this character's own attack.
            ClearAttackState();
            
            if (OnReceiveAttack != null)
            {
                // CanParry is evaluated again here, after the attack state was cleared and the
                // character turned. It reflects the state at this point, not the branch chosen
                // above.
                OnReceiveAttack(IsDefending(), characterComponent.CanParry(attacker.gameObject));
            }
        }
    }
    #endregion

    /// <summary>
    /// This function generates an required particle effect of when a block weapon had have its hit sound
    /// at that point of the impact of that meleeWeapon strike.
    /// </summary>
    private void CreateParticleEffectForBlock(CharacterComponent attacker)
    {
        Vector3 parryPosition;

        if (attacker != null)
        {
            WeaponBase attackerMeleeWeapon = attacker.GetCurrentMeleeWeapon();

            if (attackerMeleeWeapon != null)
            {
                // Offset 0.15 forward and 0.2 up (0.25 times 0.8) from the attacker's weapon, then
                // one unit toward the camera.
                parryPosition = attackerMeleeWeapon.transform.position + attacker.transform.forward * 0.15f
                    + attacker.transform.up * 0.25f * 0.8f;
                parryPosition += (Camera.main.transform.position - transform.position).normalized;
            }
            else
            {
                parryPosition = characterComponent.Waist.transform.position;
            }
        }
        else
        {
            parryPosition = transform.position;
        }

        ParticlesController.Instance.CreateParticle(ParticlesController.ParticleType.BLOCK_HIT, true, parryPosition);
    }

    /// <summary> Run the blood particle effect on the position and attack direction </summary>
    public virtual void CreateBloodParticle(MeleeWeapon.AttackDirection attackDirection)
    {
        if (characterComponent.SpillBlood)
        {
            Vector3 particlePosition = transform.position;
            particlePosition = new Vector3(particlePosition.x, transform.position.y + characterComponent.getHeight(), transform.position.z);
            GameObject particleObject = ParticlesController.Instance.CreateParticle(ParticlesController.ParticleType.BLOOD, false,
                particlePosition);

            // The particle is parented only so its local position and angles are set relative to
            // the character. It is unparented again below so it then stays in world space.
            particleObject.transform.parent = transform;

            Vector3 euler = particleObject.transform.localEulerAngles;

            // Directions not listed here keep the prefab's spawn position and rotation.
            switch (attackDirection)
            {
                case MeleeWeapon.AttackDirection.Down:
                case MeleeWeapon.AttackDirection.Up:
                    euler.y = 90;
                    particleObject.transform.localPosition = new Vector3(0, 1f, -0.45f);
                    break;

                case MeleeWeapon.AttackDirection.Left:
                case MeleeWeapon.AttackDirection.Right:
                    euler.x = 90;
                    euler.y = 90;
                    particleObject.transform.localPosition = new Vector3(0, 1f, -0.45f);
                    break;

                case MeleeWeapon.AttackDirection.DownRight:
                case MeleeWeapon.AttackDirection.UpLeft:
                    euler.x = -45;
                    euler.y = 90;
                    particleObject.transform.localPosition = new Vector3(0, 1f, -0.45f);
                    break;

                case MeleeWeapon.AttackDirection.DownLeft:
                case MeleeWeapon.AttackDirection.UpRight:
                    euler.x = 45;
                    euler.y = 90;
                    particleObject.transform.localPosition = new Vector3(0, 1f, -0.45f);
                    break;
            }

            particleObject.transform.localEulerAngles = euler;
            particleObject.transform.parent = null;
        }
    }

    /// <summary> Starts/Ends defense state </summary>
    public virtual void SetDefense(bool defenseOn)
    {
        if (!characterComponent.IsDead())
        {
            if (defenseOn)
            {
                //Check if the defense is on the rigth time
                if (IsInCombatAnimation())
                {
                    // Defense is only raised in combat mode.
                    animator.SetBool(AnimHashes.DefendBool, true);
                }
                else
                {
                    animator.SetBool(AnimHashes.DefendBool, false);
                }
            }
            else
            {
                animator.SetBool(AnimHashes.DefendBool, false);
            }
        }
    }

    /// <summary> In the case this character executed a Parry Successfully
    /// and is getting bonus
    /// Commanded by the source of a successful Parry
    /// </summary>
    public void PlayParryAnimation()
    {
        animator.SetTrigger(AnimHashes.Parry);
        StopMovement();
    }

    /// <summary> Animation for if the players parry is suscessful </summary>
    public void GotParried()
    {
        animator.SetTrigger(AnimHashes.GotHit);
        animator.SetBool(AnimHashes.GotHitCombo, false);

        characterComponent.StartParryNegativeEffect();
    }

    /// <summary> This will trigger an animation and effect of stun on a character state </summary>
    public void ApplyStunEffect(float stunDuration)
    {
        if (!Mathf.Approximately(stunDuration, 0.0f))
        {
            animator.SetBool(AnimHashes.IsStun, true);
            characterComponent.CreateStunSignalUi();
            // A new stun replaces the remaining time; it does not add to it.
            stunTimer = stunDuration;
            isStunTimerCounting = true;
        }
    }
    
    /// <summary> This will end the animation and effect of stun on a character state </summary>
    private void EndStunEffect()
    {
        animator.SetBool(AnimHashes.IsStun, false);
        characterComponent.CleanStunSignalUi();
        stunTimer = 0f;
        isStunTimerCounting = false;
    }

    public virtual CharacterAudioController getCharacterAudioController()
    {
        return characterAudioController;
    }

    #region ACTIVE_ANIMATION_EVENTS
    /// <summary> Called by animations </summary>
    private void onAnimationEvent(string eventName)
    {
        if (eventName == ANIM_EVENT_SWORD_DRAWN)
        {
            // SwordDrawn and SwordSheated are ignored unless the matching draw or sheathe was
            // requested, so a stray event from a blended clip does not wield or hide the weapon.
            if (equippingWeaponState == EquippingWeaponState.DRAWING)
            {
                if (longRangeWeaponInUse != null)
                {
                    ClearLongRangeWeaponInUse();
                }

                characterComponent.Wield(characterComponent.GetCurrentMeleeWeapon());
            }
        }
        else if (eventName == ANIM_EVENT_SWORD_SHEATED)
        {
            if (equippingWeaponState == EquippingWeaponState.SHEATHING)
            {
                //Hide the old weapon
                characterComponent.GetCurrentMeleeWeapon().HideGraphicObject();
                characterComponent.SetCurrentMeleeWeapon(null);
            }
        }
        else if (eventName == ANIM_EVENT_EFFECTIVE_ATTACK_START)
        {
            if (characterComponent.HasCurrentMeleeWeapon() && characterComponent.GetCurrentMeleeWeapon() is WeaponBase)
            {
                characterComponent.InformEnemyOfImminentAttack(true);
                characterAudioController.PlayAttackSound();
            }
        }
        else if (eventName == ANIM_EVENT_SHOOT_ARROW)
        {
            if (characterComponent.GetCurrentMeleeWeapon() is WeaponBase)
            {
                characterAudioController.PlayAttackSound();
            }
        }
        else if (eventName == ANIM_EVENT_PERFECT_PARRY_START)
        {
            if (characterComponent.GetAttackState() == CharacterComponent.AttackState.CAN_RECEIVE_PARRY)
            {
                characterComponent.ChangeAttackState(CharacterComponent.AttackState.CAN_RECEIVE_PERFECT_PARRY);
            }
        }
        else if (eventName == ANIM_EVENT_PARRY_END)
        {
            if (OnParryChanceOver != null)
            {
                OnParryChanceOver();
            }

            MeleeWeapon meleeWeapon = characterComponent.GetCurrentMeleeWeapon() as MeleeWeapon;
            if (meleeWeapon != null)
            {
                // A null argument means a normal attack; special attacks pass themselves below.
                meleeWeapon.CheckAttackRangeToCauseDamage(null);
            }
            else
            {
                Debug.LogWarning("[AbstractCharacterController] No WeaponComponent found on weapon given!", this);
            }
            
            characterComponent.ChangeAttackState(CharacterComponent.AttackState.CONTINUE_ATTACK_WITH_COMBO);
        }
        else if (eventName == ANIM_EVENT_SPECIAL_ATTACK_HIT)
        {
            MeleeWeapon meleeWeapon = characterComponent.GetCurrentMeleeWeapon() as MeleeWeapon;
            if (meleeWeapon != null)
            {
                if (specialAttackController != null)
                {
                    SpecialAttack.SpecialAttackBase mostRecentSpecialAttack = specialAttackController.GetMostRecentSpecialAttack();
                    if (mostRecentSpecialAttack != null)
                    {
                        SpecialAttack.SpecialAttackHitDetection hitDetectionType = mostRecentSpecialAttack.GetHitDetectitionType();
                        if (hitDetectionType == SpecialAttack.SpecialAttackHitDetection.MELEE_STRIKE)
                        {
                            // OnAttackStart runs first so the target's attack result is defined
                            // before damage is checked.
                            OnAttackStart();
                            meleeWeapon.CheckAttackRangeToCauseDamage(mostRecentSpecialAttack);
                        }
                        else if (hitDetectionType == SpecialAttack.SpecialAttackHitDetection.AREA_DAMAGE)
                        {
                            mostRecentSpecialAttack.CauseHitOnAllWithinHitTrigger();
                        }
                        else
                        {
                            Debug.LogWarning("[AbstractCharacterController] Hit Detection " + hitDetectionType + " is invalid to be called on onAnimationEvent. " +
                                "It should be dealt somewhere else.", this);
                        }
                    }
                    else
                    {
                        Debug.LogError("[AbstractCharacterController] On ANIM_EVENT_SPECIAL_ATTACK_HIT but no SpecialAttack exists anymore!", this);
                    }
                }
                else
                {
                    Debug.LogError("[AbstractCharacterController] There is no SpecialAttackController on " + name + " so why is he running an animation with SPECIAL ATTACK EVENT?", this);
                }
            }
            else
            {
                Debug.LogWarning("[AbstractCharacterController] No WeaponComponent found on weapon given!", this);
            }
        }
        else if (eventName == ANIM_EVENT_EVASION_TIME_START)
        {
            onEvasionTime = true;
        }
        else if (eventName == ANIM_EVENT_EVASION_TIME_END)
        {
            onEvasionTime = false;

            if (OnDodgeEnd != null)
            {
                OnDodgeEnd();
            }
        }
        else if (eventName == ANIM_EVENT_WEAPON_FX_START)
        {
            if (characterComponent.GetCurrentMeleeWeapon().GetGraphicController() != null)
                characterComponent.GetCurrentMeleeWeapon().GetGraphicController().OnFxStart();
        }
        else if (eventName == ANIM_EVENT_WEAPON_FX_END)
        {
            if (characterComponent.GetCurrentMeleeWeapon().GetGraphicController() != null)
                characterComponent.GetCurrentMeleeWeapon().GetGraphicController().OnFxEnd();
        }
        else
        {
            // Unknown events are only reported in debug builds.
            if (Debug.isDebugBuild)
            {
                Debug.LogWarning("[AbstractCharacterController] UnknownEvent:" + eventName + " on character " + name, this);
                HudManager.Instance.CreateFloatingText(gameObject, "UnknownEvent:" + eventName,
                    HudManager.FloatingTextType.DamegeText, 0f, false);
            }
        }
    }
    #endregion

    #region Help FUNCTIONS
    /// <summary>
    /// Called when a step is made by the player on an animation
    /// </summary>
    public void OnAnimationFootstep()
    {
        // This can cause the first step from the idle state to match
        // up later than if you are simply performing a standard walk/run
        if (characterAudioController != null && Time.time - lastTimeFootstepRegistered > 0.125f)
        {
            characterAudioController.PlayFootstep(currentGroundMaterialData);
            lastTimeFootstepRegistered = Time.time;
        }
    }

    /// <summary>Get the current attack direction performed by the animator</summary>
    public MeleeWeapon.AttackDirection GetCurrentAttackDirection()
    {
        // The animator integer must use MeleeWeapon.AttackDirection values.
        return (MeleeWeapon.AttackDirection)animator.GetInteger(AnimHashes.AttackDirection);
    }

    /// <summary>Set the idle type on the animator</summary>
    public void SetIdleType(WeaponData.ClassEnum weaponType)
    {
        // The same enum value is written as a float and an int; both animator parameters must
        // follow the enum order.
        animator.SetFloat(AnimHashes.IdleCombatFloat, (float)weaponType);
        animator.SetInteger(AnimHashes.WeaponType, (int)weaponType);
    }

    /// <summary>Smoothly look at the object given (looking by rigidbody)</summary>
    /// <param name="lookAtParam">Object to be used as a parameter</param>
    public void SetLookAtObject(GameObject lookAtParam)
    {
        objectToLookAt = lookAtParam;
    }

    /// <summary>Looks at target once</summary>
    /// <param name="target">Target</param>
    public void LookAtTargetSmooth_OneCall(GameObject target)
    {
        Vector3 direction = target.transform.position - transform.position;
        direction.y = 0f;
        direction.Normalize();

        SmoothRotation_OneCall(direction);
    }

    /// <summary>Immediately look at target (by SetLookAtObject function)</summary>
    /// <param name="target">Target</param>
    protected void LookAtTargetImmediate(GameObject target)
    {
        Vector3 direction = target.transform.position - transform.position;
        direction.y = 0f;
        direction.Normalize();

        ImmediateRotation(direction);
    }

    /// <summary>Delayed animator bool setter</summary>
    /// <param name="time">Time</param>
    /// <param name="variableId">ID of variable</param>
    /// <param name="value">Value</param>
    public IEnumerator delayedSetAnimator(float time, int variableId, bool value, System.Action callback = null)
    {
        yield return new WaitForSeconds(time);
        animator.SetBool(variableId, value);
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// This function draw the current weapon on the animator and waits for current weapon draw event to
    /// show the weapon.
    /// </summary>
    public IEnumerator DrawWeaponAnimAndWieldWeapon(float time)
    {
        // DrawSword is reasserted every wait until the SwordDrawn event wields the weapon, the
        // state leaves DRAWING, or the weapon is gone. A draw request is therefore not lost if the
        // animator could not take the transition at once.
        do
        {
            animator.SetBool(AnimHashes.DrawSword, true);
            yield return new WaitForSeconds(time);
        }
        while (equippingWeaponState == EquippingWeaponState.DRAWING 
            && characterComponent.HasCurrentMeleeWeapon() && !characterComponent.IsCurrentMeleeWeaponWielded());

        animator.SetBool(AnimHashes.DrawSword, false);
    }

    /// <summary>
    /// This function sheathes the current weapon on the animator and waits for current weapon sheathed event to
    /// hide the weapon.
    /// </summary>
    public IEnumerator SheatheWeaponAnimAndUnwieldWeapon(float time)
    {
        // SheatheSword is reasserted in the same way until SwordSheated clears the weapon.
        // OnSheatheWeapon fires whenever the loop exits, including when another state cancelled
        // it.
        do
        {
            animator.SetBool(AnimHashes.SheatheSword, true);
            yield return new WaitForSeconds(time);
        }
        while (equippingWeaponState == EquippingWeaponState.SHEATHING 
            && characterComponent.HasCurrentMeleeWeapon() && characterComponent.IsCurrentMeleeWeaponWielded());

        animator.SetBool(AnimHashes.SheatheSword, false);

        if (OnSheatheWeapon != null)
        {
            OnSheatheWeapon();
        }
    }

    /// <summary> Force state for equipping melee weapon </summary>
    public void ResetEquippingWeaponState()
    {
        equippingWeaponState = EquippingWeaponState.NONE;
        animator.SetBool(AnimHashes.DrawSword, false);
        animator.SetBool(AnimHashes.SheatheSword, false);
    }

    #region GET_FUNCTIONS
    /// <summary>Get the characterComponent</summary>
    /// <returns>The component defining this character's work</returns>
    public CharacterComponent GetCharacterComponent()
    {
        return characterComponent;
    }

    private void OnNewWeaponSet(WeaponBase weapon)
    {
        if (weapon != null)
        {
            // For example, attack speed 1.2 with weapon speed 0.8 gives 0.96.
            animator.SetFloat(AnimHashes.AttackSpeedMultiplier, attackSpeed * weapon.Item.WeaponData.Speed);
        }
    }
    #endregion

    public bool IsStopped()
    {
        // Animator velocity below 1 unit per second counts as stopped.
        return animator.velocity.sqrMagnitude < 1;
    }

    public bool isSheathingSword()
    {
        return animatorStateInfos[1].fullPathHash == ActionStateManager.SWORDSHEATHE;
    }

    /// <summary> Returns true if enough Ki available and character is not dead, or doing some animation </summary>
    public bool CanAutomaticBlock()
    {
        return characterComponent.IsOnAutomaticBlockMode && !IsDodging();
    }

    /// <summary> Returns true if not dead, or doing some animation </summary>
    public bool CanAttack()
    {
        return !characterComponent.IsDead()
            && !IsDefending()
            && !IsTakingHit()
            && !IsStunned()
            && !IsParrying()
            && !IsDodging()
            && !characterComponent.IsOverParryNegativeEffect();
    }

    /// <summary>
    /// Returns true if not dead, attacking, taking hit or in any other mutually exclusive animations
    /// used when the character is trying to start or already moving, character cannot be moving either when attacking or busy with
    /// special ki attacks
    /// </summary>
    public bool CanMove() {
		return !characterComponent.IsDead()
           && !IsAttacking()
		   && !IsDefending()
		   && !IsTakingHit()
		   && !IsStunned()
           && !IsParrying()
		   && (!IsDodging() || ((animatorStateInfos[0].fullPathHash == ActionStateManager.DODGE) && IsEndingCurrentAnimation(0.7f)))
		   && !characterComponent.IsOverParryNegativeEffect()
           && !IsInSpecialAttack();
    }

    public bool CanDodge()
    {
        return !characterComponent.IsDead()
            && !IsAttacking()
            && !IsDodging()
            && !IsInSpecialAttack();
    }

    public bool IsInCombatAnimation()
    {
        return animator.GetBool(AnimHashes.InCombat);
    }

    public bool IsDefending()
    {
        return (animator.GetBool(AnimHashes.DefendBool) || animator.GetBool(AnimHashes.DefendHit));
    }

    public bool IsDodging()
    {
        // The bool covers the frames between setting the trigger and actually entering the dodge
        // state.
        return animatorStateInfos[0].fullPathHash == ActionStateManager.DODGE || animator.GetBool(AnimHashes.Dodge);
    }

    /// <summary>
    /// Players are evasive only inside the evasion window set by animation events; enemies are
    /// evasive for the whole dodge.
    /// </summary>
    public bool IsOnEvasionTime()
    {
        if (characterComponent.IsPlayer)
        {
            // Player are recognized for movement.
            return IsDodging() && OnEvasionTime;
        }
        else
        {
            // Enemy on the other side. No need to check for evasion animation hash.
            return IsDodging();
        }
    }

    public bool IsParrying()
    {
        return animatorStateInfos[0].fullPathHash == ActionStateManager.PARRY || animator.GetBool(AnimHashes.Parry);
    }

    public bool IsEndingCurrentAnimation(float normalizedTimeThreshold)
    {
        //Returns the normalized time of the current animation, 0 on start and 1 on end
        //This function translate the animation time cycle to establish some close end
        //Usefull for example to setup a transition of an animation to another

        //In case of combo, a "repeat" will infinitely exceed 1f, therefore the fraction of normalized time

        float normalizedTime = GetNormalizedTimeFromCurrentAnim();

        return (normalizedTime > normalizedTimeThreshold);
    }

    public bool IsTakingHit()
    {
        return animatorStateInfos[0].fullPathHash == ActionStateManager.HIT;
    }
    
    public bool IsStunned()
    {
        return (animatorStateInfos[0].fullPathHash == ActionStateManager.STUN || animator.GetBool(AnimHashes.IsStun));
    }

    public float GetNormalizedTimeFromCurrentAnim()
    {
        // This reads the animator directly, not the cached infos, so it can disagree with a cached
        // state check in the same expression.
        return animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
    }

    public void SetBoostMoveSpeed()
    {
        // The flag stops repeated calls from compounding. Speed 3 becomes 4.2 and returns to 3 up
        // to float rounding. A speed set while boosted is divided on reset.
        if (!isOnMoveSpeedBoost)
        {
            NormalMoveSpeed *= BOOST_RATIO;
            CombatMoveSpeed *= BOOST_RATIO;
            isOnMoveSpeedBoost = true;
        }
    }

    public void ResetBoostMoveSpeed()
    {
        if (isOnMoveSpeedBoost)
        {
            NormalMoveSpeed /= BOOST_RATIO;
            CombatMoveSpeed /= BOOST_RATIO;
            isOnMoveSpeedBoost = false;
        }
    }

    /// <summary>Dodges towards the point touched on screen, spending Ki</summary>
    /// <param name="inputPoint">Screen point of the input</param>
    public void Dodge(Vector3 inputPoint)
    {
        if (CanDodge())
        {
            // Ki is checked and spent before the dodge; the warning text is shown only for the
            // player.
            if (characterComponent.GetKi() >= characterComponent.DodgeKiCost)
            {
                characterComponent.AlreadyUsedDodge = true;
                characterComponent.SubtractKi(characterComponent.DodgeKiCost);
                StopMovement();

                Vector3 dodgeDirection;
                RaycastHit hit;
                Ray inputRay = Camera.main.ScreenPointToRay(new Vector3(inputPoint.x, inputPoint.y, 0f));
                if (Physics.Raycast(inputRay, out hit, Mathf.Infinity, BushidoCollision.TappableLayers))
                {
                    dodgeDirection = hit.point - transform.position;
                    dodgeDirection.y = 0f;
                    dodgeDirection.Normalize();
                }
                else
                {
                    // Without a hit under the input point the dodge goes to the character's right.
                    dodgeDirection = transform.right;
                    Debug.Log("[AbstractCharacterController] Raycast didn't collided with anything on dodge input.", this);
                }

                // At 2000 degrees per second a 180 degree turn takes 0.09 s.
                SmoothRotation_OneCall(dodgeDirection, 2000f);
                animeController.PlayOneShot(AnimHashes.Dodge, 0.2f);
            }
            else if (characterComponent.IsPlayer)
            {
                HudManager.Instance.CreateFloatingText(gameObject, "Not enough Ki", Color.red, HudManager.FloatingTextType.Parry, 0f, false);
            }
        }
    }
    #endregion

    #region ATTACK_CALLBACKS
    /// <summary>
    /// This function plans the current attack and decides if that attack will be a parry(ClosedRange) one or not.
    /// </summary>
    public void OnPlanToAttack()
    {
        bool parryable = WillBeParryable(this);

        if (parryable)
        {
            characterComponent.ChangeAttackState(CharacterComponent.AttackState.CAN_RECEIVE_PARRY);
        }
        else
        {
            characterComponent.ChangeAttackState(CharacterComponent.AttackState.CANNOT_RECEIVE_PARRY);
        }
    }

    /// <summary> Deal with slow motion to parry, disable for simultaneous attacks </summary>
    private static bool WillBeParryable(AbstractCharacterController attackerCharacterController)
    {
        bool isParryable;
        if (attackerCharacterController is CharacterBaseController)
        {
            CharacterBaseController attackerCharacterBaseController = attackerCharacterController as CharacterBaseController;
            // Melee command will always be a parry one! But only at the moment. This one needs some update yet.
            isParryable = (attackerCharacterBaseController.NextSpecialAttackSet == null
                || SpecialAttack.SpecialAttacksManager.Instance.CanSpecialAttackBeParried
                    (attackerCharacterBaseController.NextSpecialAttackSet.specialAttackType))
                && !attackerCharacterController.characterComponent.IsPartOfASimultaneousAttack;
        }
        else
        {
            isParryable = true;
        }
        return isParryable;
    }

    /// <summary>
    /// This function is called for event CharacterComponent.OnCommandMadeEvent(); on the OnCommandMade
    /// function. That function is called when this character made an attack command. This is used to
    /// change the state to attacked. To proceed correctly if during some attack action this character
    /// is stunned by an parryAttack type command. If this happens, the attackAction will be canceled and
    /// a negative attack/stun animation will be started.
    /// </summary>
    public void OnAttackStart()
    {
        // Part one of the Dodge functionality on ClossRange logic. This keeps the player evasion state untill the start
        // attack animation event is called.
        if (characterComponent.LockTarget != null && characterComponent.HasCurrentMeleeWeapon())
        {
            // Start main trigger for this character who just made an attack command.
            if (OnCharacterAttackStart != null)
            {
                OnCharacterAttackStart();
            }

            characterComponent.LockTarget.DefineAttackResult(characterComponent, false, 0f);

            characterComponent.AlreadyAttackedWithMeleeWeapon = true;

            WeaponBase weapon = characterComponent.GetCurrentMeleeWeapon();
            if (weapon != null)
            {
                if (weapon.Item.WeaponData.WeaponCategory != WeaponData.CategoryEnum.Blade)
                {
                    characterComponent.AlreadyAttackedWithNoBladeMeleeWeapon = true;
                }

                if (weapon.Item.WeaponData.WeaponCategory != WeaponData.CategoryEnum.Blunt)
                {
                    characterComponent.AlreadyAttackedWithNoBluntMeleeWeapon = true;
                }

                if (weapon.Item.WeaponData.WeaponCategory != WeaponData.CategoryEnum.Pole)
                {
                    characterComponent.AlreadyAttackedWithNoPoleMeleeWeapon = true;
                }
            }
        }
        
        // Slow motion!
        if (GameManager.Instance.UseSlowMotionForParry)
        {
            if (!characterComponent.IsPlayer)
            {
                if (!PlayerController.Instance.IsAttacking())
                {
                    TimeScaleManager.Instance.StartAlternateTimeScale(0.75f, 0.5f, false, false);
                }
            }
            else
            {
                TimeScaleManager.Instance.ResetToNormalSpeedType();
            }
        }
    }

    /// <summary>
    /// This function is called when the attacking proccess for that character has finished and
    /// doens't make any sense anymore and no weapon will be taking hits because the character is no longer
    /// attacking.
    /// </summary>
    public virtual void ClearAttackState()
    {
        // The finish event fires before FX and attack state are cleared.
        if (OnCharacterAttackFinish != null)
        {
            OnCharacterAttackFinish();
        }

        if (characterComponent.GetCurrentMeleeWeapon() != null)
        {
            if (characterComponent.GetCurrentMeleeWeapon().GetGraphicController() != null)
                characterComponent.GetCurrentMeleeWeapon().GetGraphicController().OnFxEnd();
        }

        characterComponent.InformEnemyOfImminentAttack(false);
        characterComponent.ChangeAttackState(CharacterComponent.AttackState.NOT_ATTACKING);
    }
    #endregion

    #region Animation Boolean Test Functions
    public bool IsAttacking()
    {
        return animatorStateInfos[0].tagHash == AnimHashes.AttackTag;
    }

    /// <summary> Normal attack = Attack Many </summary>
    public bool IsNormalAttackAnimationSet()
    {
        return animator.GetBool(AnimHashes.AttackTrigger);
    }

    /// <summary> Special attack set on the animator, either a Ki attack or a melee special </summary>
    public bool IsSpecialAttackAnimationSet()
    {
        return animator.GetBool(AnimHashes.SpecialAttack);
    }

    public void OnLocomotionStart()
    {

    }

    public void OnLocomotionEnd()
    {

    }

    public bool IsDying()
    {
        return animatorStateInfos[0].fullPathHash == ActionStateManager.DEATH;
    }

    /// <summary>Check if player is in idle according to Chaacter Controller</summary>
    public bool isIdle()
    {
        return (animatorStateInfos[0].fullPathHash == ActionStateManager.IDLE);
    }

    public bool isIdleCombat()
    {
        return (animatorStateInfos[0].fullPathHash == ActionStateManager.IDLE_COMBAT);
    }

    public bool isInIdleToRun()
    {
        return animatorStateInfos[0].fullPathHash == ActionStateManager.IDLE_TO_RUN;
    }

    public bool isInRun()
    {
        return animatorStateInfos[0].fullPathHash == ActionStateManager.RUN;
    }

    public bool isInRunToIdle()
    {
        return animatorStateInfos[0].fullPathHash == ActionStateManager.RUN_TO_IDLE;
    }

    /// <summary>
    /// This function determines if this character is in normal locomotion animation state or not.
    /// Es: walk/run
    /// </summary>
    public bool isInNormalLocomotion()
    {
        return isInIdleToRun() || isInRun() || isInRunToIdle();
    }

    /// <summary>
    /// This function determines if this character is in combat locomotion animation state or not.
    /// Es: walk /run with weapon/with a power archvement
    /// </summary>
    public bool isInCombatLocomotion()
    {
        return animatorStateInfos[0].tagHash == AnimHashes.CombatLocomotionTag;
    }

    /// <summary>
    /// This function detemines if this character is in jump or fall animation state.
    /// </summary>
    public bool isInJumpOrFall()
    {
        return animatorStateInfos[0].fullPathHash == ActionStateManager.JUMP
            || animatorStateInfos[0].fullPathHash == ActionStateManager.FALLING
            || animatorStateInfos[0].fullPathHash == ActionStateManager.FALL_SHORT;
    }
    #endregion

    /// <summary> Either if specialattack controller exists and returns if it is in SpecialAttack </summary>
    public bool IsInSpecialAttack()
    {
        return specialAttackController != null && specialAttackController.IsInSpecialAttack();
    }

    /// <summary> Either current special attack is flagged as enabled for rotation to this Character </summary>
    private bool CanRotateOnSpecialAttack()
    {
        // Short-circuiting means the most recent special attack is only read while in a special
        // attack.
        return !IsInSpecialAttack() || specialAttackController.GetMostRecentSpecialAttack().CanRotate();
    }

    /// <summary> Either current special attack is providing invulnerability </summary>
    private bool IsSpecialAttackInvulnerable()
    {
        return IsInSpecialAttack() && specialAttackController.GetMostRecentSpecialAttack().IsInvulnerable();
    }

    /// <summary>
    /// This function calls the animation of this character of dying.
    /// </summary>
    public virtual void Die()
    {
        // The DyingBool guard makes repeated calls do nothing.
        if (!animator.GetBool(AnimHashes.DyingBool))
        {
            // StopMovement must run before the agent is disabled, because its ResetPath needs an
            // active agent.
            StopMovement();
            navMeshAgent.enabled = false;
            animator.SetBool(AnimHashes.DyingBool, true);
        }
    }

    /// <summary>
    /// This function resurrect the character
    /// </summary>
    public void Resurrect(bool playAnimation)
    {
        Reset();

        characterComponent.SetHealth(characterComponent.TotalHealth);

        if (playAnimation)
        {
            SetPrayAnimation(true);
            // The handler unsubscribes itself, so it runs once per subscription.
            OnPrayingAnimationEnd += StopResurrectPraying;
        }
    }

    /// <summary>Stop the praying animation during the resurrect phase</summary>
    private void StopResurrectPraying()
    {
        OnPrayingAnimationEnd -= StopResurrectPraying;
        SetPrayAnimation(false);
    }
    
    /// <summary> This functions resets the character </summary>
    public void Reset()
    {
        if (navMeshAgent != null)
        {
            // The agent is enabled before StopMovement so that ResetPath inside it can run on an
            // active agent.
            navMeshAgent.enabled = true;
            StopMovement();
            navMeshAgent.speed = normalMoveSpeed;
        }

        // The melee weapon is hidden and cleared, along with the lock target.
        if (characterComponent.GetCurrentMeleeWeapon() != null)
        {
            characterComponent.GetCurrentMeleeWeapon().HideGraphicObject();
        }

        characterComponent.SetCurrentMeleeWeapon(null);
        characterComponent.SetLockTarget(null);

        animator.SetBool(AnimHashes.Falling, false);
        animator.SetBool(AnimHashes.FallShort, false);
        animator.SetBool(AnimHashes.FallBig, false);
        animator.SetBool(AnimHashes.DyingBool, false);
        animator.SetLayerWeight(1, 1f);
        
        // Only colliders on this object are re-enabled; children are untouched.
        Array.ForEach(gameObject.GetComponents<BoxCollider>(), element =>
        {
            element.enabled = true;
        });
        Array.ForEach(gameObject.GetComponents<CapsuleCollider>(), element =>
        {
            element.enabled = true;
        });
    }

    /// <summary> Starts call on animator configuring that Ki Power is being invoked </summary>
    public void StartKiPowerInvokation()
    {
        animator.SetBool(AnimHashes.KiPowerInvoking, true);
    }

    /// <summary> Stops call on animator configuring that Ki Power invokation has ended </summary>
    public void StopKiPowerInvokation()
    {
        animator.SetBool(AnimHashes.KiPowerInvoking, false);
    }

    /// <summary> Returns true when current anim on Character is KiPowerInvokation </summary>
    public bool IsInvokingKiPower()
    {
        return animatorStateInfos[0].fullPathHash == ActionStateManager.KiPowerInvokation;
    }

    public virtual void PlayInteractionAnimation(InteractionType type)
    {
        StopMovement();
        animator.SetBool(AnimHashes.InteractionObjects, true);
        animator.SetInteger(AnimHashes.InteractionType, (int)type);
    }

    public virtual void StopInteractionAnimation()
    {
        animator.SetBool(AnimHashes.InteractionObjects, false);
    }

    private void UpdateMoveSpeed()
    {
        // The agent speed follows combat mode. This runs on combat mode changes and from both
        // speed setters.
        if (characterComponent.InCombatMode)
        {
            navMeshAgent.speed = combatMoveSpeed;
        }
        else
        {
            navMeshAgent.speed = normalMoveSpeed;
        }
    }

    public void SetPrayAnimation(bool value)
    {
        animator.SetBool(AnimHashes.Praying, value);
    }

    public void SetupIk(bool ikControlActive, float ikLeftHandWeight, float ikLeftElbowWeight)
    {
        // Ignored entirely when IK is not supported.
        if (supportsIkControl)
        {
            this.ikControlActive = ikControlActive;
            this.ikLeftHandWeight = ikLeftHandWeight;
            this.ikLeftElbowWeight = ikLeftElbowWeight;

            UpdateIk();
        }
    }

    public void UpdateIk()
    {
        if (ikControlActive)
        {
            WeaponBase weapon = characterComponent.GetCurrentMeleeWeapon();
            if (weapon != null)
            {
                // Only these classes get a left-hand target; any other weapon turns IK off until
                // the next SetupIk.
                if (weapon.Item.WeaponData.WeaponClass == WeaponData.ClassEnum.TwoHandedSwift)
                {
                    ikLeftHandTarget = ikLeftHandShortTarget;
                }
                else if (weapon.Item.WeaponData.WeaponClass == WeaponData.ClassEnum.Polearm ||
                    weapon.Item.WeaponData.WeaponClass == WeaponData.ClassEnum.Spear ||
                    weapon.Item.WeaponData.WeaponClass == WeaponData.ClassEnum.TwoHandedBulky)
                {
                    ikLeftHandTarget = ikLeftHandLongTarget;
                }
                else
                {
                    ikLeftHandTarget = null;
                    ikControlActive = false;
                }
            }
            else
            {
                ikControlActive = false;
            }
        }
    }
    
    /// <summary>
    /// Unity calls this per layer that has the IK pass enabled. ikLeftHandTarget is set by UpdateIk
    /// while IK is active.
    /// </summary>
    private void OnAnimatorIK(int layerIndex)
    {
        if (supportsIkControl && ikControlActive)
        {
            animator.SetIKPosition(AvatarIKGoal.LeftHand, ikLeftHandTarget.position);
            animator.SetIKRotation(AvatarIKGoal.LeftHand, ikLeftHandTarget.rotation);
            animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, ikLeftHandWeight);
            animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, ikLeftHandWeight);

            // The elbow hint is optional.
            if (ikLeftElbowTarget != null)
            {
                animator.SetIKHintPosition(AvatarIKHint.LeftElbow, ikLeftElbowTarget.position);
                animator.SetIKHintPositionWeight(AvatarIKHint.LeftElbow, ikLeftElbowWeight);
            }
        }
    }
}
