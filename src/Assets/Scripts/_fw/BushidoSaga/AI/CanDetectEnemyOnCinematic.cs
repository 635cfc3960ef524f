/*
 * Behavior tree condition that succeeds only in the CINEMATIC gameplay state when this character's
 * CanDetectEnemyOnCinematic flag is set; in every other gameplay state it fails regardless of the
 * flag.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("Bushido Saga")]
public class CanDetectEnemyOnCinematic : Conditional
{
    private CharacterComponent characterComponent;

    public CanDetectEnemyOnCinematic() { }

    public override void OnAwake()
    {
        // A component that is already assigned is kept; otherwise it is fetched from the same
        // GameObject.
        if (characterComponent == null)
        {
            characterComponent = GetComponent<CharacterComponent>();
        }
    }

    public override TaskStatus OnUpdate()
    {
        TaskStatus status;
        GameManager.GameplayState state = GameManager.GetGameplayState();
        if (state == GameManager.GameplayState.CINEMATIC)
        {
            if (characterComponent.CanDetectEnemyOnCinematic)
            {
                status = TaskStatus.Success;
            }
            else
            {
                status = TaskStatus.Failure;
            }
        }
        else
        {
            status = TaskStatus.Failure;
        }
        return status;
    }
}
