/*
 * Drives a single scene camera that eases, every LateUpdate, toward a position and orientation
 * chosen from the player's situation. SetCameraState switches between Exploration, Duel, GangFight
 * and Interaction, and is triggered by player component events, by the interaction-distance check
 * and by public calls. Each switch picks which player-attached reference transform acts as the
 * third-person target and sets target smoothing and damping values. UpdateCamera then eases the
 * current speeds toward those targets and computes a look-at point and a goal position for bird
 * view, duel/third-person or gang-fight framing. Finally it SmoothDamps the position and Slerps
 * the rotation. Start needs PlayerController.Instance to exist already, because most later steps
 * dereference the player component.
 */
using UnityEngine;

public class CameraController : CoreBehaviour
{
    public enum CameraState
    {
        None,
        Exploration,
        Duel,
        GangFight,
        Interaction
    }

    public enum ExplorationCameraSetting
    {
        BirdView,
        ThirdPerson
    }

    public enum SideOfCamera
    {
        Left,
        Right
    }

    /// <summary>
    /// Raised by SetCameraState with the new state before any fields change, so a subscriber that
    /// calls GetCameraState inside the callback still sees the old state.
    /// </summary>
    public System.Action<CameraController.CameraState> OnCameraStateChange;

    //Smooth speeds are inversally proportional to its value
    private const float SMOOTH_SPEED_THIRD_PERSON_NORMAL = 0.5f;
    /// <summary>
    /// All these values are SmoothDamp smooth times in seconds, used at the final position step.
    /// Gang fight (2) takes roughly four times longer to catch up than normal third person (0.5).
    /// </summary>
    private const float SMOOTH_SPEED_THIRD_PERSON_DUEL = 0.75f;
    private const float SMOOTH_SPEED_THIRD_PERSON_GANGFIGHT = 2f;
    private const float SMOOTH_SPEED_THIRD_PERSON_INTERACTION = 1f;
    private const float SMOOTH_SPEED_BIRD_VIEW = 0.2f;
    private const float SMOOTH_SPEED_BIRD_VIEW_ON_LONG_RANGE = 0.4f;

    /// <summary>
    /// Used as deltaTime multipliers for the rotation Slerp, so larger means faster turning. At 60
    /// fps, duel (5) covers about 8% of the remaining angle per frame, while gang fight (1.25)
    /// covers about 2%.
    /// </summary>
    private const float LOOKAT_DAMPING_THIRD_PERSON_NORMAL = 3.5f;
    private const float LOOKAT_DAMPING_THIRD_PERSON_DUEL = 5f;
    private const float LOOKAT_DAMPING_THIRD_PERSON_GANGFIGHT = 1.25f;
    private const float LOOKAT_DAMPING_THIRD_PERSON_INTERACTION = 1.5f;
    private const float LOOKAT_DAMPING_BIRD_VIEW = 2f;

    private const float LOOKAT_EXTRA_HEIGHT_INTERACTION = 0f;
    private const float LOOKAT_EXTRA_HEIGHT_NORMAL = 0f;
    /// <summary>
    /// Added upward to the look-at point in every non-bird-view mode, so duel framing aims 1.3
    /// above the computed point.
    /// </summary>
    private const float LOOKAT_EXTRA_HEIGHT_DUEL = 1.3f;
    private const float LOOKAT_EXTRA_HEIGHT_GANGFIGHT = 1f;

    //Acceleration will be applied when moving the camera
    private const float TIME_ACCELERATION_FOR_POS = 0.7f;
    /// <summary>
    /// This value and TIME_ACCELERATION_FOR_POS are the smooth times that ease the current position
    /// speed and the current look-at damping toward their targets, so a state change ramps in
    /// rather than snapping.
    /// </summary>
    private const float TIME_ACCELERATION_FOR_ANGLE = 2f;

    /// <summary>
    /// SetCameraState resets the current values to these on every transition.
    /// INITIAL_LOOKAT_DAMPING is also reused as the smooth time for restoring the camera target and
    /// as the vertical factor in MoveThirdPersonCameraTarget.
    /// </summary>
    private const float INITIAL_SMOOTH_SPEED = 1.5f;
    private const float INITIAL_LOOKAT_DAMPING = 0.25f;

    //Time to wait before restoring the CharacterTargetPosition of the CharacterComponent
    private const float MIN_TIME_TO_PUT_BACK_CAMERA_TARGET_POSITION = 2.5f;

    //GangFight extra distance
    private const float MAX_GANG_FIGHT_EXTRA_DISTANCE = 15f;

    /// <summary>
    /// Assigned by the first Awake. Later instances only log a warning, and OnDestroy clears the
    /// field only when it still points at the destroyed object.
    /// </summary>
    private static CameraController instance;
    public static CameraController Instance
    { get { return instance; } }

    /// <summary>
    /// Applied once in Start through SetCurrentSetting, before the first state switch.
    /// </summary>
    [SerializeField] private ExplorationCameraSetting initialCameraSetting = ExplorationCameraSetting.ThirdPerson;
    [SerializeField] private Camera gameCamera;
    public Camera GameCamera
    { get { return gameCamera; } }
    private CameraController.ExplorationCameraSetting explorationCameraSetting;
    public CameraController.ExplorationCameraSetting CurrentSetting
    { get { return explorationCameraSetting; } }

    /// <summary>
    /// Passed to InputManager by SetCurrentSetting. Bird view always enables touch movement, and
    /// third person always enables virtual joysticks.
    /// </summary>
    [SerializeField] private bool virtualJoystickOnBirdView;
    [SerializeField] private bool touchMovementOnThirdPerson;

    /// <summary>
    /// Captured by SetPlayingAnimationModeTo(true). This class only stores the pose and does not
    /// restore it itself.
    /// </summary>
    public Vector3 LastPositionBeforePlayingAnim { get; private set; }
    public Quaternion LastRotationBeforePlayingAnim { get; private set; }

    /// <summary>
    /// Captured from the object's scene rotation in Awake, so the bird-view angle is whatever
    /// orientation the camera object starts with.
    /// </summary>
    private Quaternion birdViewRotation;
    /// <summary>
    /// Bird-view offsets are added on world axes: height on y, distance on z, displacement on x.
    /// With the player at the origin, the normal offsets give a goal of (6, 9, 6).
    /// </summary>
    public float birdViewHeightNormal = 9f;
    public float birdViewDistanceNormal = 6f;
    public float birdViewDisplacementNormal = 6f;
    /// <summary>
    /// Used while a long range weapon is aimed, and for maxTimeOnLongRangeWithoutAiming seconds
    /// afterwards.
    /// </summary>
    [SerializeField] private float birdViewHeightLongRangeWeapon = 11f;
    [SerializeField] private float birdViewDistanceLongRangeWeapon = 8f;
    [SerializeField] private float birdViewDisplacementLongRangeWeapon = 7f;
    /// <summary>
    /// Take priority over the weapon offsets whenever the state is Interaction in bird view.
    /// </summary>
    [SerializeField] private float birdViewHeightInteraction = 7f;
    [SerializeField] private float birdViewDistanceInteraction = 5f;
    [SerializeField] private float birdViewDisplacementInteraction = 5f;
    /// <summary>
    /// When true, the third-person target drifts back to its original local position 2.5 s after
    /// the last manual move.
    /// </summary>
    [SerializeField] private bool restoreCameraPositionAfterInput = true;

    /// <summary>
    /// SmoothDamp velocity carried between frames for the final position step.
    /// ActivateThirdPersonCamera zeroes it.
    /// </summary>
    private Vector3 thirdPersonSmoothVelocity;
    private Vector3 thirdPersonLookAtPointVelocity;
    private Vector3 thePointToLookAt;

    /// <summary>
    /// When true, gang fight uses the duel/third-person position branch instead of the fixed-angle
    /// gang-fight framing.
    /// </summary>
    [SerializeField] private bool gangFightCamFollowsPlayerOrientation = false;
    /// <summary>
    /// When false, the gang-fight look-at point stays on the player instead of the midpoint to the
    /// lock target.
    /// </summary>
    [SerializeField] private bool gangFightCamLookAtLockTarget = true;

    /// <summary>
    /// Minimum distance kept between the camera goal and the look-at point in the duel/third-person
    /// branch, whether or not there is a lock target.
    /// </summary>
    [SerializeField] private float minRadiusDistanceOnDuel = 3.2f;

    /// <summary>
    /// Set in Start to the player controller's transform. It is the anchor for all bird-view
    /// offsets.
    /// </summary>
    private Transform birdViewCamTarget;

    /// <summary>
    /// The normal bird-view pose above the player, refreshed every frame while the position is
    /// computed. A dead player with no recorded attacker sends the camera here. TeleportCamera
    /// overwrites it.
    /// </summary>
    private Vector3 lastCameraBirdPosition;
    /// <summary>
    /// The lead offset equals horizontal velocity times this proportion. Moving at 5 units/s gives
    /// a lead of 3 units in the direction of travel.
    /// </summary>
    [SerializeField] private float birdviewOffsetProportion = 0.6f;
    [SerializeField] private float timeToCompleteBirdviewOffset = 2.25f;
    /// <summary>
    /// Smooth time for the bird-view height alone, so switching between normal height (9) and long
    /// range height (11) ramps more slowly than the horizontal follow.
    /// </summary>
    [SerializeField] private float birdviewSmoothTimeToOffsetY = 1.7f;
    private Vector3 birdviewVectorOffset;
    private Vector3 birdviewVectorOffsetSmoothVel;
    /// <summary>
    /// Counts how long the player has been continuously moving or continuously still. It restarts
    /// at zero whenever the state flips.
    /// </summary>
    private float timeOnCurrentBirdviewOffsetState;
    private bool playerOnMoveOnBirdview;
    private float currentBirdViewYTarget;
    private float birdViewYChangeSmoothVel;

    private PlayerComponent playerComponent;
    private PlayerController playerController;
    private Transform thirdPersonCameraTarget;

    /// <summary>
    /// Starts as None so that Start's first SetCameraState(Exploration) is not skipped by the
    /// equality check.
    /// </summary>
    private CameraController.CameraState cameraState;

    /// <summary>
    /// The current values are eased toward the target values each frame. The target values are set
    /// only by SetCameraState.
    /// </summary>
    private float currentSmoothDampCamSpeed;
    private float currentLookAtDampingCam;
    private float smoothDampCamSpeedTarget;
    private float lookAtDampingCamTarget;
    private float lookAtExtraHeightThirdPersonCam;

    /// <summary>
    /// Captured in Start before any manual move, so they hold the reference transforms' authored
    /// local positions used by the restore step.
    /// </summary>
    private Vector3 originalCamLocalPosNormal;
    private Vector3 originalCamLocalPosDuel;
    private Vector3 originalCamLocalPosGangFight;
    private Vector3 originalCamLocalPosInteraction;
    /// <summary>
    /// Negative infinity makes the restore condition true from the first frame.
    /// </summary>
    private float timeCameraTargetMoved;
    private Vector3 camTargetSmoothVelocity;

    /// <summary>
    /// Indexed by the number of enemies targeting the player minus one, clamped to the last entry.
    /// Awake replaces a missing or empty array with a single 5.
    /// </summary>
    [SerializeField] private float[] gangFightCamXZ_Distances;
    [SerializeField] private float[] gangFightCamHeights;

    /// <summary>
    /// A world-space yaw for the gang-fight offset from the player: 45 degrees gives the direction
    /// (0.707, 0, 0.707), independent of which way the player faces.
    /// </summary>
    [SerializeField] private float gangfightCamAngle = 45f;
    /// <summary>
    /// Its sign picks the starting side in Awake, with 0 counting as Right. The rotation applied is
    /// mirrored when duelCamSide differs from that start side.
    /// </summary>
    [SerializeField, Range(-180f, 180f)] private float duelCamAngle = -45f;
    public float DuelCamAngle
    {
        get { return duelCamAngle; }
        set { duelCamAngle = value; }
    }
    [SerializeField] private float duelCamDistance = 3f;
    [SerializeField] private float duelCamHeight = 2.5f;

    private CameraController.SideOfCamera duelCamSide;
    private CameraController.SideOfCamera duelCamStartSide;

    /// <summary>
    /// While true, LateUpdate skips UpdateCamera entirely, so the transform stays wherever an
    /// animation puts it.
    /// </summary>
    private bool isPlayingAnimation;

    private float accelerationSmoothCamSpeedVelocity;
    private float accelerationSmoothCamLookAtVelocity;

    /// <summary>
    /// Keeps the long range framing and speeds for this many seconds after the last aiming frame.
    /// lastTimeOnLongRangeAim starts at negative infinity, so the window starts closed.
    /// </summary>
    [SerializeField] private float maxTimeOnLongRangeWithoutAiming = 2f;
    private float lastTimeOnLongRangeAim;

    [SerializeField] private SpriteRenderer fadeEffectSpriteRenderer;
    public SpriteRenderer FadeEffectSpriteRenderer
    { get { return fadeEffectSpriteRenderer; } }

    /// <summary>
    /// Reset to 0 on entering GangFight. It keeps its last value when the lock target is lost, so
    /// the camera does not jump back in.
    /// </summary>
    private float currentGangFightExtraDistance;

    private void Awake()
    {
        // First instance wins. A duplicate still runs, but it does not replace the static
        // reference.
        if (instance == null) {
            instance = this;
        } else {
            Debug.LogWarning("[CameraController] CameraController has multiple instances and it should have only one.", this);
        }

        // Start's SetCameraState call overwrites these current values with the INITIAL ones
        // straight afterwards.
        currentLookAtDampingCam = LOOKAT_DAMPING_BIRD_VIEW;
        lookAtDampingCamTarget = currentLookAtDampingCam;
        currentSmoothDampCamSpeed = SMOOTH_SPEED_BIRD_VIEW;
        smoothDampCamSpeedTarget = currentLookAtDampingCam;

        lookAtExtraHeightThirdPersonCam = LOOKAT_EXTRA_HEIGHT_NORMAL;

        birdViewRotation = transform.rotation;

        // Both arrays fall back to a single 5 so the gang-fight getters never index an empty
        // array.
        if ((gangFightCamXZ_Distances == null || gangFightCamXZ_Distances.Length == 0)
        || (gangFightCamHeights == null || gangFightCamHeights.Length == 0)) {

            Debug.LogError("[CameraController] Distances and Heights for Gang Fight Cam not set.", this);

            gangFightCamXZ_Distances = new float[] { 5f };
            gangFightCamHeights = new float[] { 5f };
        }

        lastTimeOnLongRangeAim = float.NegativeInfinity;

        currentGangFightExtraDistance = 0f;

        // Kept as None so the state change in Start goes through and raises OnCameraStateChange.
        cameraState = CameraController.CameraState.None;

        if (duelCamAngle >= 0f) {
            duelCamStartSide = CameraController.SideOfCamera.Right;
        } else {
            duelCamStartSide = CameraController.SideOfCamera.Left;
        }
        duelCamSide = duelCamStartSide;
    }

    private void Start()
    {
        // PlayerController must already have set its Instance; otherwise Start logs an error, and
        // the next lines that use the player throw.
        playerController = PlayerController.Instance;

        if (playerController) {
            playerComponent = playerController.getPlayerComponent();

            // These subscriptions drive every automatic state change, and OnDestroy removes them.
            playerComponent.OnCombatModeChange += OnPlayerCombatModeChange;
            playerComponent.OnBeingTargetedByMultipleEnemies += OnPlayerBeingTargetedByMultipleEnemies;

            birdViewCamTarget = playerController.transform;

        } else {
            Debug.LogError("[CameraController] PlayerController is null and was not found.", this);
        }

        lastCameraBirdPosition = birdViewCamTarget.position;
        timeOnCurrentBirdviewOffsetState = 0f;
        playerOnMoveOnBirdview = false;
        // Starts the smoothed bird-view height at its normal value so the first frames do not
        // sweep up from the player's height.
        currentBirdViewYTarget = birdViewCamTarget.position.y + birdViewHeightNormal;
        birdViewYChangeSmoothVel = 0f;

        // Runs before SetCameraState because the Exploration branch picks its speed targets from
        // explorationCameraSetting.
        SetCurrentSetting(initialCameraSetting);

        // This also sets thirdPersonCameraTarget to NormalCamPosReference, which the third-person
        // snap below reads.
        SetCameraState(CameraController.CameraState.Exploration);

        // Snaps the camera to its starting pose so the first frames do not glide in from the scene
        // position.
        if (explorationCameraSetting == CameraController.ExplorationCameraSetting.ThirdPerson) {
            transform.position = thirdPersonCameraTarget.position;
            transform.rotation = thirdPersonCameraTarget.rotation;
        } else {
            Vector3 pos = birdViewCamTarget.position;

            pos.y += birdViewHeightNormal;
            pos.z += birdViewDistanceNormal;
            pos.x += birdViewDisplacementNormal;

            transform.position = pos;
        }

        originalCamLocalPosNormal = playerComponent.NormalCamPosReference.localPosition;
        originalCamLocalPosDuel = playerComponent.CombatDuelCamReference.localPosition;
        originalCamLocalPosGangFight = playerComponent.CombatGangCamReference.localPosition;
        originalCamLocalPosInteraction = playerComponent.InteractionCamPosReference.localPosition;

        // Negative infinity lets the restore logic run immediately instead of waiting 2.5 s.
        timeCameraTargetMoved = float.NegativeInfinity;

        if (thirdPersonCameraTarget == null) {
            Debug.LogError("[CameraController] Duel camera not set on PlayerComponent.", this);
        }
    }

    /// <summary>
    /// Runs after Update, so the camera follows the player's final pose for the frame.
    /// </summary>
    private void LateUpdate()
    {
        // Interaction ends automatically once IsCloseToLastInteraction(10f) reports false. The
        // check runs even while an animation is playing.
        if (cameraState == CameraController.CameraState.Interaction
        && !playerComponent.IsCloseToLastInteraction(10f)) { // The player is no longer interacting
            SetCameraState(CameraController.CameraState.Exploration);
        }

        if (!isPlayingAnimation) {
            UpdateCamera(Time.deltaTime);
        }
    }

    /// <summary>
    /// Unsubscribes so the player component does not keep calling into a destroyed camera.
    /// </summary>
    private void OnDestroy()
    {
        if (playerComponent != null) {
            playerComponent.OnCombatModeChange -= OnPlayerCombatModeChange;
            playerComponent.OnBeingTargetedByMultipleEnemies -= OnPlayerBeingTargetedByMultipleEnemies;
        }

        if (instance == this) {
            instance = null;
        }
    }

    /// <summary>
    /// Switches only the setting and the input modes. Speed and damping targets keep their values
    /// until the next SetCameraState.
    /// </summary>
    private void SetCurrentSetting(CameraController.ExplorationCameraSetting newSetting)
    {
        explorationCameraSetting = newSetting;

        if (explorationCameraSetting == CameraController.ExplorationCameraSetting.ThirdPerson) {
            InputManager.Instance.TurnVirtualJoysticksOn(true);
            InputManager.Instance.TurnTouchForMovementOn(touchMovementOnThirdPerson);
        } else {
            InputManager.Instance.TurnVirtualJoysticksOn(virtualJoystickOnBirdView);
            InputManager.Instance.TurnTouchForMovementOn(true);
        }
    }

    /// <summary>
    /// The order matters. First the speeds are eased, then the manual target offset is restored,
    /// then the look-at point and goal position are computed, and last the transform is
    /// SmoothDamped and Slerped.
    /// </summary>
    private void UpdateCamera(float deltaTime)
    {
        //Acceleration camera when aiming with long range weapons w8 certain time
        float attainableSmoothDampCamSpeed, accelerationTimeToPosition;

        //Weapon in longRange mode but it has been more than &maxTimeOnLongRangeWithoutAiming since the player aimed the long range weapon
        if (!playerController.IsAimingLongRangeWeapon() && (Time.time - lastTimeOnLongRangeAim > maxTimeOnLongRangeWithoutAiming)) {
            // Normal case: ease toward the state's smooth time over 0.7 s.
            attainableSmoothDampCamSpeed = smoothDampCamSpeedTarget;
            accelerationTimeToPosition = CameraController.TIME_ACCELERATION_FOR_POS;
        } else {
            // While aiming, or inside the window after aiming, the smooth time goal becomes ten
            // times larger and is reached in about 0.23 s. Bird view's 0.2 becomes 2, so the
            // camera trails further behind.
            attainableSmoothDampCamSpeed = smoothDampCamSpeedTarget * 10f;
            accelerationTimeToPosition = 0.2f * 1.1666666f;
        }

        if (!Mathf.Approximately(currentSmoothDampCamSpeed, attainableSmoothDampCamSpeed))
            currentSmoothDampCamSpeed = Mathf.SmoothDamp(currentSmoothDampCamSpeed, attainableSmoothDampCamSpeed, ref accelerationSmoothCamSpeedVelocity, accelerationTimeToPosition);

        if (!Mathf.Approximately(currentLookAtDampingCam, lookAtDampingCamTarget))
            currentLookAtDampingCam = Mathf.SmoothDamp(currentLookAtDampingCam, lookAtDampingCamTarget, ref accelerationSmoothCamLookAtVelocity, CameraController.TIME_ACCELERATION_FOR_ANGLE);

        //Update orientation of cameraTarget if 3rd person
        thirdPersonCameraTarget.rotation = transform.rotation;

        // The third-person target's rotation has just been matched to the camera, so manual
        // offsets in MoveThirdPersonCameraTarget move it along the camera's own axes.
        if (restoreCameraPositionAfterInput) {
            //Restore TargetPosition
            float timeSinceMovedTarget = Time.time - timeCameraTargetMoved;

            // After 2.5 s without manual input, the target eases back with a 0.25 s smooth time to
            // the local position that matches the current state's reference.
            if (timeSinceMovedTarget > CameraController.MIN_TIME_TO_PUT_BACK_CAMERA_TARGET_POSITION) {
                Vector3 originalCamLocalPos;

                if (cameraState == CameraController.CameraState.GangFight) {
                    originalCamLocalPos = originalCamLocalPosGangFight;
                } else if (cameraState == CameraController.CameraState.Duel) {
                    originalCamLocalPos = originalCamLocalPosDuel;
                } else if (cameraState == CameraController.CameraState.Interaction) {
                    originalCamLocalPos = originalCamLocalPosInteraction;
                } else {
                    originalCamLocalPos = originalCamLocalPosNormal;
                }

                thirdPersonCameraTarget.localPosition = Vector3.SmoothDamp(thirdPersonCameraTarget.localPosition, originalCamLocalPos, ref camTargetSmoothVelocity, CameraController.INITIAL_LOOKAT_DAMPING);
            }
        }

        //-----------------------
        //WHERE IS THE CAMERA?
        //-----------------------
        Vector3 cameraPosWithoutAccel, lookAtPoint;

        // Bird view applies only in Exploration and Interaction. Combat states always use
        // third-person framing, whatever the setting.
        bool isOnBirdViewMode = explorationCameraSetting == CameraController.ExplorationCameraSetting.BirdView &&
            (cameraState == CameraController.CameraState.Exploration || cameraState == CameraController.CameraState.Interaction);

        //////////
        //CHECK IF CAMERA IS ON BIRD VIEW. IF THAT IS THE CASE, ROTATION FIRST CAUSE WE NEED CAMERA POSITION...
        if (isOnBirdViewMode) {
            // In bird view the rotation is fixed, so lookAtPoint is given a zero placeholder that
            // the bird-view path never reads.
            transform.rotation = Quaternion.Slerp(transform.rotation, birdViewRotation, deltaTime * currentLookAtDampingCam);
            lookAtPoint = Vector3.zero;
        } else {

            //////////
            //LOOKAT POINT
            if (!playerComponent.IsDead()) {
                // In combat, the look-at point becomes the midpoint between player and lock
                // target. In gang fight this happens only when gangFightCamLookAtLockTarget is
                // set.
                if (cameraState == CameraController.CameraState.Duel || cameraState == CameraController.CameraState.GangFight) {

                    if (cameraState == CameraState.Duel || gangFightCamLookAtLockTarget) {
                        if (playerComponent.LockTarget != null) {
                            Vector3 halfDirectionToTarget = playerComponent.LockTarget.transform.position - playerComponent.transform.position;
                            // Player at (0,0,0) and target at (4,0,2) give a look-at point of
                            // (2,0,1), which keeps both in frame.
                            lookAtPoint = playerComponent.transform.position + halfDirectionToTarget / 2f;
                        } else {
                            lookAtPoint = playerComponent.transform.position;
                        }
                    } else {
                        lookAtPoint = playerComponent.transform.position;
                    }

                    if (cameraState == CameraState.GangFight) {
                        lookAtPoint += Vector3.up * (-0.4f); // Since we want to look at the fight, we need to lower it a little bit
                    }
                } else {
                    // Outside combat, an active smart object supplies its own look-at point;
                    // otherwise the player's normal look-at reference is used.
                    SmartObjects.SmartObject smartObject = playerComponent.GetSmartObjectIfInteracting();

                    if (smartObject != null) {
                        lookAtPoint = smartObject.GetCameraLookAtPoint();
                    } else {
                        lookAtPoint = playerComponent.NormalCamLookAtReference.position;
                    }
                }
            } else { // The player is dead, we want to look at the attacker
                // On death the camera turns toward the last attacker that caused damage.
                if (playerComponent.LastAttackerThatCausedDamage != null) {
                    lookAtPoint = playerComponent.LastAttackerThatCausedDamage.transform.position;
                } else {
                    lookAtPoint = playerComponent.transform.position; // Whatever
                }
            }

            //Consider the extra height
            lookAtPoint += Vector3.up * lookAtExtraHeightThirdPersonCam;
        }

        //////////
        //CAMERA POSITION
        if (!playerComponent.IsDead() || playerComponent.LastAttackerThatCausedDamage != null) {

            // A position is computed while the player lives, or after death when an attacker
            // exists. A dead player without an attacker falls through to lastCameraBirdPosition.
            if (isOnBirdViewMode) {
                /////////////////////
                //MOVEMENT PROPORTION PART
                Vector3 workVelocity = playerController.NavMeshAgent.velocity;
                // Vertical velocity is dropped so slopes and jumps do not push the lead offset up
                // or down.
                workVelocity.y = 0;

                Vector3 offsetTarget = workVelocity * birdviewOffsetProportion;

                float workSmoothTimeOffset;

                // The movement threshold is a squared speed, so 0.1 means about 0.32 units/s.
                if (workVelocity.sqrMagnitude > 0.1f) {
                    workSmoothTimeOffset = timeToCompleteBirdviewOffset;
                    if (playerOnMoveOnBirdview == true) {
                        timeOnCurrentBirdviewOffsetState += Time.deltaTime;
                    } else {
                        timeOnCurrentBirdviewOffsetState = 0f;
                        playerOnMoveOnBirdview = true;
                    }
                } else {
                    workSmoothTimeOffset = timeToCompleteBirdviewOffset;
                    if (playerOnMoveOnBirdview == false) {
                        timeOnCurrentBirdviewOffsetState += Time.deltaTime;
                    } else {
                        timeOnCurrentBirdviewOffsetState = 0f;
                        playerOnMoveOnBirdview = false;
                    }
                }

                // The lead offset only eases after the moving or still state has lasted more than
                // 1 s, so brief starts and stops leave the offset frozen instead of jerking the
                // view.
                bool timeIsCorrect = timeOnCurrentBirdviewOffsetState > 1f;

                if (timeIsCorrect) {
                    birdviewVectorOffset = Vector3.SmoothDamp(birdviewVectorOffset, offsetTarget, ref birdviewVectorOffsetSmoothVel, workSmoothTimeOffset);
                }

                cameraPosWithoutAccel = birdViewCamTarget.position + birdviewVectorOffset;

                //If interacting with an AutoInteraction Cabinet
                if (cameraState == CameraController.CameraState.Interaction) {

                    // Interaction offsets win over the weapon cases even while aiming, because
                    // this branch is checked first.
                    cameraPosWithoutAccel.y += birdViewHeightInteraction;
                    cameraPosWithoutAccel.z += birdViewDistanceInteraction;
                    cameraPosWithoutAccel.x += birdViewDisplacementInteraction;

                    //Changing distance to adjust cam when aiming long range weapons in order to give better info to the player
                } else if (playerController.IsAimingLongRangeWeapon()) {
                    // Stamping the time here also keeps the slower speed at the top of
                    // UpdateCamera, and the window branch below, active for
                    // maxTimeOnLongRangeWithoutAiming seconds.
                    lastTimeOnLongRangeAim = Time.time;

                    cameraPosWithoutAccel.y += birdViewHeightLongRangeWeapon;
                    cameraPosWithoutAccel.z += birdViewDistanceLongRangeWeapon;
                    cameraPosWithoutAccel.x += birdViewDisplacementLongRangeWeapon;
                } else if (Time.time - lastTimeOnLongRangeAim < maxTimeOnLongRangeWithoutAiming) { // When the weapon in longRange, player needs info even if he didn't aims

                    cameraPosWithoutAccel.y += birdViewHeightLongRangeWeapon;
                    cameraPosWithoutAccel.z += birdViewDistanceLongRangeWeapon;
                    cameraPosWithoutAccel.x += birdViewDisplacementLongRangeWeapon;
                } else {

                    cameraPosWithoutAccel.y += birdViewHeightNormal;
                    cameraPosWithoutAccel.z += birdViewDistanceNormal;
                    cameraPosWithoutAccel.x += birdViewDisplacementNormal;
                }

                //Vertical Limits of birdViewYPos
                currentBirdViewYTarget = Mathf.SmoothDamp(currentBirdViewYTarget, cameraPosWithoutAccel.y, ref birdViewYChangeSmoothVel, birdviewSmoothTimeToOffsetY);
                // The goal height is replaced by its smoothed value. A jump from 9 to 11 is spread
                // over about 1.7 s, while x and z follow at the normal rate.
                cameraPosWithoutAccel.y = currentBirdViewYTarget;

                /////////////////////
                //THIRD PERSON
            } else if (cameraState != CameraController.CameraState.GangFight || gangFightCamFollowsPlayerOrientation) {
                /////////////////////
                //DUEL CAMERA
                if (playerComponent.LockTarget != null) {

                    // The direction points from the lock target to the player. Its y is zeroed
                    // after normalising, so a height difference between the two shortens it and
                    // brings the camera closer.
                    Vector3 direction = Vector3.Normalize(playerComponent.transform.position - playerComponent.LockTarget.transform.position);
                    direction.y = 0;

                    Vector3 from90DirectionToTarget;

                    // Example: player at the origin, target at (0,0,5), angle -45 on the start
                    // side. Direction (0,0,-1) rotates to (0.707,0,-0.707), and times distance 3
                    // the goal becomes (2.12, 2.5, -2.12).
                    if (duelCamSide == duelCamStartSide) {
                        from90DirectionToTarget = Quaternion.AngleAxis(duelCamAngle, Vector3.up) * direction;
                    } else {
                        from90DirectionToTarget = Quaternion.AngleAxis(-duelCamAngle, Vector3.up) * direction;
                    }

                    cameraPosWithoutAccel = playerController.transform.position + from90DirectionToTarget * duelCamDistance;
                    Vector3 posOnGround = playerController.transform.position;
                    cameraPosWithoutAccel.y = posOnGround.y + duelCamHeight;

                } else {
                    // Without a lock target, the camera follows the current state's reference
                    // transform on the player.
                    cameraPosWithoutAccel = thirdPersonCameraTarget.position;
                }

                // Must check that the camera is not too close to the lookAtPoint
                Vector3 lookAtVector = cameraPosWithoutAccel - lookAtPoint;

                // A goal 2 units from the look-at point is pushed out along the same line to 3.2
                // units.
                if (lookAtVector.magnitude < minRadiusDistanceOnDuel) {
                    cameraPosWithoutAccel = lookAtPoint + lookAtVector.normalized * minRadiusDistanceOnDuel;
                }

                /////////////////////
                //GANGFIGHT CAMERA
            } else {

                Vector3 directionToForward = new Vector3(Mathf.Sin(gangfightCamAngle * Mathf.Deg2Rad), 0f, Mathf.Cos(gangfightCamAngle * Mathf.Deg2Rad));

                // Initial distance currently only depends in how many enemies are targeting the player
                float currentCamDistance = GetGangFightCurrentCamDistance();

                // The extra distance is one third less than the lock range: a target 6 away adds 4
                // to the distance and 2 to the height.
                if (playerComponent.LockTarget != null) {
                    float lockTargetMagnitude = Vector3.Magnitude(playerComponent.LockTarget.transform.position - playerComponent.transform.position);
                    currentGangFightExtraDistance = lockTargetMagnitude / 1.5f;
                }

                currentCamDistance += currentGangFightExtraDistance;
                float currentCamHeight = GetGangFightCurrentCamHeight() + currentGangFightExtraDistance / 2f;

                // With two enemies, distances [5, 7] and the extra 4, the camera sits 11 units
                // along the fixed diagonal from the player.
                cameraPosWithoutAccel = playerComponent.transform.position + directionToForward * currentCamDistance;
                cameraPosWithoutAccel.y = playerComponent.transform.position.y + currentCamHeight;
            }

            //ACTUALIZE LASTCAMERABIRDPOSITION
            lastCameraBirdPosition = birdViewCamTarget.position;
            // Refreshed with the normal offsets in every mode, so after death the camera falls
            // back to the standard bird-view pose, not to the current framing.
            lastCameraBirdPosition.y += birdViewHeightNormal;
            lastCameraBirdPosition.z += birdViewDistanceNormal;
            lastCameraBirdPosition.x += birdViewDisplacementNormal;

        } else { // The player is dead
            // The dead player has no attacker, so the camera settles at the last recorded
            // bird-view pose.
            cameraPosWithoutAccel = lastCameraBirdPosition;
        }

        // currentSmoothDampCamSpeed is the smooth time here, so smaller values reach the goal
        // faster.
        transform.position = Vector3.SmoothDamp(transform.position, cameraPosWithoutAccel, ref thirdPersonSmoothVelocity, currentSmoothDampCamSpeed);

        //////////
        //ROTATION OF 3RD PERSON CAMERA
        if (isOnBirdViewMode) {
            transform.rotation = Quaternion.Slerp(transform.rotation, birdViewRotation, deltaTime * currentLookAtDampingCam);
        }
        else {
            // Turns toward the look-at point from the newly moved position, eased by deltaTime
            // times the current damping.
            Vector3 lookDir = lookAtPoint - transform.position;
            Quaternion lookRot = Quaternion.LookRotation(lookDir);
            transform.rotation = Quaternion.Slerp(transform.rotation, lookRot, deltaTime * currentLookAtDampingCam);
        }
    }

    /// <summary>
    /// Example: with distances [5, 7, 9], zero enemies gives 5, one gives 5, two give 7, and five
    /// give 9. Awake already fills empty arrays, so the 6 fallback only matters if the array is
    /// emptied later.
    /// </summary>
    private float GetGangFightCurrentCamDistance()
    {
        float distance;

        if (gangFightCamXZ_Distances.Length > 0) {
            int numberOfEnemiesTargetingMe = playerComponent.GetNumberOfEnemiesTargetingMe();

            if (numberOfEnemiesTargetingMe > 0) {
                int index = numberOfEnemiesTargetingMe - 1;

                if (index < gangFightCamXZ_Distances.Length) {
                    distance = gangFightCamXZ_Distances[index];
                } else {
                    distance = gangFightCamXZ_Distances[gangFightCamXZ_Distances.Length - 1];
                }
            } else {
                distance = gangFightCamXZ_Distances[0];
            }
        } else {
            Debug.LogError("[CameraController] gangFightCamXZ_Distances is empty.", this);
            distance = 6f;
        }

        return distance;
    }

    /// <summary>
    /// Uses the same index rule as the distance getter, with 4 as the fallback for an empty array.
    /// </summary>
    private float GetGangFightCurrentCamHeight()
    {
        float height;

        if (gangFightCamHeights.Length > 0) {
            int numberOfEnemiesTargetingMe = playerComponent.GetNumberOfEnemiesTargetingMe();

            if (numberOfEnemiesTargetingMe > 0) {
                int index = numberOfEnemiesTargetingMe - 1;

                if (index < gangFightCamHeights.Length) {
                    height = gangFightCamHeights[index];
                } else {
                    height = gangFightCamHeights[gangFightCamHeights.Length - 1];
                }
            } else {
                height = gangFightCamHeights[0];
            }
        } else {
            Debug.LogWarning("[CameraController] gangFightCamHeights is empty.", this);
            height = 4f;
        }

        return height;
    }

    /// <summary>
    /// Also clears the animation flag, so the camera resumes following on the next LateUpdate.
    /// </summary>
    public void ActivateBirdViewCamera()
    {
        isPlayingAnimation = false;
        SetCurrentSetting(CameraController.ExplorationCameraSetting.BirdView);
    }

    /// <summary>
    /// Zeroing the velocities stops bird-view momentum from carrying into the third-person follow.
    /// </summary>
    public void ActivateThirdPersonCamera()
    {
        isPlayingAnimation = false;
        SetCurrentSetting(CameraController.ExplorationCameraSetting.ThirdPerson);
        thirdPersonSmoothVelocity = Vector3.zero;
        camTargetSmoothVelocity = Vector3.zero;
    }

    /// <summary>
    /// proportionPos divides the smooth time and proportionAngle multiplies the damping, so both
    /// make the camera faster. Values (2, 2) give 0.75 s and 0.5. The values then ease back toward
    /// the state targets.
    /// </summary>
    public void ResetCameraSpeeds(float proportionPos = 1f, float proportionAngle = 1f)
    {
        currentSmoothDampCamSpeed = INITIAL_SMOOTH_SPEED / proportionPos;
        currentLookAtDampingCam = INITIAL_LOOKAT_DAMPING * proportionAngle;
    }

    public void SwitchThirdPersonCamera()
    {
        if (explorationCameraSetting != CameraController.ExplorationCameraSetting.ThirdPerson) {
            ActivateThirdPersonCamera();
        } else {
            ActivateBirdViewCamera();
        }
    }

    public void SwitchDuelCameraSide(CameraController.SideOfCamera newSide)
    {
        duelCamSide = newSide;
    }

    /// <summary>
    /// Returns true for any state other than Exploration, regardless of the setting.
    /// </summary>
    public bool IsOnThirdPersonCamera()
    {
        // Exploration means bird view cam
        return cameraState != CameraController.CameraState.Exploration || explorationCameraSetting == CameraController.ExplorationCameraSetting.ThirdPerson;
    }

    public bool IsOnDuelCamera()
    {
        return cameraState == CameraController.CameraState.Duel;
    }

    public bool IsOnGangFightCamera()
    {
        return cameraState == CameraController.CameraState.GangFight;
    }

    //Interactions
    public void OnPlayerInteraction()
    {
        // Interaction is refused during combat so the combat framing is not replaced.
        if (!playerComponent.InCombatMode) {
            SetCameraState(CameraController.CameraState.Interaction);
        } else {
            Debug.LogWarning("[CameraController] This function (OnPlayerInteraction) should not be called if Player is in Combat.", this);
        }

    }

    /// <summary>
    /// Combat always selects GangFight. Leaving combat while dead leaves the state unchanged, so
    /// the death framing stays.
    /// </summary>
    private void OnPlayerCombatModeChange(bool combatOn)
    {
        if (combatOn) {
            SetCameraState(CameraController.CameraState.GangFight);
        } else if (!playerComponent.IsDead()) {
            if (playerComponent.IsInteractingWithSmartObject()) {
                SetCameraState(CameraController.CameraState.Interaction);
            } else {
                SetCameraState(CameraController.CameraState.Exploration);
            }
        }
    }

    /// <summary>
    /// In combat, the only switch is to GangFight when no longer targeted by several enemies but a
    /// boss is involved. SetCameraState ignores it if that state is already active.
    /// </summary>
    private void OnPlayerBeingTargetedByMultipleEnemies(bool beingTargetedByMultiple)
    {
        if (playerComponent.InCombatMode) {
            if (beingTargetedByMultiple == false) {
                //Prevents from no closeEnemies and High->low Camera movement
                if (playerComponent.IsBeingTargetedByABoss() || playerComponent.IsLockTargetABoss()) {
                    SetCameraState(CameraController.CameraState.GangFight);
                }
            }
        } else if (!playerComponent.IsDead()) {
            if (playerComponent.IsInteractingWithSmartObject()) {
                SetCameraState(CameraController.CameraState.Interaction);
            } else {
                SetCameraState(CameraController.CameraState.Exploration);
            }
        }
    }

    /// <summary>
    /// Also resets the death fallback pose. Smoothing velocities are kept, so the next frames may
    /// still carry earlier motion.
    /// </summary>
    public void TeleportCamera(Vector3 newPosition)
    {
        transform.position = newPosition;
        lastCameraBirdPosition = newPosition;
    }

    public void ResetCameraState()
    {
        SetCameraState(CameraController.CameraState.Exploration);
    }

    /// <summary>
    /// A request for the current state does nothing: no event, and no speed reset.
    /// </summary>
    private void SetCameraState(CameraController.CameraState newState)
    {
        if (cameraState != newState) {

            if (OnCameraStateChange != null) {
                OnCameraStateChange(newState);
            }

            if (newState == CameraController.CameraState.Duel) {
                thirdPersonCameraTarget = playerComponent.CombatDuelCamReference;
                smoothDampCamSpeedTarget = SMOOTH_SPEED_THIRD_PERSON_DUEL;
                lookAtDampingCamTarget = LOOKAT_DAMPING_THIRD_PERSON_DUEL;
                lookAtExtraHeightThirdPersonCam = LOOKAT_EXTRA_HEIGHT_DUEL;
            } else if (newState == CameraController.CameraState.GangFight) {
                thirdPersonCameraTarget = playerComponent.CombatGangCamReference;
                smoothDampCamSpeedTarget = SMOOTH_SPEED_THIRD_PERSON_GANGFIGHT;
                lookAtDampingCamTarget = LOOKAT_DAMPING_THIRD_PERSON_GANGFIGHT;
                lookAtExtraHeightThirdPersonCam = LOOKAT_EXTRA_HEIGHT_GANGFIGHT;
                currentGangFightExtraDistance = 0f;
            } else if (newState == CameraController.CameraState.Interaction) {
                thirdPersonCameraTarget = playerComponent.InteractionCamPosReference;
                smoothDampCamSpeedTarget = SMOOTH_SPEED_THIRD_PERSON_INTERACTION;
                lookAtDampingCamTarget = LOOKAT_DAMPING_THIRD_PERSON_INTERACTION;
                lookAtExtraHeightThirdPersonCam = LOOKAT_EXTRA_HEIGHT_INTERACTION;
            } else {
                thirdPersonCameraTarget = playerComponent.NormalCamPosReference;
                if (explorationCameraSetting == CameraController.ExplorationCameraSetting.ThirdPerson) {
                    smoothDampCamSpeedTarget = SMOOTH_SPEED_THIRD_PERSON_NORMAL;
                    lookAtDampingCamTarget = LOOKAT_DAMPING_THIRD_PERSON_NORMAL;
                } else {
                    smoothDampCamSpeedTarget = SMOOTH_SPEED_BIRD_VIEW;
                    lookAtDampingCamTarget = LOOKAT_DAMPING_BIRD_VIEW;
                }

                lookAtExtraHeightThirdPersonCam = LOOKAT_EXTRA_HEIGHT_NORMAL;
            }

            // Every transition restarts motion at a 1.5 s smooth time and 0.25 damping, which then
            // ease toward the new targets.
            currentSmoothDampCamSpeed = INITIAL_SMOOTH_SPEED;
            currentLookAtDampingCam = INITIAL_LOOKAT_DAMPING;

            //Back to exploration camera need a boost to improve experience
            if (newState == CameraController.CameraState.Exploration) {
                // Coming from combat, the values become 4.5 s and about 0.083. Coming back from
                // Interaction skips this step.
                if (cameraState != CameraController.CameraState.Interaction) {
                    currentSmoothDampCamSpeed *= 3f;
                    currentLookAtDampingCam /= 3f;
                }
            }

            // Assigned last because the check above compares against the previous state.
            cameraState = newState;
        }
    }

    /// <summary>
    /// Moves the state's reference transform along the camera axes at 4 units/s per unit of input.
    /// With y = 1 held for 1 s, the target moves 3 forward and 1 down. The time stamp delays the
    /// automatic restore by 2.5 s.
    /// </summary>
    public void MoveThirdPersonCameraTarget(Vector2 cameraMoveInput, float deltaTime)
    {
        //Lateral Displace.
        thirdPersonCameraTarget.position += transform.right * cameraMoveInput.x * 4f * deltaTime;
        //Adelante y atrás
        thirdPersonCameraTarget.position += CameraController.SMOOTH_SPEED_THIRD_PERSON_DUEL * transform.forward * cameraMoveInput.y * 4f * deltaTime;
        //Desplazamiento Vertical
        thirdPersonCameraTarget.position -= CameraController.INITIAL_LOOKAT_DAMPING * transform.up * cameraMoveInput.y * 4f * deltaTime;

        timeCameraTargetMoved = Time.time;
    }

    /// <summary>
    /// Entering animation mode stores the current pose before LateUpdate stops moving the camera.
    /// Leaving it stores nothing.
    /// </summary>
    public void SetPlayingAnimationModeTo(bool value)
    {
        isPlayingAnimation = value;

        if (value == true) {
            LastPositionBeforePlayingAnim = transform.position;
            LastRotationBeforePlayingAnim = transform.rotation;
        }
    }

    public CameraController.CameraState GetCameraState()
    {
        return cameraState;
    }

    /// <summary>
    /// True only for the third-person setting in Duel or Exploration. Gang fight and interaction
    /// framing are excluded.
    /// </summary>
    public bool IsCameraFollowingPlayersBack()
    {
        return (explorationCameraSetting == CameraController.ExplorationCameraSetting.ThirdPerson &&
        (cameraState == CameraController.CameraState.Duel || cameraState == CameraController.CameraState.Exploration));
    }

    /// <summary>
    /// viewportPercentage sets a centred box: 0.9 accepts x and y between 0.1 and 0.9. A negative z
    /// means the point is behind the camera. Values below 0.5 make the box empty.
    /// </summary>
    public bool IsVisibleByCamera(Vector3 position, float viewportPercentage = 1f)
    {
        float negativeViewportPercentage = 1f - viewportPercentage;
        Vector3 viewportPos = gameCamera.WorldToViewportPoint(position);

        return viewportPos.x >= negativeViewportPercentage && viewportPos.x <= viewportPercentage &&
        viewportPos.y >= negativeViewportPercentage && viewportPos.y <= viewportPercentage && viewportPos.z >= 0f;
    }
}
