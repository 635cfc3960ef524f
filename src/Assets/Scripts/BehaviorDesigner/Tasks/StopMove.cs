/*
 * Action that stops the movement of the AbstractCharacterController cached in OnAwake and returns
 * Success on the same update.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Bushido Saga")]
[TaskDescription("Stop move character.")]
public class StopMove : Action
{
	private AbstractCharacterController characterController;

	public override void OnAwake()
	{
		characterController = gameObject.GetComponent<AbstractCharacterController>();
	}

	public override TaskStatus OnUpdate()
	{
		characterController.StopMovement();
		return TaskStatus.Success;
	}
}
