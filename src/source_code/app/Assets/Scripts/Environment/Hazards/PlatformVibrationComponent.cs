/*
 * Bobs its object up and down by 0.02 around its starting local height at 0.25 units per second.
 * The first direction is picked at random.
 */
using System;
using UnityEngine;

public class PlatformVibrationComponent : AbstractHazard
{
	private float min;

	private float max;

	private float speed = 0.25f;

	private bool flip;

	private Vector3 position;

	private void Start()
	{
		this.min = base.transform.localPosition.y - 0.02f;
		this.max = base.transform.localPosition.y + 0.02f;
		// Random.Range(0, 2) on ints returns 0 or 1, so each direction has even odds.
		this.speed = ((UnityEngine.Random.Range(0, 2) != 0) ? (-this.speed) : this.speed);
		this.flip = (this.speed > 0f);
		this.position = base.transform.localPosition;
	}

	/// <summary>
	/// flip true means moving up. The bound is checked against the previous frame's position, so
	/// the object can pass min or max by one frame's step before turning.
	/// </summary>
	private void Update()
	{
		if (this.flip)
		{
			if (this.position.y > this.max)
			{
				this.speed = -this.speed;
				this.flip = false;
			}
		}
		else if (this.position.y < this.min)
		{
			this.speed = -this.speed;
			this.flip = true;
		}
		base.transform.Translate(0f, this.speed * Time.deltaTime, 0f, Space.Self);
		this.position = base.transform.localPosition;
	}
}
