/*
 * Behavior tree condition that succeeds only when AIManager exists, a duel is active, and this
 * character is not the enemy in the duel. The duelling enemy itself, or any character when no duel
 * is running, gets Failure.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskDescription("Verifies if there is a duel happening in game right now")]
[TaskCategory("Bushido Saga")]
public class IsDuelModeActive : Conditional 
{
    public IsDuelModeActive() { }

    public override TaskStatus OnUpdate()
    {
        TaskStatus status;
        if (AIManager.Instance != null && AIManager.Instance.IsOnDuelMode())
        {
            if (this.transform != AIManager.Instance.GetEnemyOnDuel().transform)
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
