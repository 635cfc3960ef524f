/*
 * Behavior tree conditional that returns Success while this character treats the player's
 * component as hostile and Failure otherwise. Both the own component and the player target are
 * cached once in OnAwake.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskDescription("Checks if the target character is considered a hostile character.")]
[TaskCategory("Bushido Saga")]
public class IsTargetHostile : Conditional {
	private CharacterComponent characterComponent;
	private CharacterComponent targetCharacter;

	public override void OnAwake()
	{
		characterComponent = GetComponent<CharacterComponent>();
		targetCharacter = PlayerController.Instance.getPlayerComponent();
		base.OnAwake();
	}
	
	public override TaskStatus OnUpdate()
	{
		TaskStatus taskStatus;
		if(characterComponent.IsCharacterHostile(targetCharacter))
		{
			taskStatus = TaskStatus.Success;
		}
		else
		{
			taskStatus = TaskStatus.Failure;
		}
		return taskStatus;
	}
}
