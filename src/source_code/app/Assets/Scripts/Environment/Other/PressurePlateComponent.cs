/*
 * A pressure plate that plays its "Take 001" clip forward when a collider with a configured tag
 * enters, and backward when one leaves. It raises OnPressed or OnReleased to match. With isOnce
 * set, the first press disables the plate's own collider.
 */
using System;
using UnityEngine;

public class PressurePlateComponent : MonoBehaviour
{
	[SerializeField]
	private bool isOnce;

	private Animation myAnimation;

	private bool isActivate;

	/// <summary>
	/// Callbacks are null-checked before invoking, so both may stay unset.
	/// </summary>
	public Action OnPressed;

	public Action OnReleased;

	[SerializeField]
	private Tags[] tags = new Tags[1];

	/// <summary>
	/// The setter changes only the flag; it plays no animation and raises no callback.
	/// </summary>
	public bool IsActivate
	{
		get
		{
			return this.isActivate;
		}
		set
		{
			this.isActivate = value;
		}
	}

	private void Awake()
	{
		this.myAnimation = base.GetComponent<Animation>();
	}

	private void OnTriggerEnter(Collider other)
	{
		if (this.CheckTags(other.tag))
		{
			if (this.isOnce)
			{
				// Turning off the collider is what stops later presses when isOnce is set.
				base.GetComponent<Collider>().enabled = false;
			}
			this.isActivate = true;
			this.myAnimation["Take 001"].speed = 1f;
			this.myAnimation.Play();
			if (this.OnPressed != null)
			{
				this.OnPressed();
			}
		}
	}

	public void OnTriggerExit(Collider other)
	{
		if (this.CheckTags(other.tag))
		{
			this.isActivate = false;
			// Speed -1 makes Play run the same clip in reverse, lifting the plate back.
			this.myAnimation["Take 001"].speed = -1f;
			this.myAnimation.Play();
			if (this.OnReleased != null)
			{
				this.OnReleased();
			}
		}
	}

	private bool CheckTags(string tag)
	{
		for (int i = 0; i < this.tags.Length; i++)
		{
			if (tag == this.tags[i].ToString())
			{
				return true;
			}
		}
		return false;
	}
}
