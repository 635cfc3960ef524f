/*
 * Base behavior tree action that caches the character's CharacterComponent and
 * AbstractCharacterController in OnAwake, and lets subclasses set a target and its controller
 * through SetTarget. Subclasses overriding OnAwake must call base before using these fields.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

public class BaseAction : Action
{
    protected Transform target;
    protected CharacterComponent characterComponent;
    protected AbstractCharacterController characterController;
    protected AbstractCharacterController targetController;
    protected float distanceToTarget;

	public BaseAction() { }

    public override void OnAwake()
    {
        this.characterComponent = gameObject.GetComponent<CharacterComponent>();
        this.characterController = gameObject.GetComponent<AbstractCharacterController>();
        base.OnAwake();
    }

    protected void SetTarget(Transform targetParam)
    {
        target = targetParam;
        targetController = target.GetComponent<AbstractCharacterController>();
    }
}
