/*
 * Endless patrol action that always returns Running. While a route exists, cinematic mode is off
 * and no auto-move is in progress, a timer grows until it passes the wait time of the last chosen
 * point. The route then picks the next point from the current position and the remembered point,
 * and the character auto-moves there.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskDescription("Patrol between points, or just stand idle if no points set.")]
[TaskCategory("Bushido Saga")]
public class Patrol : BaseAction 
{
	private float timer;
	private PatrolPoint previousPoint;
	
	private float waitTime = 0f;

	public override void OnStart()
	{
		base.OnStart();
		characterController.StopMovement();
		timer = 0f;
		previousPoint = null;
	}

	public override TaskStatus OnUpdate()
	{
		if(characterComponent.IsInCinematicMode)
		{
			characterController.StopMovement();
		}
		if (characterComponent.PatrolRoute != null && !characterComponent.IsInCinematicMode && !characterController.IsInAutoMove())
		{
			timer += Time.deltaTime;
			// The timer advances only while not auto-moving, so the wait counts from arrival.
			// waitTime starts at 0, which means the first move begins on the first eligible frame.
			if (timer > waitTime)
			{
				PatrolPoint nextPoint;
				PatrolPoint targetPoint = characterComponent.PatrolRoute.FindNextPoint(transform.position, previousPoint, out nextPoint);
				previousPoint = nextPoint;

				if (targetPoint != null)
				{
					waitTime = targetPoint.WaitTime;
					timer = 0f;

					characterController.AutoMove(targetPoint.transform, targetPoint.MatchOrientation);
				}
			}
		}
		return TaskStatus.Running;
	}
}
