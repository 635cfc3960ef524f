/*
 * Makes a group of child rigidbodies into a breakable platform. Weapon hits lower its health, and
 * each hit that leaves health at or above zero shakes every piece for half a second. A hit that
 * pushes health below zero starts the fall coroutine. That coroutine shakes the pieces for
 * resistance seconds, then drops them and hands them to PlatformFallDisableComponent. The
 * inVibration, falling and hasDestroyed flags keep the shake and fall coroutines from overlapping
 * or repeating.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlatformFallComponent : AbstractHazard
{
	/// <summary>
	/// Seconds the pieces shake before dropping; set to zero when the destroying hit lands before
	/// any fall has started.
	/// </summary>
	public float resistance;

	public float fullHealth;

	private float currentHealth;

	private Rigidbody[] childrenRigidbody;

	private bool falling;

	private bool inVibration;

	private bool hasDestroyed;

	/// <summary>
	/// Pieces start kinematic so they hold in place until the fall frees them.
	/// </summary>
	private void Awake()
	{
		this.childrenRigidbody = base.GetComponentsInChildren<Rigidbody>();
		foreach (Rigidbody rigidbody in childrenRigidbody)
		{
			rigidbody.isKinematic = true;
		}
		this.currentHealth = this.fullHealth;
	}

	/// <summary>
	/// The hit is ignored when the weapon has no wielder controller, when the wielder is not
	/// attacking, or after destruction. Damage is AttackPower times weapon damage, e.g. 2 × 15 =
	/// 30. From health 20 that leaves -10, which is below zero and starts the fall; a result of
	/// exactly 0 would only shake the platform.
	/// </summary>
	private void Damage(GameObject go)
	{
		WeaponBase component = go.GetComponent<WeaponBase>();
		if (!component.GetWielderController())
		{
			return;
		}
		CharacterComponent characterComponent = component.GetWielderController().GetCharacterComponent();
		if (component.GetWielderController() && (!component.GetWielderController().IsAttacking() || this.hasDestroyed))
		{
			return;
		}
		float damage = characterComponent.AttackPower * component.Item.WeaponData.Damage;
		HudManager.Instance.CreateFloatingText(base.gameObject, "Damage " + damage, HudManager.FloatingTextType.DamegeText, 0f, false);
		this.currentHealth -= damage;
		if (this.currentHealth < 0f)
		{
			if (this.inVibration)
			{
				// Stopping by name works because damageVibrate is started by name everywhere in
				// this class.
				base.StopCoroutine("damageVibrate");
				this.inVibration = false;
			}
			foreach (Rigidbody rigidbody in this.childrenRigidbody)
			{
				PlatformVibrationComponent[] components = rigidbody.GetComponents<PlatformVibrationComponent>();
				foreach (PlatformVibrationComponent obj in components)
				{
					UnityEngine.Object.Destroy(obj);
				}
			}
			if (!this.falling)
			{
				this.resistance = 0f;
			}
			this.hasDestroyed = true;
			this.FallPlatform();
		}
		else
		{
			// A running shake is stopped and its added components removed, so the restarted shake
			// does not stack a second vibration on each piece.
			if (this.inVibration)
			{
				base.StopCoroutine("damageVibrate");
				foreach (Rigidbody rigidbody in this.childrenRigidbody)
				{
					UnityEngine.Object.Destroy(rigidbody.GetComponent<PlatformVibrationComponent>());
				}
				this.inVibration = false;
			}
			base.StartCoroutine("damageVibrate");
		}
	}

	private void FallPlatform()
	{
		if (this.falling)
		{
			return;
		}
		Debug.Log("Falling");
		base.StartCoroutine(this.yieldForFall());
		this.falling = true;
	}

	private IEnumerator yieldForFall()
	{
		foreach (Rigidbody rigidbody in this.childrenRigidbody)
		{
			if (!rigidbody.GetComponent<PlatformVibrationComponent>())
			{
				rigidbody.gameObject.AddComponent<PlatformVibrationComponent>();
			}
		}
		yield return new WaitForSeconds(this.resistance);
		// Pieces without a BoxCollider are destroyed instead of dropped. The others become
		// dynamic, lose their shake, and get a component that removes them once they settle.
		foreach (Rigidbody rigidbody in this.childrenRigidbody)
		{
			if (!rigidbody.GetComponent<BoxCollider>())
			{
				UnityEngine.Object.Destroy(rigidbody.gameObject);
				continue;
			}
			rigidbody.isKinematic = false;
			PlatformVibrationComponent[] components = rigidbody.GetComponents<PlatformVibrationComponent>();
			foreach (PlatformVibrationComponent obj in components)
			{
				UnityEngine.Object.Destroy(obj);
			}
			rigidbody.gameObject.AddComponent<PlatformFallDisableComponent>();
		}
		// Only the first entry that compares non-null gets pushed, with force 100 and radius 5
		// centred on its own position.
		for (int i = 0; i < this.childrenRigidbody.Length; i++)
		{
			if (this.childrenRigidbody[i] != null)
			{
				this.childrenRigidbody[i].AddExplosionForce(100f, this.childrenRigidbody[i].transform.position, 5f);
				break;
			}
		}
	}

	private IEnumerator damageVibrate()
	{
		this.inVibration = true;
		foreach (Rigidbody rigidbody in this.childrenRigidbody)
		{
			rigidbody.gameObject.AddComponent<PlatformVibrationComponent>();
		}
		yield return new WaitForSeconds(0.5f);
		foreach (Rigidbody rigidbody in this.childrenRigidbody)
		{
			UnityEngine.Object.Destroy(rigidbody.GetComponent<PlatformVibrationComponent>());
		}
		this.inVibration = false;
	}
}
