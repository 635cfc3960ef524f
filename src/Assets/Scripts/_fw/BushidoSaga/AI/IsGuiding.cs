/*
 * Behavior tree condition that mirrors this character's IsGuiding flag, fetching the
 * CharacterComponent from the same GameObject in OnAwake unless one is already assigned.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("Bushido Saga")]
public class IsGuiding : Conditional
{
    private CharacterComponent characterComponent;

	public IsGuiding () { }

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
        if (characterComponent.IsGuiding)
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
