/*
 * Behavior tree condition that succeeds when the CharacterComponent on its own GameObject reports
 * dead, so it checks whichever character runs the tree.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskDescription("Check if Player is dead.")]
[TaskCategory("Bushido Saga")]
public class IsDead : Conditional
{
    private CharacterComponent characterComponent;

    public IsDead () { }

    public override void OnAwake()
    {
        if (characterComponent == null)
        {
            characterComponent = GetComponent<CharacterComponent>();
        }
    }

    public override TaskStatus OnUpdate()
    {
        TaskStatus status;
        if (characterComponent.IsDead())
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
