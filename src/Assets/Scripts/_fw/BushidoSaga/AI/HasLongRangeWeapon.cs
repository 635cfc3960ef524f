/*
 * Behavior tree condition that succeeds while the controller reports a long-range weapon
 * available, and fails otherwise; the controller is taken once in OnAwake from the same
 * GameObject.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;


[TaskCategory("Bushido Saga")]
public class HasLongRangeWeapon : Conditional 
{
    private AbstractCharacterController characterController;

    public HasLongRangeWeapon() { }

    public override void OnAwake()
    {
        characterController = gameObject.GetComponent<AbstractCharacterController>();
    }

    public override TaskStatus OnUpdate()
    {
        TaskStatus status;
        if (characterController.HasLongRangeWeaponAvailable())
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
