/*
 * Moves its object up 0.002 units per frame for about 300 frames, then down for 300 frames, and
 * repeats. Because it counts frames, its speed follows the frame rate.
 */
using UnityEngine;

public class UpAndDownComponent : MonoBehaviour
{
	private int counter;

	private int direction;

	private void Start()
	{
	}

	private void Update()
	{
		this.counter++;
		if (this.counter >= 300)
		{
			this.direction = 1;
		}
		if (this.counter >= 600)
		{
			this.counter = 0;
			this.direction = 0;
		}
		if (this.direction == 0)
		{
			base.transform.Translate(Vector3.up * 0.002f);
		}
		else
		{
			base.transform.Translate(Vector3.down * 0.002f);
		}
	}
}
