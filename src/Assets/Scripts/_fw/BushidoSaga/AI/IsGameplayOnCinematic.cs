/*
 * Behavior tree condition that succeeds exactly while GameManager reports the CINEMATIC gameplay
 * state, and fails in every other state.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskDescription("Check if gameplay state is on cinematic mode.")]
[TaskCategory("Bushido Saga")]
public class IsGameplayOnCinematic : Conditional
{
    public IsGameplayOnCinematic() { }

    public override TaskStatus OnUpdate()
    {
        TaskStatus status;
        if (GameManager.GetGameplayState() == GameManager.GameplayState.CINEMATIC)
        {
            status = TaskStatus.Success;
        }
        else
        {
            status = TaskStatus.Failure;
        }
        return status;
    }
}
