using UnityEngine;

/// <summary>
/// Component that upon collision from the player will smoothly move the camera from
/// its current position to the target' position. If there is an animation that should only play
/// when the camera is at the previous position, then sets useCameraPrevious as true.
/// </summary>
[AddComponentMenu("GameActions/CustomAction/MoveCameraOnCollision")]
public class MoveCameraOnCollision : MonoBehaviour
{
    /// <summary>
    /// Boolean to determine if taking the last position of the camera
    /// before playing an animation to set here.
    /// </summary>
    [SerializeField]
    private bool useCameraPrevious;

    /// <summary>
    /// Target Transform to move the camera to.
    /// </summary>
    [SerializeField]
    private Transform target;

    /// <summary>
    /// Smooth factor for the camera movement.
    /// </summary>
    [SerializeField]
    private float smoothFactor;

    private GameAction sequenceObject;

    private Transform cameraTransform;

    private Vector3 targetPosition;

    private Quaternion targetRotation;

    [SerializeField]
    private CameraController cameraController;

    private void Start()
    {
        // The camera transform comes from the CameraController singleton.
        cameraTransform = CameraController.Instance.transform;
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
    }

    /// <summary>
    /// The target pose is captured on entry, so OnTriggerStay moves toward it. It only reacts to
    /// colliders tagged "Player".
    /// </summary>
    private void OnTriggerEnter(Collider col)
    {
        if (col.tag == "Player")
            ObjectOnActivated(sequenceObject);
    }

    private void OnTriggerStay(Collider col)
    {
        if (col.tag == "Player")
        {
            // Animation mode is switched on every frame the player stays in the trigger. It is
            // switched off in the same frame once the camera is within 0.1 squared, about 0.32
            // units, of the target.
            CameraController.Instance.SetPlayingAnimationModeTo(true);
            // Each frame covers deltaTime * smoothFactor of the remaining gap, with t clamped to 1
            // by Lerp.
            cameraTransform.position = Vector3.Lerp(cameraTransform.position,
                targetPosition, Time.deltaTime * smoothFactor);
            cameraTransform.rotation = Quaternion.Lerp(cameraTransform.rotation,
                targetRotation, Time.deltaTime * smoothFactor);

            if (Vector3.SqrMagnitude(cameraTransform.position - targetPosition) < 0.1f)
                CameraController.Instance.SetPlayingAnimationModeTo(false);
        }
    }
}
