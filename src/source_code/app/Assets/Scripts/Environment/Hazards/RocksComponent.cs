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

	private void onEnter(GameObject go)
	{
		float num = go.GetComponent<Rigidbody>().mass * 0.2f;
		float num2 = go.GetComponent<Rigidbody>().velocity.y * -1f;
		Debug.Log("Impact = " + num2);
		if (num2 < 0f)
		{
			return;
		}
		if (num2 < 2f)
		{
			return;
		}
		num2 -= 2f;
		num *= num2;
		Debug.Log("Damage = " + num);
	}

	public float kinectEnergy(Rigidbody target)
	{
		Vector3 lhs = base.transform.InverseTransformDirection(target.velocity);
		float result = target.mass * Mathf.Pow(lhs.magnitude, 2f) * 0.5f;
		return result;
	}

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
