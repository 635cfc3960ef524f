/*
 * Behavior tree condition that succeeds if the character already has a current melee weapon or has
 * one available, so either source is enough to pass.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("Bushido Saga")]
public class HasMeleeWeapon : Conditional 
{
    private CharacterComponent characterComponent;

    public HasMeleeWeapon() { }

    public override void OnAwake()
    {
        characterComponent = gameObject.GetComponent<CharacterComponent>();
    }

    public override TaskStatus OnUpdate()
    {
        TaskStatus status;
        if (characterComponent.HasCurrentMeleeWeapon() || characterComponent.HasMeleeWeaponAvailable())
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
