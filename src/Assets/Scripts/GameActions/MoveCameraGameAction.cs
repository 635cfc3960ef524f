/*
 * Eases the camera toward a target pose while its GameAction is active: activation records the
 * destination, either a scene transform or the pose the camera controller saved before an
 * animation, and Update moves position and rotation a step closer each frame until they are close
 * enough.
 */
using UnityEngine;

/// <summary>
/// Component that interpolate the camera from the current
/// position to a target Transform including the rotation.
/// </summary>
[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/MoveCamera")]
public class MoveCameraGameAction : MonoBehaviour
{
    private const float DEFAULT_DONE_SQRMAGNITUDE = 0.1f;

    [SerializeField]
    private bool useCameraPrevious;

    /// <summary>
    /// Destination Transform where the camera will be moved.
    /// </summary>
    [SerializeField]
    private Transform target;

    /// <summary>
    /// Smooth interpolation factor. Values between 1 and 5 are recommended.
    /// </summary>
    [SerializeField]
    private float smoothFactor;

    [Header("Abort")]
    [SerializeField]
    private bool abort;

    [SerializeField]
    private float abortSqrMagnitude;

    private GameAction gameAction;

    private Transform cameraTransform;

    private Vector3 targetPosition;

    private Quaternion targetRotation;

    private float doneSqrMagnitude;

	private void Awake() 
	{
		gameAction = GetComponent<GameAction>();
        // With abort on, abortSqrMagnitude replaces the 0.1 squared-distance threshold, so a
        // larger value ends the move sooner; the choice is read only here.
        doneSqrMagnitude = !abort ? DEFAULT_DONE_SQRMAGNITUDE : abortSqrMagnitude;        
	}

	private void Start()
	{
        cameraTransform = CameraController.Instance.transform;
		gameAction.OnActivate += ObjectOnActivated;
	}

    private void ObjectOnActivated(GameAction obj)
    {
        if (useCameraPrevious)
        {
            targetPosition = CameraController.Instance.LastPositionBeforePlayingAnim;
            targetRotation = CameraController.Instance.LastRotationBeforePlayingAnim;
        }
        else
        {
            targetPosition = target.position;
            targetRotation = target.rotation;
        }
    }

    private void Update()
    {
        if (gameAction.IsActivated())
        {
            // Using t = deltaTime * smoothFactor closes a fixed share of the remaining gap each
            // frame, e.g. 0.016 * 3 ≈ 5%, so the camera slows near the end and never lands
            // exactly, hence the threshold test below.
            cameraTransform.position = Vector3.Lerp(cameraTransform.position,
                targetPosition, Time.deltaTime * smoothFactor);
            cameraTransform.rotation = Quaternion.Lerp(cameraTransform.rotation,
                targetRotation, Time.deltaTime * smoothFactor);

            if (Vector3.SqrMagnitude(cameraTransform.position - targetPosition) < doneSqrMagnitude)
                gameAction.Done();
        }
    }
}
