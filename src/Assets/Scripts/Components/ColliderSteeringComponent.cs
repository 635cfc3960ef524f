/*
 * Trigger sensor whose colliding flag is set while any collider other than the parent's and not
 * tagged Enemy touches it. The flag is cleared when such a collider leaves. If two colliders
 * overlap and one exits, OnTriggerStay from the remaining one sets the flag again on the next
 * physics step. A parent transform is required.
 */
using UnityEngine;

public class ColliderSteeringComponent : MonoBehaviour 
{
	public enum ColliderType
	{
		NONE, FRONT, LEFT, RIGHT
	}

	[SerializeField] private bool colliding = false;
	[SerializeField] private ColliderSteeringComponent.ColliderType colliderType = ColliderType.NONE;

	void OnTriggerEnter(Collider c)
	{
		if(c.gameObject != transform.parent.gameObject 
		   && c.gameObject.tag != Tags.Enemy.ToString())
		{
			colliding = true;
		}
	}
	
	void OnTriggerStay(Collider c)
	{
		if(c.gameObject != transform.parent.gameObject
		   && c.gameObject.tag != Tags.Enemy.ToString())
		{
			colliding = true;
		}
	}
	
	void OnTriggerExit(Collider c)
	{
		if(c.gameObject != transform.parent.gameObject
		   && c.gameObject.tag != Tags.Enemy.ToString())
		{
			colliding = false;
		}
	}
	
	public ColliderSteeringComponent.ColliderType getColliderType()
	{
		return colliderType;
	}

	public bool isColliding()
	{
		return colliding;
	}
}
