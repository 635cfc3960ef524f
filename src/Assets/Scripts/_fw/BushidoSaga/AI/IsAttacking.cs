/*
 * Behavior tree condition that maps the controller's IsAttacking to Success or Failure, looking up
 * the controller on every tick.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Bushido Saga")]
[TaskDescription("")]
public class IsAttacking : Conditional
{
    public IsAttacking() { }

    public override TaskStatus OnUpdate()
    {
        if (this.gameObject.GetComponent<AbstractCharacterController>().IsAttacking())
        {
            return TaskStatus.Success;
        }
        return TaskStatus.Failure;
    }
}
