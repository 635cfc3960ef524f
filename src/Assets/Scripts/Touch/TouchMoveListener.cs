/*
 * Turns EasyTouch gestures into player actions: tap to walk or interact, enemy lock and parry,
 * double-tap dodge, holding a touch on the player to block or aim a bow, swipe attacks, and drive
 * movement. Start subscribes the handlers to EasyTouch and to player and gameplay-state events.
 * OnTouchStart and OnTouchUp then raycast from the touch and call into PlayerController,
 * ItemsCollector and the smart-object interactor. One TouchMovementState field decides what a
 * touch release means, and FixedUpdate keeps steering the player while that field is
 * DriveMovement. A time stamp of the last verified single tap tells single taps from double taps,
 * and every input check asks the GameManager gameplay state, with per-action flags that let some
 * inputs through during cinematics.
 */
using System;
using System.Collections;
using UnityEngine;

public partial class TouchMoveListener : MonoBehaviour
{
    /// <summary>
    /// Height added above the tapped ground point when ExecuteMoveOnTap places the target
    /// indicator.
    /// </summary>
    private const float MOVEMENTTARGET_OFFSET = 0.05f;
    private const float MIN_DISTANCE_TO_DEFENCE = 3.0f;
    private const float SMOOTH_STOP_MOVE = 2.0f;
    private const int IGNORE_RAYCAST_LAYER = 2;
    private const int EVERYTHING_RAYCAST_LAYER = -1;
    private const float GESTURE_THRESHOLD_TO_BE_SWIPE = 550.0f;
    private const float TIME_LIMIT_FINGER_TO_BE_SWIPE = 0.2f;
    /// <summary>
    /// Seconds after a verified single tap during which a new touch counts as a double tap; e.g. a
    /// tap released at 10.0 s and a touch at 10.2 s gives 0.2 &lt; 0.3, so OnTouchStart sends it to
    /// VerifyDoubleTap.
    /// </summary>
    private const float INTERVAL_BETWEEN_SINGLE_TAPS = 0.3f;
    /// <summary>
    /// Shortest drivingDirection that FixedUpdate turns into movement; a shorter vector leaves the
    /// player where it is.
    /// </summary>
    private const float MINIMAL_WALKING_DISTANCE = 0.8f;
    private const float DISTANCE_TO_REACH_OTHER_CHARACTER = 3.0f;
    private const float MINIMAL_INTERACTION_DISTANCE = 2.3f;
    private const float MINIMAL_PICKUP_ITEM_DISTANCE = 1.5f;

    /// <summary>
    /// Touch interaction mode; OnTouchUp branches on it to decide how a released touch ends the
    /// current action. Restricted blocks tap-to-walk in VerifySingleTapToWalkOrInteract and is
    /// entered and left only through FreePlayerMovementState.
    /// </summary>
    public enum TouchMovementState
    {
        Idle,
        Restricted,
        MovingToTapTarget,
        DriveMovement,
        Jump,
        SwipeAttack,
        AimingBow,
        OnDefence
    }
    
    /// <summary>
    /// Prefab instantiated once in Awake; its TapTargetIndicator is reused for every tap and dodge.
    /// </summary>
    [SerializeField]
    GameObject movementTargetPrefab;

    PlayerController playerController;
    ItemsCollector itemsCollector;
    SmartObjects.SmartObjectsInteractor smartObjectsInteractor;
    GameObject trail;
    TapTargetIndicator tapTargetIndicator;

    /// <summary>
    /// Cleared at the end of every touch release in OnTouchUp.
    /// </summary>
    bool onDrivingMovement;
    /// <summary>
    /// Player's driving particle, taken from PlayerComponent in Awake; it is aimed toward the touch
    /// while driving and hidden on each touch release and when gameplay leaves normal play.
    /// </summary>
    GameObject drivingParticle;

    // Reference to the Camera Controller Script, for simplified and/or optimized code access
    CameraController cameraController;

    /// <summary>
    /// Current mode, read by the touch handlers and FixedUpdate and written only through
    /// ChangeTouchMovementState.
    /// </summary>
    TouchMovementState touchMovementState;
    /// <summary>
    /// Holds the first listener to wake; later ones log a warning in Awake and are not stored.
    /// </summary>
    private static TouchMoveListener instance;

    /// <summary>
    /// Written by EnableDriveState, which stores the inverse of the value it is given.
    /// </summary>
    [SerializeField]
    bool restrictDrivePlayer = false;
    /// <summary>
    /// When true, ExecuteSwipeAttack starts no attack; written by setAllAttackState as the inverse
    /// of its argument.
    /// </summary>
    private bool restrictAllAttack = false;

    /// <summary>
    /// Callbacks for other systems, each checked for null before it is raised. onReachedTarget is
    /// raised by stopMove(true), OnBlockInput when the player is touched in combat, OnDodgeInput on
    /// a double tap, OnEnemyTapped when an enemy becomes the lock target, and OnSwipeAttackEnd on
    /// every touch release.
    /// </summary>
    public System.Action<Vector3> onDrivingPlayer;
    public System.Action<Vector3> onReachedTarget;
    public System.Action<MeleeWeapon.AttackDirection> OnSwipeAttack;
    public System.Action OnBlockInput;
    public System.Action OnDodgeInput;
    public System.Action<CharacterComponent> OnEnemyTapped;
    public System.Action OnSwipeAttackEnd;

    public bool canAttack;
    /// <summary>
    /// A tapped enemy or hard object can be locked or parried only when the camera-to-hit distance
    /// is below this value; the limit applies only in third-person view.
    /// </summary>
    [SerializeField] float maxDistanceCamEnemyToLockTarget = 14.0f;

    /// <summary>
    /// Time.time of the last single tap verified in OnTouchUp, first set in Awake;
    /// IsLastSingleTapVerifiedTooRecent measures from it.
    /// </summary>
    float singleTapVerificationDone;
    /// <summary>
    /// Set when a swipe attack starts during the current touch, so the release is not also taken as
    /// a walk tap; reset at the end of OnTouchUp.
    /// </summary>
    bool swipeAttackOnCurrentTouch;

    /// <summary>
    /// Depth from the camera at which the swipe trail is placed when a swipe ends.
    /// </summary>
    [SerializeField] float trailZComponent = 6.0f;

    /// <summary>
    /// Read by FixedUpdate in DriveMovement: its length decides whether the player moves and its
    /// direction steers the player.
    /// </summary>
    Vector3 drivingDirection;
    Vector3 drivingPosition;

    /// <summary>
    /// Set from outside through the properties below. Each flag widens what the player may do only
    /// while the gameplay state is CINEMATIC and has no effect in any other state.
    /// </summary>
    bool canPlayerRespondeAllInputsOnCinematic;
    bool canShowTouchUiOnCinematic;

    bool canResponseBlockInputInCinematic;
    bool canResponseParryInputInCinematic;
    bool canLockEnemyInCinematic;
    bool canResponseDodgeInputInCinematic;

    Plane playerPlane;

    /// <summary>
    /// Returns the listener stored by Awake; it is null until an Awake has run.
    /// </summary>
    public static TouchMoveListener Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Lets all touch input through during cinematics, via CanPlayerReponseToInput.
    /// </summary>
    public bool CanPlayerRespondeAllInputsOnCinematic
    {
        get { return this.canPlayerRespondeAllInputsOnCinematic; }
        set { this.canPlayerRespondeAllInputsOnCinematic = value; }
    }

    /// <summary>
    /// Lets the dodge indicator show during cinematics, via CanShowTouchUi.
    /// </summary>
    public bool CanShowTouchUiOnCinematic
    {
        get { return this.canShowTouchUiOnCinematic; }
        set { this.canShowTouchUiOnCinematic = value; }
    }

    /// <summary>
    /// Lets a touch on the player enter defence during a cinematic.
    /// </summary>
    public bool CanResponseBlockInputInCinematicPropertie
    {
        get { return this.canResponseBlockInputInCinematic; }
        set { this.canResponseBlockInputInCinematic = value; }
    }

    /// <summary>
    /// Lets a tapped enemy become the lock target during a cinematic.
    /// </summary>
    public bool CanLockEnemyInCinematicPropertie
    {
        get { return this.canLockEnemyInCinematic; }
        set { this.canLockEnemyInCinematic = value; }
    }

    /// <summary>
    /// Lets a tapped enemy be parried during a cinematic.
    /// </summary>
    public bool CanResponseParryInputInCinematicPropertie
    {
        get { return this.canResponseParryInputInCinematic; }
        set { this.canResponseParryInputInCinematic = value; }
    }

    /// <summary>
    /// Lets a double tap dodge during a cinematic.
    /// </summary>
    public bool CanResponseDodgeInputInCinematicPropertie
    {
        get { return this.canResponseDodgeInputInCinematic; }
        set { this.canResponseDodgeInputInCinematic = value; }
    }

    /// <summary>
    /// Sets up state that needs no other object's Start. PlayerComponent.Instance is dereferenced
    /// here, so it has to be set before this Awake runs.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogWarning("[TouchMoveListener] TouchMoveListener has multiple instances and it should have only one.", this);
        }

        touchMovementState = TouchMovementState.Idle;
        // Because the stamp starts at the current time, a touch in the first 0.3 s is handled as a
        // double tap.
        singleTapVerificationDone = Time.time;
        swipeAttackOnCurrentTouch = false;

        drivingParticle = PlayerComponent.Instance.DrivingParticle;

        GameObject tapTargetGameObject = Instantiate(movementTargetPrefab);
        tapTargetIndicator = tapTargetGameObject.GetComponent<TapTargetIndicator>();

        playerPlane = new Plane();
    }

    // Use this for initialization
    void Start ()
    {
        cameraController = CameraController.Instance;
        SubscribeEvent();

        playerController = PlayerController.Instance;
        // itemsCollector and smartObjectsInteractor are null if the player lacks those components;
        // each later use checks for null.
        itemsCollector = playerController.gameObject.GetComponent<ItemsCollector>();
        smartObjectsInteractor = playerController.gameObject.GetComponent<SmartObjects.SmartObjectsInteractor>();
        GameManager.Instance.OnGameplayStateChange += GamePlayStateChanged;

        // The player stop and dodge-end events are hooked only when an indicator exists, because
        // their handlers only end its animation.
        if (tapTargetIndicator != null)
        {
            if (playerController != null)
            {
                playerController.OnStopMovement += OnPlayerStopMovement;
                playerController.OnDodgeEnd += OnPlayerDodgeEnd;
            }
            // Puts the indicator in its ended state with the normal colour before any tap.
            tapTargetIndicator.PlayEndAnimation();
            tapTargetIndicator.SetNormalColor(true);
        }
    }

    /// <summary>
    /// Removes the handlers added in Start, so static EasyTouch events and the game manager stop
    /// calling into this object.
    /// </summary>
    void OnDestroy()
    {
        //Unsubscribes the stopMove from being called by the event OnStopMovement
        if (playerController != null)
        {
            playerController.OnStopMovement -= OnPlayerStopMovement;
        }
        
        UnsubscribeEvent();

        if (GameManager.Instance != null)
        {
            GameManager.Instance.OnGameplayStateChange -= GamePlayStateChanged;
        }
    }

    /// <summary>
    /// True in GAMEPLAY, or in CINEMATIC when canPlayerRespondeAllInputsOnCinematic is set; every
    /// other state blocks input. The Can…InCinematic checks below are true only in CINEMATIC, so
    /// callers join them to this one with or.
    /// </summary>
    bool CanPlayerReponseToInput()
    {
        return GameManager.GetGameplayState() == GameManager.GameplayState.GAMEPLAY || (GameManager.GetGameplayState() == GameManager.GameplayState.CINEMATIC && this.canPlayerRespondeAllInputsOnCinematic == true);
    }

    /// <summary>
    /// Uses the same rule as CanPlayerReponseToInput, with the flag for showing touch feedback.
    /// </summary>
    bool CanShowTouchUi()
    {
        return GameManager.GetGameplayState() == GameManager.GameplayState.GAMEPLAY || (GameManager.GetGameplayState() == GameManager.GameplayState.CINEMATIC && this.canShowTouchUiOnCinematic == true);
    }

    bool CanResponseBlockInputInCinematic()
    {
        return GameManager.GetGameplayState() == GameManager.GameplayState.CINEMATIC && this.canResponseBlockInputInCinematic == true;
    }

    bool CanResponseParryInputInCinematic()
    {
        return GameManager.GetGameplayState() == GameManager.GameplayState.CINEMATIC && this.canResponseParryInputInCinematic == true;
    }

    bool CanResponseDodgeInputInCinematic()
    {
        return GameManager.GetGameplayState() == GameManager.GameplayState.CINEMATIC && this.canResponseDodgeInputInCinematic == true;
    }

    bool CanLockEnemyInCinematic()
    {
        return GameManager.GetGameplayState() == GameManager.GameplayState.CINEMATIC && this.canLockEnemyInCinematic == true;
    }

    /// <summary>
    /// If a trail exists, moves it to the world point under the finger at trailZComponent depth.
    /// DestroyTrail, started by name, then removes it half a second later.
    /// </summary>
    void OnSwipeEnd(Gesture gesture)
    {
        if(trail != null)
        {
            trail.transform.position = gesture.GetTouchToWorldPoint(trailZComponent);
            StartCoroutine("DestroyTrail");
        }
    }

    /// <summary>
    /// Starts a melee attack in the swipe direction. This needs the player in its combat animation,
    /// attacks not restricted, and no bow being aimed. A held defence is dropped first, and
    /// swipeAttackOnCurrentTouch makes OnTouchUp skip tap handling for this touch.
    /// </summary>
    void ExecuteSwipeAttack(Gesture gesture)
    {
        if (playerController.IsInCombatAnimation())
        {
            if (!restrictAllAttack &&
                touchMovementState != TouchMovementState.AimingBow)
            {
                if (touchMovementState == TouchMovementState.OnDefence)
                {
                    playerController.SetDefense(false);
                }

                ChangeTouchMovementState(TouchMovementState.SwipeAttack);

                MeleeWeapon.AttackDirection attackDirection = ConvertSwipeToAttackDirection(gesture.swipe);
                playerController.AttackAnimation(attackDirection, gesture.swipeVector);
                swipeAttackOnCurrentTouch = true;
            }
        }
    }

    /// <summary>
    /// Maps the eight EasyTouch swipe directions one to one onto melee attack directions; any other
    /// value logs a warning and falls back to Down.
    /// </summary>
    MeleeWeapon.AttackDirection ConvertSwipeToAttackDirection(EasyTouch.SwipeDirection swipeDirection)
    {
        MeleeWeapon.AttackDirection attackDirection;

        switch (swipeDirection)
        {
            case EasyTouch.SwipeDirection.Down:
                attackDirection = MeleeWeapon.AttackDirection.Down;
                break;
            case EasyTouch.SwipeDirection.DownLeft:
                attackDirection = MeleeWeapon.AttackDirection.DownLeft;
                break;
            case EasyTouch.SwipeDirection.DownRight:
                attackDirection = MeleeWeapon.AttackDirection.DownRight;
                break;
            case EasyTouch.SwipeDirection.Left:
                attackDirection = MeleeWeapon.AttackDirection.Left;
                break;
            case EasyTouch.SwipeDirection.Right:
                attackDirection = MeleeWeapon.AttackDirection.Right;
                break;
            case EasyTouch.SwipeDirection.Up:
                attackDirection = MeleeWeapon.AttackDirection.Up;
                break;
            case EasyTouch.SwipeDirection.UpLeft:
                attackDirection = MeleeWeapon.AttackDirection.UpLeft;
                break;
            case EasyTouch.SwipeDirection.UpRight:
                attackDirection = MeleeWeapon.AttackDirection.UpRight;
                break;
            default:
                Debug.LogWarning("[TouchMoveListener] SwipeDirection given (" + swipeDirection + ") not recognized.", this);
                attackDirection = MeleeWeapon.AttackDirection.Down;
                break;
        }
        
        return attackDirection;
    }

    /// <summary>
    /// True while fewer than INTERVAL_BETWEEN_SINGLE_TAPS seconds have passed since the last
    /// verified single tap.
    /// </summary>
    bool IsLastSingleTapVerifiedTooRecent()
    {
        return Time.time - singleTapVerificationDone < INTERVAL_BETWEEN_SINGLE_TAPS;
    }

    /// <summary>
    /// Handles a finger landing; touches with more than one finger do nothing here. A touch soon
    /// after a verified tap becomes a double tap. Otherwise, a touch on the player blocks when in
    /// combat, or begins bow aiming outside combat.
    /// </summary>
    void OnTouchStart(Gesture gesture)
    {
        if (gesture.touchCount == 1)
        {

            // A collectable picked by an earlier tap is dropped as soon as a new touch starts.
            if (itemsCollector != null && itemsCollector.GetDumbItemToCollect() != null)
            {
                itemsCollector.SetDumbItemToCollect(null);
            }

            // The double-tap path is skipped while defending, so the touch goes through the block
            // checks instead.
            if(IsLastSingleTapVerifiedTooRecent() && touchMovementState != TouchMovementState.OnDefence)
            {
                VerifyDoubleTap(gesture);
            }
            else
            {
                RaycastHit hit;
                // Only the clickable invisible layer is tested here, so only colliders on it can
                // start a block or an aim.
                if (CastRaycast(gesture, out hit, BushidoCollision.ClickableInvisibleLayer))
                {
                    if (hit.collider.tag == Tags.Player.ToString())
                    {
                        // In combat animation, touching the player blocks. OnBlockInput fires even
                        // when input is disallowed, so listeners learn of every attempt.
                        if (touchMovementState != TouchMovementState.OnDefence && playerController.IsInCombatAnimation())
                        {
                            // stopMove halts any walk so the player defends in place.
                            if (CanPlayerReponseToInput() || CanResponseBlockInputInCinematic())
                            {
                                ChangeTouchMovementState(TouchMovementState.OnDefence);
                                playerController.SetDefense(true);
                                stopMove();
                            }

                            if(OnBlockInput != null)
                            {
                                OnBlockInput();
                            }
                        }
                        else if (touchMovementState != TouchMovementState.AimingBow && !playerController.IsInCombatAnimation() && 
                                 PlayerComponent.Instance.GetLongRangeWeapon() != null && CanPlayerReponseToInput())
                        {
                            // The state becomes AimingBow whether or not preparation starts, so
                            // the release always goes through the AimingBow branch of OnTouchUp.
                            ChangeTouchMovementState(TouchMovementState.AimingBow);
                            if (playerController.HasLongRangeWeaponAvailable())
                            {
                                playerController.StartLongRangePreparation();
                            }
                            else
                            {
                                // When no long-range weapon is available, the two weapon slots
                                // pick the message; a slot that does not hold a LongRangeWeapon
                                // gives null.
                                LongRangeWeapon primaryLongRangeWeapon = (PlayerComponent.Instance.PrimaryWeapon != null ? PlayerComponent.Instance.PrimaryWeapon as LongRangeWeapon : null);
                                LongRangeWeapon secondaryLongRangeWeapon = (PlayerComponent.Instance.SecondaryWeapon != null ? PlayerComponent.Instance.SecondaryWeapon as LongRangeWeapon : null);

                                // Broken primary: asks for arrows only if an intact secondary bow
                                // has no ammunition, and otherwise reports the weapon broken.
                                // Intact but empty primary: asks for arrows. Intact primary with
                                // ammunition: no message.
                                if (primaryLongRangeWeapon != null)
                                {
                                    if (primaryLongRangeWeapon.IsBroken())
                                    {
                                        if(secondaryLongRangeWeapon != null && !secondaryLongRangeWeapon.IsBroken() && 
                                           !secondaryLongRangeWeapon.HasAmmunition())
                                        {
                                            NotifyManager.Instance.ShowSimplePushNotification("You need arrows!", UISimplePushNotification.SimpleNotificationStartPosition.Right);
                                        }
                                        else
                                        {
                                            NotifyManager.Instance.ShowSimplePushNotification("Weapon is broken!", UISimplePushNotification.SimpleNotificationStartPosition.Right);
                                        }
                                    }
                                    else if(!primaryLongRangeWeapon.HasAmmunition()){
                                        NotifyManager.Instance.ShowSimplePushNotification("You need arrows!", UISimplePushNotification.SimpleNotificationStartPosition.Right);
                                    }   
                                }
                                else
                                {
                                    // With no long-range primary, the secondary decides: intact
                                    // and empty asks for arrows, and any other case reports it
                                    // broken.
                                    if(!secondaryLongRangeWeapon.IsBroken() && !secondaryLongRangeWeapon.HasAmmunition())
                                    {
                                        NotifyManager.Instance.ShowSimplePushNotification("You need arrows!", UISimplePushNotification.SimpleNotificationStartPosition.Right);
                                    }
                                    else
                                    {
                                        NotifyManager.Instance.ShowSimplePushNotification("Weapon is broken!", UISimplePushNotification.SimpleNotificationStartPosition.Right);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ends the action the touch began, chosen by the current state, then clears the per-touch
    /// flags. A drive stops moving, a defence is lowered, a bow shoots or is unprepared, and a
    /// swipe attack returns to Idle. Only in Idle or MovingToTapTarget can a release become a walk
    /// or interact tap.
    /// </summary>
    void OnTouchUp(Gesture gesture)
    {
        if (touchMovementState == TouchMovementState.DriveMovement)
        {
            // If input is blocked the state stays DriveMovement, though the per-touch flags below
            // are still reset.
            if (CanPlayerReponseToInput())
            {
                ChangeTouchMovementState(TouchMovementState.Idle);
                DrivingInputReleased();
            }
        }
        else if(touchMovementState == TouchMovementState.OnDefence)
        {
            playerController.SetDefense(false);
            ChangeTouchMovementState(TouchMovementState.Idle);
        }
        else if(touchMovementState == TouchMovementState.AimingBow)
        {
            // Shoots when the weapon is ready and the sighted target is an enemy or nothing is
            // sighted; a ready bow aimed at a non-enemy is lowered instead.
            if(playerController.IsLongRangeWeaponReady() && 
               (playerController.IsLongRangeTargetOnSightAnEnemy() || !playerController.HasLongRangeTargetOnSight()))
            {
                playerController.ShootLongRangeWeapon();
            }
            else
            {
                playerController.UnprepareLongRangeWeapon();
            }
            ChangeTouchMovementState(TouchMovementState.Idle);
        }
        else if(touchMovementState == TouchMovementState.SwipeAttack)
        {
            ChangeTouchMovementState(TouchMovementState.Idle);
        }
        else if(touchMovementState == TouchMovementState.Idle || touchMovementState == TouchMovementState.MovingToTapTarget)
        {
            // A release counts as a tap only for one finger, outside the double-tap window, and
            // when no swipe attack happened on this touch. The time stamp set after it opens the
            // window for a following double tap.
            if (gesture.touchCount == 1 && !IsLastSingleTapVerifiedTooRecent() && !swipeAttackOnCurrentTouch)
            {
                VerifySingleTapToWalkOrInteract(gesture);
                singleTapVerificationDone = Time.time;
            }
        }
        else
        {
            Debug.LogWarning("[TouchMovementListener] No TouchUp implementation done for state: " + touchMovementState);
        }

        // These resets run on every release, whatever the state was.
        if (drivingParticle != null)
        {
            drivingParticle.SetActive(false);
        }
        
        swipeAttackOnCurrentTouch = false;
        if (OnSwipeAttackEnd != null)
        {
            OnSwipeAttackEnd();
        }
        onDrivingMovement = false;
    }

    /// <summary>
    /// Raycasts the tap and uses the hit collider's tag to decide among walking, locking or
    /// parrying an enemy, using a smart object, or collecting an item. The branches only set
    /// shouldMove and the optional item or smart object, and one check at the end starts the walk.
    /// </summary>
    void VerifySingleTapToWalkOrInteract(Gesture gesture)
    {
        RaycastHit hit;
        int layers;
        // In combat the player layer is left out of the ray, so taps pass through the player to
        // whatever lies behind it.
        if (playerController.IsInCombatAnimation())
        {
            layers = BushidoCollision.TappableLayers;
        }
        else
        {
            layers = (BushidoCollision.TappableLayers | BushidoCollision.PlayerLayer);
        }

        if (CastRaycast(gesture, out hit, layers))
        {
            bool shouldMove = false;
            DumbCollectableItemComponent dumbItemToPickUp = null;
            SmartObjects.SmartObject smartObjectToInteract = null;

            //Check against Tags to see which is the correct tapping response
            if (hit.collider.tag == Tags.Ground.ToString())
            {
                if (InputManager.Instance.TouchForMovementOn && CanPlayerReponseToInput())
                {
                    shouldMove = true;
                }
            }
            else if (hit.collider.tag == Tags.Enemy.ToString() || hit.collider.tag == Tags.HardObject.ToString())
            {
                // Lock and parry need the hit closer to the camera than
                // maxDistanceCamEnemyToLockTarget, unless the camera is not third person. This
                // branch never sets shouldMove, so tapping an enemy never walks the player.
                if (hit.distance < maxDistanceCamEnemyToLockTarget || !cameraController.IsOnThirdPersonCamera())
                {
                    TapReceiver charTapReceiver = DeduceCharacterTapped(gesture, hit);

                    PlayerComponent playerComponent = playerController.getPlayerComponent();
                    if (playerComponent != null)
                    {
                        if (charTapReceiver != null)
                        {
                            if (charTapReceiver.CharacterComponentOwner != null)
                            {
                                if (!playerComponent.HasLockTargetOf(charTapReceiver.CharacterComponentOwner))
                                {
                                    if (!charTapReceiver.CharacterComponentOwner.IsDead())
                                    {
                                        Vector3 playerPosition = playerComponent.transform.position;
                                        // Only vertical separation is compared; e.g. player at y 0
                                        // and enemy at y 2.5 gives 2.5, which is not under 2, so a
                                        // floating text says the target can't be locked.
                                        float distanceToDistantEnemy = Mathf.Abs(playerPosition.y - charTapReceiver.transform.position.y);

                                        if (distanceToDistantEnemy < 2.0f)
                                        {
                                            if (CanLockEnemyInCinematic() || CanPlayerReponseToInput())
                                            {
                                                playerComponent.SetLockTarget(charTapReceiver.CharacterComponentOwner);
                                                if (OnEnemyTapped != null)
                                                {
                                                    OnEnemyTapped(charTapReceiver.CharacterComponentOwner);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (CanPlayerReponseToInput())
                                            {
                                                HudManager.Instance.CreateFloatingText(charTapReceiver.CharacterComponentOwner.gameObject, "Target on a different height.\nCan't lock it!", HudManager.FloatingTextType.NONE, 0.0f, true);
                                            }
                                        }
                                    }
                                }

                                // The parry runs whether or not the lock above happened, but not
                                // under the duel camera; the perfect-parry flag comes from the
                                // tapped character.
                                if (!CameraController.Instance.IsOnDuelCamera() && charTapReceiver.CharacterComponentOwner.CanReceiveAnyParryFromAttack())
                                {
                                    if ((CanResponseParryInputInCinematic() || CanPlayerReponseToInput()))
                                    {
                                        playerComponent.SetParryTo(charTapReceiver.CharacterComponentOwner, charTapReceiver.CharacterComponentOwner.CanReceivePerfectParry());
                                    }
                                }
                            }
                            else
                            {
                                Debug.LogError("[TouchMoveListener] Can't interact with " + hit.transform.name + " because there is no CharacterComponentOwner assigned on its InputReceiver.", this);
                            }
                        }
                        else
                        {
                            Debug.LogError("[TouchMoveListener] Could not find CharacterInputReceiver on " + hit.collider.name, this);
                        }
                    }
                    else
                    {
                        Debug.LogError("[TouchMoveListener] PlayerController given does not have PlayerComponent attached to it.", this);
                    }
                }
            }
            else if (hit.collider.tag == Tags.Player.ToString())
            {
                TapReceiver smartObjectTapReceiver = null;

                RaycastHit[] hits;

                // A tap that reaches the player looks along the same ray for a smart object on the
                // clickable layer, taking the first one in the returned array.
                CastRaycastAll(gesture, out hits, BushidoCollision.ClickableInvisibleLayer);

                if (hits.Length > 0)
                {
                    string smartObjectTag = EnumUtils.ParseToString(Tags.SmartObject);

                    for (int i = 0; i < hits.Length; i++)
                    {
                        if (hits[i].transform.tag == smartObjectTag)
                        {
                            smartObjectTapReceiver = hits[i].transform.GetComponent<TapReceiver>();
                            break;
                        }
                    }
                }

                // With no smart object, a tap on the player starts bow aiming when a long-range
                // weapon is available outside combat, and never walks.
                if(smartObjectTapReceiver == null)
                {
                    if (CanPlayerReponseToInput())
                    {
                        if (playerController.HasLongRangeWeaponAvailable() && touchMovementState != TouchMovementState.AimingBow && !playerController.IsInCombatAnimation())
                        {
                            ChangeTouchMovementState(TouchMovementState.AimingBow);
                            playerController.StartLongRangePreparation();
                        }

                        shouldMove = false;
                    }
                }
                else
                {
                    // A smart object behind the player makes the player walk. It is passed on only
                    // if its interaction is enabled; otherwise the walk goes to the hit point.
                    if (CanPlayerReponseToInput())
                    {
                        smartObjectToInteract = ValidateSmartObjectToHappenOnTap(smartObjectTapReceiver);
                        shouldMove = true;
                    }
                }
            }
            else if (hit.collider.tag == Tags.SmartObject.ToString())
            {
                if (CanPlayerReponseToInput())
                {
                    // A smart object without a TapReceiver still makes the player walk to the hit
                    // point.
                    TapReceiver smartObjectTapReceiver = hit.collider.GetComponent<TapReceiver>();
                    if(smartObjectTapReceiver != null)
                    {
                        smartObjectToInteract = ValidateSmartObjectToHappenOnTap(smartObjectTapReceiver);
                    }

                    shouldMove = true;
                }
            }
            else if (hit.collider.tag == Tags.DumbCollectableItem.ToString() && hit.collider.GetComponent<DumbCollectableItemComponent>() != null)
            {
                // The item tag counts only with a DumbCollectableItemComponent on the collider;
                // without one the hit falls through to the generic branch below.
                if (CanPlayerReponseToInput())
                {
                    dumbItemToPickUp = hit.collider.GetComponent<DumbCollectableItemComponent>();
                    shouldMove = true;
                }
            }
            else
            {
                // Any other tag walks the player to the hit point.
                if (CanPlayerReponseToInput())
                {
                    shouldMove = true;
                }
            }

            // The Restricted state or blocked input cancels the walk even when a branch asked for
            // it.
            if (shouldMove && touchMovementState != TouchMovementState.Restricted && CanPlayerReponseToInput())
            {
                ChangeTouchMovementState(TouchMovementState.MovingToTapTarget);
                ExecuteMoveOnTap(hit.point, dumbItemToPickUp, smartObjectToInteract);

                if (Debug.isDebugBuild == true)
                {
                    Debug.DrawLine(playerController.transform.position, hit.point, Color.white, 3.0f);
                }
            }
        }
    }

    /// <summary>
    /// Returns the receiver's smart object only when it exists and allows interaction. Otherwise it
    /// returns null, and ExecuteMoveOnTap then walks to the point instead.
    /// </summary>
    SmartObjects.SmartObject ValidateSmartObjectToHappenOnTap(TapReceiver tapReceiver)
    {
        SmartObjects.SmartObject smartObjectToInteract;
        if (tapReceiver.SmartObject != null && tapReceiver.SmartObject.IsInteractionEnabled())
        {
            smartObjectToInteract = tapReceiver.SmartObject;
        }
        else
        {
            smartObjectToInteract = null;
        }

        return smartObjectToInteract;
    }

    /// <summary>
    /// Picks which enemy a tap meant when several clickable colliders lie under the finger,
    /// starting from the direct hit. If the direct hit can't be parried, the first other enemy that
    /// can be wins. Until then, if the direct hit is already targeted, each untargeted enemy met
    /// replaces the choice, so the last one seen is kept. With one or no clickable hit, it returns
    /// the direct hit's receiver, which may be null.
    /// </summary>
    TapReceiver DeduceCharacterTapped(Gesture gesture, RaycastHit hit)
    {
        TapReceiver charTapReceiver;
        RaycastHit[] hits;
        if (CastRaycastAll(gesture, out hits, BushidoCollision.ClickableInvisibleLayer))
        {
            if (hits.Length > 1)
            {
                TapReceiver hitTapReceiver = hit.collider.GetComponent<TapReceiver>();
                charTapReceiver = hitTapReceiver;

                // Assumes the direct hit carries a TapReceiver with an owner whenever there are
                // several clickable hits.
                if (!hitTapReceiver.CharacterComponentOwner.CanReceiveAnyParryFromAttack())
                {
                    for (int i = 0; i < hits.Length; i++)
                    {
                        if (hits[i].collider.tag == Tags.Enemy.ToString())
                        {
                            TapReceiver currentTapReceiving = hits[i].collider.GetComponent<TapReceiver>();

                            if (currentTapReceiving != null && currentTapReceiving != hitTapReceiver)
                            {
                                if (currentTapReceiving.CharacterComponentOwner.CanReceiveAnyParryFromAttack())
                                {
                                    charTapReceiver = currentTapReceiving;
                                    break;
                                }
                                else if (!currentTapReceiving.CharacterComponentOwner.IsBeingTargeted())
                                {
                                    if (hitTapReceiver.CharacterComponentOwner.IsBeingTargeted())
                                    {
                                        charTapReceiver = currentTapReceiving;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                charTapReceiver = hit.collider.GetComponent<TapReceiver>();
            }
        }
        else
        {
            charTapReceiver = hit.collider.GetComponent<TapReceiver>();
        }

        return charTapReceiver;
    }

    /// <summary>
    /// Records what to do on arrival, then moves; any earlier collectable or smart object is
    /// replaced or cleared on every call. A smart object moves the player to its approach
    /// transform. Otherwise the player walks to the tapped point only if CanMove allows, and the
    /// indicator is placed there.
    /// </summary>
    void ExecuteMoveOnTap(Vector3 toPosition, DumbCollectableItemComponent dumbCollectableItemToPickUp, SmartObjects.SmartObject smartObjectToHappen)
    {
        if (dumbCollectableItemToPickUp != null && itemsCollector != null)
        {
            itemsCollector.SetDumbItemToCollect(dumbCollectableItemToPickUp);
        }
        else if (itemsCollector != null)
        {
            itemsCollector.SetDumbItemToCollect(null);
        }

        if (smartObjectToHappen != null && smartObjectsInteractor != null)
        {
            smartObjectsInteractor.SetSmartObjectToInteract(smartObjectToHappen);
            playerController.AutoMove(smartObjectToHappen.GetApproachTransform(), smartObjectToHappen.NeedOrientationOnApproaching());
        }
        else
        {
            if (smartObjectsInteractor != null)
            {
                smartObjectsInteractor.CleanSmartObjectToInteract();
            }

            if(playerController.CanMove())
            {
                playerController.AutoMove(toPosition);

                if(tapTargetIndicator != null)
                {
                    //Sets target position indicator
                    tapTargetIndicator.transform.position = toPosition + Vector3.up * MOVEMENTTARGET_OFFSET;
                    tapTargetIndicator.PlayStartAnimation();
                    tapTargetIndicator.SetNormalColor(true);
                }
                else
                {
                    Debug.LogError("[TouchMoveListener] tapTargetIndicator is null!", this);
                }
            }
        }
    }
    
    /// <summary>
    /// A double tap passes the touch's screen position to Dodge, only in combat mode when the
    /// player can dodge. OnDodgeInput is raised before the input check, so it fires even when the
    /// dodge itself is blocked. The indicator plays where it last stood, since its position is not
    /// changed here.
    /// </summary>
    void VerifyDoubleTap(Gesture gesture)
    {
        if (playerController.getPlayerComponent().InCombatMode && playerController.CanDodge())
        {
            if(OnDodgeInput != null)
            {
                OnDodgeInput();
            }
            if (CanPlayerReponseToInput() || CanResponseDodgeInputInCinematic())
            {
                playerController.Dodge(gesture.position);
            }
            if (CanShowTouchUi())
            {
                if(tapTargetIndicator != null)
                {
                    tapTargetIndicator.PlayStartAnimation();
                    tapTargetIndicator.SetNormalColor(false);

                }
                else
                {
                    Debug.LogError("[TouchMoveListener] tapTargetIndicator is null!", this);
                }
            }
        }
    }

    /// <summary>
    /// Stops the player's movement; OnTouchUp calls it when a drive touch is released.
    /// </summary>
    public void DrivingInputReleased()
    {
        playerController.StopMovement();
    }

    /// <summary>
    /// Ends the tap indicator's animation when the player stops moving; hooked in Start.
    /// </summary>
    void OnPlayerStopMovement()
    {
        if(tapTargetIndicator != null)
        {
            tapTargetIndicator.PlayEndAnimation();
        }
    }

    /// <summary>
    /// Ends the tap indicator's animation when a dodge finishes; hooked in Start.
    /// </summary>
    void OnPlayerDodgeEnd()
    {
        if(tapTargetIndicator != null)
        {
            tapTargetIndicator.PlayEndAnimation();
        }
    }

    /// <summary>
    /// Steers the player each physics step while driving by aiming AutoMove two units ahead along
    /// drivingDirection. E.g. drivingDirection (3,0,4) has length 5, passes the 0.8 minimum, and
    /// targets the player position plus (1.2,0,1.6).
    /// </summary>
    void FixedUpdate()
    {
        if(CanPlayerReponseToInput() && touchMovementState == TouchMovementState.DriveMovement && InputManager.Instance.TouchForMovementOn)
        {
            float magnitude = drivingDirection.magnitude;

            if (magnitude < MINIMAL_WALKING_DISTANCE)
            {
                return;
            }
            else
            {
                playerController.AutoMove(playerController.transform.position + drivingDirection.normalized * 2.0f);
            }
        }
    }
    
    /// <summary>
    /// Projects the player position into screen space with Camera.main.
    /// </summary>
    public Vector3 getPlayerScreenPosition()
    {
        return Camera.main.WorldToScreenPoint(playerController.transform.position);
    }

    /// <summary>
    /// Finds the ground point under a touch. From all ground, default and water hits within 200
    /// units along the game camera ray, it keeps surfaces whose normal dot up exceeds 0.4 and picks
    /// the one closest in height to the player. E.g. hits at y 0.2 and y 5 with the player at y 0
    /// pick y 0.2. With no such hit it falls back to GetTouchToWorldPoint relative to the player,
    /// set 0.1 above the player's height.
    /// </summary>
    public static Vector3 GetWorldPositionHitOnGround(Gesture gesture)
    {
        bool validPointFound;

        Ray rayMousePosition = CameraController.Instance.GameCamera.ScreenPointToRay(gesture.position);
        Vector3 pointHitOnGround = Vector3.zero;

        RaycastHit[] hits = Physics.RaycastAll(rayMousePosition, 200.0f, BushidoCollision.GroundLayer | BushidoCollision.DefaultLayer | BushidoCollision.WaterLayer);

        if (hits.Length > 0)
        {
            validPointFound = false;
            float closestPointDifference = Mathf.Infinity;
            int closestPointFoundIndex = -1;

            for (int i = 0; i < hits.Length; i++)
            {
                float normalAngleDifferent = Vector3.Dot(hits[i].normal, Vector3.up);

                if(normalAngleDifferent > 0.4f)
                {
                    float heightDifferenceBetweenPlayerAndGround = Mathf.Abs(hits[i].point.y - PlayerController.Instance.transform.position.y);

                    if (heightDifferenceBetweenPlayerAndGround < closestPointDifference)
                    {
                        closestPointDifference = heightDifferenceBetweenPlayerAndGround;
                        closestPointFoundIndex = i;
                    }
                }
            }

            if (closestPointFoundIndex > -1)
            {
                validPointFound = true;
                pointHitOnGround = hits[closestPointFoundIndex].point;
            }
        }
        else
        {
            validPointFound = false;
        }

        if (validPointFound == false)
        {
            pointHitOnGround = gesture.GetTouchToWorldPoint(PlayerController.Instance.transform.position);
            pointHitOnGround.y = PlayerController.Instance.transform.position.y + 0.1f;
        }

        return pointHitOnGround;
    }

    /// <summary>
    /// Turns the driving particle horizontally from the player toward the ground point under the
    /// touch and shows it. The y component is zeroed so the rotation stays level.
    /// </summary>
    void UpdateDrivingParticlePosition(Gesture gesture)
    {
        Vector3 pointHitOnGround = GetWorldPositionHitOnGround(gesture);

        Vector3 drivingParticlePosition = pointHitOnGround - playerController.transform.position;
        drivingParticlePosition.y = 0.0f;

        drivingParticle.transform.rotation = Quaternion.LookRotation(drivingParticlePosition);

        drivingParticle.SetActive(true);
    }

    /// <summary>
    /// Entering a cinematic, an interaction or pause resets the mode to Idle and hides the driving
    /// particle, so the next touch release doesn't resume a held action.
    /// </summary>
    void GamePlayStateChanged(GameManager.GameplayState previousGameplayState, GameManager.GameplayState newGameplayState)
    {
        if(newGameplayState == GameManager.GameplayState.CINEMATIC ||
           newGameplayState == GameManager.GameplayState.PLAYER_ON_INTERACTION ||
           newGameplayState == GameManager.GameplayState.PAUSE)
        {
            ChangeTouchMovementState(TouchMovementState.Idle);

            if (drivingParticle != null)
            {
                drivingParticle.SetActive(false);
            }
        }
    }
    
    /// <summary>
    /// Stops the player; with isReached it also raises onReachedTarget with the player's position.
    /// </summary>
    public void stopMove(bool isReached = false)
    {
        playerController.StopMovement();

        if(isReached == true)
        {
            if(onReachedTarget != null)
            {
                onReachedTarget(playerController.transform.position);
            }
        }
    }
    
    /// <summary>
    /// false puts the listener in Restricted, which blocks tap-to-walk. true returns to Idle only
    /// if the listener was Restricted, leaving any other mode as it is.
    /// </summary>
    public void FreePlayerMovementState(bool free)
    {
        if(free)
        {
            if(touchMovementState == TouchMovementState.Restricted)
            {
                ChangeTouchMovementState(TouchMovementState.Idle);
            }
        }
        else
        {
            if (touchMovementState != TouchMovementState.Restricted)
            {
                ChangeTouchMovementState(TouchMovementState.Restricted);
            }
        }
    }
    
    /// <summary>
    /// true allows driving and false restricts it.
    /// </summary>
    public void EnableDriveState(bool state)
    {
        restrictDrivePlayer = !state;
    }

    /// <summary>
    /// true allows swipe attacks and false blocks them in ExecuteSwipeAttack.
    /// </summary>
    public void setAllAttackState(bool state)
    {
        restrictAllAttack = !state;
    }

    /// <summary>
    /// The one place where the mode changes.
    /// </summary>
    private void ChangeTouchMovementState(TouchMovementState newTouchMovementState)
    {
        touchMovementState = newTouchMovementState;
    }

    public TouchMovementState GetCurrentTouchMovementState()
    {
        return touchMovementState;
    }

    //Event Subscription
    void SubscribeEvent()
    {
        //Subscribe the events using EasyTouch
        EasyTouch.On_Swipe += OnSwipe;
        EasyTouch.On_SwipeEnd += OnSwipeEnd;
        EasyTouch.On_TouchStart += OnTouchStart;
        EasyTouch.On_TouchDown += OnTouch;
        EasyTouch.On_TouchUp += OnTouchUp;
    }

    //Unsubscribes the events
    void UnsubscribeEvent()
    {
        EasyTouch.On_Swipe -= OnSwipe;
        EasyTouch.On_SwipeEnd -= OnSwipeEnd;
        EasyTouch.On_TouchStart -= OnTouchStart;
        EasyTouch.On_TouchDown -= OnTouch;
        EasyTouch.On_TouchUp -= OnTouchUp;
    }

    /// <summary>
    /// Waits half a second after the swipe ends, then destroys the trail object.
    /// </summary>
    IEnumerator DestroyTrail()
    {
        yield return new WaitForSeconds(0.5f);
        Destroy(trail);
    }
}
