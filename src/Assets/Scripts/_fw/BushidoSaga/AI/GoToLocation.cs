/*
 * Behavior tree action that walks the character to a serialized location Transform and succeeds
 * once it is within 1 unit of it. If a PlayerDetectionComponent exists among the children, its
 * callbacks pause the walk when the player is found and resume it when the player leaves. isPaused
 * keeps these callbacks from repeating stop or move calls. OnEnd always stops movement and clears
 * the pause flag.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("Bushido Saga")]
[TaskDescription("")]
public class GoToLocation : Action
{
    [SerializeField]
    private Transform location;

    private Character character;
    private AbstractCharacterController characterController;
    private PlayerDetectionComponent detection;
    private float distanceToLocation;
    private bool isPaused;

    public GoToLocation() { }

    public override void OnAwake()
    {
        character = gameObject.GetComponent<Character>();
        characterController = gameObject.GetComponent<AbstractCharacterController>();
        detection = gameObject.GetComponentInChildren<PlayerDetectionComponent>();
        if (detection != null)
        {
            // Plain assignment replaces any handlers already on these delegates, rather than
            // adding to them.
            detection.onFoundPlayer = onFoundPlayer;
            detection.onPlayerExit = onExitPlayer;
        }

        base.OnAwake();
    }

    public override void OnStart()
    {
        characterController.AutoMove(location.position);
        base.OnStart();
    }

    public override TaskStatus OnUpdate()
    {
        updateDistanceToLocation();

        TaskStatus status;
        // Distance is measured in full 3D, so a height gap between the character and the location
        // counts toward the 1-unit threshold.
        if (distanceToLocation < 1)
        {
            characterController.StopMovement();
            status = TaskStatus.Success;
        }
        else
        {
            status = TaskStatus.Running;
        }

        return status;
    }

    public override void OnEnd()
    {
        isPaused = false;
        characterController.StopMovement();
        base.OnEnd();
    }

    private void updateDistanceToLocation()
    {
        distanceToLocation = Vector3.Distance(location.transform.position, character.transform.position);
    }

    private void pauseMove()
    {
        isPaused = true;
        characterController.StopMovement();
    }

    private void resumeMove()
    {
        isPaused = false;
        // Movement restarts toward the location's current position, so a moved location is picked
        // up on resume.
        characterController.AutoMove(location.position);
    }

    private void onFoundPlayer(Transform t)
    {
        if (!isPaused)
        {
            pauseMove();
        }
    }

    private void onExitPlayer()
    {
        if (isPaused)
        {
            resumeMove();
        }
    }
}
