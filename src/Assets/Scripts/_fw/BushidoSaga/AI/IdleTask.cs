using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Bushido Saga")]
[TaskDescription("To stand by in idle.")]
public class IdleTask : BaseAction
{

	public IdleTask() { }

    /// <summary>
    /// Movement stops once on start and is not enforced again afterwards.
    /// </summary>
    public override void OnStart()
    {
        base.OnStart();
        // Since whenever the character has nothing to do, he should be at idle state.
        characterController.StopMovement();
    }

    public override TaskStatus OnUpdate()
    {
        // Never finishes, so a parent task has to abort it.
        return TaskStatus.Running;
    }

}
