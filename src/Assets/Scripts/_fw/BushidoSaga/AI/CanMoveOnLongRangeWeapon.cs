/*
 * Behavior tree condition that turns the controller's CanMoveWithLongRangeWeapon flag into Success
 * or Failure on every tick; the controller is fetched once in OnAwake from the same GameObject.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("Bushido Saga")]
public class CanMoveOnLongRangeWeapon : Conditional 
{
    private AbstractCharacterController characterController;

    public CanMoveOnLongRangeWeapon() { }

    public override void OnAwake()
    {
        characterController = gameObject.GetComponent<AbstractCharacterController>();
    }

    public override TaskStatus OnUpdate()
    {
        TaskStatus status;

        if (characterController.CanMoveWithLongRangeWeapon)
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
