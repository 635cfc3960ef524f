/*
 * Action that fetches the CharacterBaseController on every update, stops its movement and returns
 * Success at once.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskDescription("Disable AI and stop player")]
[TaskCategory("Bushido Saga")]
public class StopAI : Action 
{
	public override TaskStatus OnUpdate()
	{
		GetComponent<CharacterBaseController>().StopMovement();
		return TaskStatus.Success;
	}
}
