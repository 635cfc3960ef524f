/*
 * Behavior tree condition that succeeds while the player is strictly inside the enemy's
 * RadiusToShootLongRange, comparing squared distances.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;


[TaskCategory("Bushido Saga")]
[TaskDescription("")]
public class InRangeToShoot : Conditional {
    protected Transform target;
    private EnemyComponent enemyComponent;
    private float rangeToShootSqr;

    public InRangeToShoot()
    { }

    public override void OnAwake()
    {
        this.target = PlayerController.Instance.transform;

        this.enemyComponent = gameObject.GetComponent<EnemyComponent>();
        // The radius is read and squared only here, so later changes are not seen; a radius of 10
        // gives a threshold of 100.
        this.rangeToShootSqr = enemyComponent.RadiusToShootLongRange * enemyComponent.RadiusToShootLongRange;
    }

    public override TaskStatus OnUpdate()
    {
        TaskStatus status;

        float sqrDist = (target.position - this.enemyComponent.transform.position).sqrMagnitude; 
        if (sqrDist < this.rangeToShootSqr)
        {
            status = TaskStatus.Success;
        }
        else
        {
            status = TaskStatus.Failure;
        }
        return status;
    }
}
