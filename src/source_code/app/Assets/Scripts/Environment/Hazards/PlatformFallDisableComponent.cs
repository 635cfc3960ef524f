/*
 * Waits two seconds after a platform piece starts falling, then polls its vertical speed. Once the
 * piece has come to rest, it adds RemoveObjectComponent and destroys itself.
 */
using System;
using System.Collections;
using UnityEngine;

public class PlatformFallDisableComponent : AbstractHazard
{
	private const float YIELD_TIME = 0.1f;

	private const float VELOCITY_TO_DESTROY = 0.05f;

	private Rigidbody ownRigidBody;

	private IEnumerator Start()
	{
		this.ownRigidBody = base.GetComponent<Rigidbody>();
		if (base.GetComponent<PlatformVibrationComponent>())
		{
			UnityEngine.Object.Destroy(base.GetComponent<PlatformVibrationComponent>());
		}
		yield return new WaitForSeconds(2f);
		base.StartCoroutine(this.checkVelocity());
		yield break;
	}

	/// <summary>
	/// Vertical speed is sampled twice, 0.1 s apart, and both samples must be at most 0.05 to count
	/// as settled. For example, 0.03 followed by 0.2 fails. Otherwise a fresh copy of this
	/// coroutine starts and the current one ends.
	/// </summary>
	private IEnumerator checkVelocity()
	{
		bool isConstantVelocity = false;
		Vector3 velocity = this.ownRigidBody.velocity;
		if (Mathf.Abs(velocity.y) <= VELOCITY_TO_DESTROY)
		{
			isConstantVelocity = true;
		}
		yield return new WaitForSeconds(YIELD_TIME);
		if (Mathf.Abs(this.ownRigidBody.velocity.y) > VELOCITY_TO_DESTROY)
		{
			isConstantVelocity = false;
		}
		if (isConstantVelocity)
		{
			base.gameObject.AddComponent<RemoveObjectComponent>();
			UnityEngine.Object.Destroy(this);
		}
		else
		{
			base.StartCoroutine(this.checkVelocity());
		}
		yield break;
	}
}
