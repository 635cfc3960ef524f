/*
 * Behavior tree condition that succeeds while the character's controller reports it can attack,
 * and fails otherwise; the controller is looked up once in OnAwake.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("Bushido Saga")]
[TaskDescription("Verifies if character can attack")]
public class CanAttack : Conditional
{
    protected AbstractCharacterController characterController;

	public CanAttack() { }

    public override void OnAwake()
    {
        this.characterController = gameObject.GetComponent<AbstractCharacterController>();
    }

    public override TaskStatus OnUpdate()
    {
        if (characterController.CanAttack())
        {
            return TaskStatus.Success;
        }
        return TaskStatus.Failure;
    }
}
