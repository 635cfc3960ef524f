/*
 * Combines on-screen joystick input, gamepad left-stick axes and WASD keys into one movement
 * vector on each physics step, moves the player along it relative to the camera, and uses the
 * right on-screen joystick to move the third-person camera target. The joystick callbacks only
 * store the latest axis value, and FixedUpdate reads it, so a value persists until the matching
 * End call zeroes it. Start reads other singletons, so PlayerController and CameraController must
 * already exist by then. Input is processed only during gameplay while the character is alive.
 */
using UnityEngine;
using SmartObjects;

public class OneJoystickMoveListener : MonoBehaviour
{
    // singleton
    private static OneJoystickMoveListener instance = null;

    private PlayerController playerController;
    private SmartObjectsInteractor smartObjectsInteractor;
    private CameraController cameraController;
    private Vector2 leftJoystickInput;
    private Vector2 rightJoystickInput;
    private Vector2 controllerInput;
    /// <summary>
    /// Remembered across steps so a key release can be detected as an edge.
    /// </summary>
    private bool anyMoveKeyPressedInPreviousFrame;

    public static OneJoystickMoveListener Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogWarning("[OneJoystickMoveListener] OneJoystickMoveListener has multiple instances and it should have only one.", this);
        }
    }

    // Use this for initialization
    void Start()
    {
        playerController = PlayerController.Instance;
        cameraController = CameraController.Instance;
        smartObjectsInteractor = playerController.gameObject.GetComponent<SmartObjectsInteractor>();

        leftJoystickInput = Vector2.zero;
        controllerInput = Vector2.zero;
    }

    public void OnLeftJoystickMove(Vector2 moveAxis)
    {
        leftJoystickInput = moveAxis;
    }

    public void OnLeftJoystickMoveEnd()
    {
        leftJoystickInput = Vector2.zero;
    }

    public void OnRightJoystickMove(Vector2 moveAxis)
    {
        rightJoystickInput = moveAxis;
    }

    public void OnRightJoystickMoveEnd()
    {
        rightJoystickInput = Vector2.zero;
    }

    void FixedUpdate()
    {
        if (GameManager.GetGameplayState() == GameManager.GameplayState.GAMEPLAY && !playerController.GetCharacterComponent().IsDead())
        {
            controllerInput.x = Input.GetAxis("L_XAxis_1");
            controllerInput.y = Input.GetAxis("L_YAxis_1");

            bool anyMoveKeyPressed = false;
            if (Input.GetKey(KeyCode.A))
            {
                controllerInput.x += 1f;
                anyMoveKeyPressed = true;
            }
            if (Input.GetKey(KeyCode.D))
            {
                controllerInput.x -= 1f;
                anyMoveKeyPressed = true;
            }
            if (Input.GetKey(KeyCode.S))
            {
                controllerInput.y += 1f;
                anyMoveKeyPressed = true;
            }
            if (Input.GetKey(KeyCode.W))
            {
                controllerInput.y -= 1f;
                anyMoveKeyPressed = true;
            }
            // Fires only on the step where keys go from pressed to all released, not on every step
            // without keys.
            if (!anyMoveKeyPressed && anyMoveKeyPressedInPreviousFrame && TouchMoveListener.Instance != null)
            {
                TouchMoveListener.Instance.DrivingInputReleased();
            }

            anyMoveKeyPressedInPreviousFrame = anyMoveKeyPressed;

            // Example: joystick x 0.8 plus the A key's 1 gives 1.8, which is clamped to 1.
            Vector2 moveInput = leftJoystickInput + controllerInput;
            moveInput.x = Mathf.Clamp(moveInput.x, -1f, 1f);
            moveInput.y = Mathf.Clamp(moveInput.y, -1f, 1f);
            MovePlayerByInput(moveInput);

            if (rightJoystickInput.sqrMagnitude > 0f)
            {
                cameraController.MoveThirdPersonCameraTarget(rightJoystickInput, Time.fixedDeltaTime);
            }
        }
    }

    private void MovePlayerByInput(Vector2 moveAxis)
    {
        // Zero input skips Move entirely and leaves the smart-object target untouched.
        if (!Mathf.Approximately(moveAxis.x, 0f) || !Mathf.Approximately(moveAxis.y, 0f))
        {
            // Positive x (A) yields the camera's left and negative y (W) its forward; zeroing y
            // keeps motion horizontal.
            Vector3 moveDirection = (-cameraController.transform.forward * moveAxis.y) - (cameraController.transform.right * moveAxis.x);
            moveDirection.y = 0f;

            smartObjectsInteractor.CleanSmartObjectToInteract();
            // Speed is the input magnitude capped at 1 and then doubled, so a diagonal (1,1) with
            // magnitude 1.41 gives 2.
            playerController.Move(2f * Mathf.Min(moveAxis.magnitude, 1f), moveDirection, true);
        }
    }
}
