/*
 * Behavior tree condition that succeeds while the target is strictly closer than custonRange to
 * this character, comparing squared distances so no square root is taken.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("Bushido Saga")]
[TaskDescription("")]
public class InCustomRange : Conditional
{
    protected Transform target;
    private AbstractCharacterController characterController;
    private float customRangeSqr;

    [SerializeField]
    private float custonRange = 4;
    

	public InCustomRange() { }

    public override void OnAwake()
    {
        // Without an assigned target, the player controller's transform is used.
        if(target == null)
            target = PlayerController.Instance.transform;

        characterController = gameObject.GetComponent<AbstractCharacterController>();
        // The range is squared only here, so later changes to custonRange have no effect; the
        // default 4 gives a threshold of 16.
        customRangeSqr = custonRange * custonRange;
    }

    public override TaskStatus OnUpdate()
    {
        TaskStatus status;
        float sqrDist = (target.position - characterController.transform.position).sqrMagnitude;
        if (sqrDist < customRangeSqr)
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
