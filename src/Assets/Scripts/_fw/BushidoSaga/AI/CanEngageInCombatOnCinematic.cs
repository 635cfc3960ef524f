/*
 * Behavior tree condition that succeeds only in the CINEMATIC gameplay state when this character's
 * CanEngageInCombatOnCinematic flag is set, and fails otherwise.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("Bushido Saga")]
public class CanEngageInCombatOnCinematic : Conditional
{
    private CharacterComponent characterComponent;

    public CanEngageInCombatOnCinematic() { }

    public override void OnAwake()
    {
        // A component that is already assigned is kept; otherwise it comes from the same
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
            if (characterComponent.CanEngageInCombatOnCinematic)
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
            // Outside a cinematic, the condition logs a warning tied to this GameObject on every
            // tick, besides failing.
            Debug.LogWarning("[CanEngageInCombatOnCinematic] Need the cinematic gamestate to be used ", gameObject);
            status = TaskStatus.Failure;
        }
        return status;
    }
}
