/*
 * Behavior tree condition that maps the controller's IsDefending to Success or Failure, fetching
 * the controller on every tick.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Bushido Saga")]
[TaskDescription("")]
public class IsDefending : Conditional
{
    public IsDefending() { }

    public override TaskStatus OnUpdate()
    {
        if (this.gameObject.GetComponent<AbstractCharacterController>().IsDefending())
        {
            return TaskStatus.Success;
        }
        return TaskStatus.Failure;
    }
}
