/*
 * Behavior tree condition that succeeds while this character's CharacterComponent reports
 * awareness of an enemy, and fails otherwise.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskDescription("Check if this character is aware of an enemy.")]
[TaskCategory("Bushido Saga")]
public class IsAwareOfEnemy : Conditional
{
    private CharacterComponent characterComponent;

    public IsAwareOfEnemy() { }

    public override void OnAwake()
    {
        // The component is fetched from the same GameObject only if none is assigned yet, and a
        // missing one is logged with the object's name.
        if (characterComponent == null)
        {
            characterComponent = GetComponent<CharacterComponent>();
            if (characterComponent == null)
            {
                Debug.LogError("[IsAwareOfEnemy] Can't get EnemyComponent from " + transform.name);
            }
        }
    }

    public override TaskStatus OnUpdate()
    {
        TaskStatus status;
        if (characterComponent.IsAwareOfAnEnemy())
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
