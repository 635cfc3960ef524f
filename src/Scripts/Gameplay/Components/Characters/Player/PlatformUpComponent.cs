/*
 * Raises the object at 3 units per second while up is true, with no upper limit, and otherwise
 * lowers it back to the height recorded in Awake.
 */
using UnityEngine;

public class PlatformUpComponent : MonoBehaviour
{
	[SerializeField]
	private bool up;

	private float mainY;
	private float speed = 3f;
	
	void Awake ()
	{
		mainY = transform.position.y;
	}

	void Update()
	{
		if (up)
		{
			transform.Translate(0, speed * Time.deltaTime, 0);
		}
		else
		{
			if (!up)
			{
				if (transform.position.y > mainY)
				{
					transform.Translate(0, -speed*Time.deltaTime, 0);
				}
				else
				{
					// Snaps to mainY so the last downward step cannot leave the object below its
					// start height.
					transform.position = new Vector3(transform.position.x, mainY, transform.position.z);
				}
			}
		}
	}

	void setUp()
	{
		up=true;
	}

	void setDown()
	{
		up = false;
	}
}
