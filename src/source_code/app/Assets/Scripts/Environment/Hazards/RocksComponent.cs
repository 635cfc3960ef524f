/*
 * Holds a set of child rock rigidbodies kinematic until runAction releases them. It then pushes
 * them along direction for about three seconds. Each rock gets a TriggerEventComponent wired to
 * onEnter for Player and Enemy contacts, and onEnter works out an impact-scaled damage value.
 */
using System.Collections;
using UnityEngine;

public class RocksComponent : AbstractHazard
{
	private const float DAMAGE_START = 2f;

	private const float DAMAGE_FACTOR = 0.2f;

	private const float ADD_FORCE_CONSTANT = 3f;

	public Vector3 direction;

	public float intensity;

	private Rigidbody[] componentsInChildren;

	private void Awake()
	{
		this.componentsInChildren = base.GetComponentsInChildren<Rigidbody>();
		foreach (Rigidbody rigidbody in this.componentsInChildren)
		{
			rigidbody.isKinematic = true;
		}
	}

	private void runAction()
	{
		foreach (Rigidbody rigidbody in this.componentsInChildren)
		{
			rigidbody.isKinematic = false;
			// The registration passes this component, the method name onEnter and the Player and
			// Enemy tag names. sendThisGameObject is also set on the component.
			TriggerEventComponent triggerEventComponent = rigidbody.gameObject.AddComponent<TriggerEventComponent>();
			triggerEventComponent.AddCollisionEvent(this, "onEnter", new string[]
			{
				Tags.Player.ToString(),
				Tags.Enemy.ToString()
			}, true, false, TriggerEventComponent.triggerType.Enter);
			triggerEventComponent.sendThisGameObject = true;
		}
		base.StartCoroutine(this.forceConstant());
	}

	/// <summary>
	/// Impact is the downward speed, and only its excess over 2 counts. For example, mass 10
	/// falling at 5 gives 10 × 0.2 × (5 − 2) = 6. An impact below 2, or any upward motion, returns
	/// early.
	/// </summary>
	private void onEnter(GameObject go)
	{
		float damage = go.GetComponent<Rigidbody>().mass * 0.2f;
		float impact = go.GetComponent<Rigidbody>().velocity.y * -1f;
		Debug.Log("Impact = " + impact);
		if (impact < 0f)
		{
			return;
		}
		if (impact < 2f)
		{
			return;
		}
		impact -= 2f;
		damage *= impact;
		Debug.Log("Damage = " + damage);
	}

	/// <summary>
	/// Kinetic energy ½mv². The direction change does not alter the speed, so mass 2 at speed 3
	/// gives 9.
	/// </summary>
	public float kinectEnergy(Rigidbody target)
	{
		Vector3 lhs = base.transform.InverseTransformDirection(target.velocity);
		return target.mass * Mathf.Pow(lhs.magnitude, 2f) * 0.5f;
	}

	/// <summary>
	/// Adds intensity × direction to every rock once per frame until 3 seconds of frame time have
	/// passed.
	/// </summary>
	private IEnumerator forceConstant()
	{
		float timer = 0f;
		while (timer < 3f)
		{
			Rigidbody[] array = this.componentsInChildren;
			foreach (Rigidbody rigidbody in array)
			{
				rigidbody.AddForce(this.intensity * this.direction);
			}
			timer += Time.deltaTime;
			yield return null;
		}
		yield break;
	}
}
