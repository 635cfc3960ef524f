/*
 * A Behavior Designer action that walks the character along RouteToGuide one point at a time while
 * another character follows. Each update compares the distance to the guided character with
 * MaxDistanceToGuide. Moving out of range stops movement and fires OnLostGuided; coming back
 * resumes the move to the current target. When not lost and the auto-move has finished, the route
 * is asked for the next point. A null point clears IsGuiding, fires OnEndedGuide and returns
 * Success.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("Bushido Saga")]
[TaskDescription("Leads the character to be guided along the route to guide, waiting for it while it is farther than the max distance to guide.")]
public class GuideRoute : BaseAction
{
    private PatrolPoint previousPoint;
    private PatrolPoint targetPoint;
    private bool lost;

    public override void OnStart()
    {
        base.OnStart();
        previousPoint = null;
        targetPoint = null;
        lost = false;
    }

    public override TaskStatus OnUpdate()
    {
        CharacterComponent guided = characterComponent.CharacterWillBeGuided;
        // Without a character to guide, far stays false and the route runs without waiting.
        bool far = guided != null && Vector3.Distance(transform.position, guided.transform.position) > characterComponent.MaxDistanceToGuide;
        // Acts only when far changes, so OnLostGuided fires once per loss rather than every frame.
        if (far != lost)
        {
            lost = far;
            if (lost)
            {
                characterController.StopMovement();
                if (characterComponent.OnLostGuided != null)
                {
                    characterComponent.OnLostGuided();
                }
            }
            else if (targetPoint != null)
            {
                characterController.AutoMove(targetPoint.transform, targetPoint.MatchOrientation);
            }
        }
        if (lost || characterController.IsInAutoMove())
        {
            return TaskStatus.Running;
        }

        PatrolPoint nextPreviousPoint;
        // The previous point this call hands back is fed into the next call.
        targetPoint = characterComponent.RouteToGuide.FindNextPoint(transform.position, previousPoint, out nextPreviousPoint);
        previousPoint = nextPreviousPoint;
        if (targetPoint == null)
        {
            characterComponent.IsGuiding = false;
            if (characterComponent.OnEndedGuide != null)
            {
                characterComponent.OnEndedGuide();
            }
            return TaskStatus.Success;
        }
        characterController.AutoMove(targetPoint.transform, targetPoint.MatchOrientation);
        return TaskStatus.Running;
    }
}
