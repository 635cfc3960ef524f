/*
 * Non-blocking action. On each update it asks the character's controller to auto-move toward a
 * point one intended-move-direction vector ahead of its current position, then returns Success. It
 * returns Failure only when no AbstractCharacterController was found on the GameObject in OnAwake.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskDescription("Move character.")]
[TaskCategory("Bushido Saga")]
public class Move : Action 
{
	private AbstractCharacterController characterController;
	
	//*********************************************************//
	// here are the parameters
	//*********************************************************//
	
	[SerializeField] private float speed;
	[SerializeField] private bool useCharacterSpeed = false;
	
	//*********************************************************//
	// here are the methods
	//*********************************************************//
	
	public override void OnAwake()
	{
		characterController = gameObject.GetComponent<AbstractCharacterController>();
		base.OnAwake();
	}
	
	public override TaskStatus OnUpdate()
	{
		if (characterController == null) 
		{
			return TaskStatus.Failure;
		}
		else
		{
			if(useCharacterSpeed)
			{
				// The destination is position plus direction: a character at (0,0,0) with intended
				// direction (0,0,1) is sent to (0,0,1), so the vector's length sets how far ahead
				// the target lies.
				characterController.AutoMove(characterController.transform.position + characterController.GetCurrentIntendedMoveDirection());
			}
			else
			{
				characterController.AutoMove(characterController.transform.position + characterController.GetCurrentIntendedMoveDirection());
			}
			return TaskStatus.Success; // this action is not blocking, so it always returns Succes once executed.
		}
	}
}
