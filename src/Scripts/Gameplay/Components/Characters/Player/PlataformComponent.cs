/*
 * Moves a Rigidbody platform through a list of target transforms at a constant speed, advancing
 * the current index once it stands on a target. goToFoward starts false, so the first target
 * reached is index 0. After that, PingPong turns forward, while Loop keeps walking the list in
 * decreasing order and wraps from 0 to the last index.
 */
using UnityEngine;

public class PlataformComponent : MonoBehaviour
{
	private enum Movement
	{
		PingPong,
		Loop,
	}

	[SerializeField]
	private Movement movementType;
	[SerializeField]
	private Transform[] targetPositions;
	[SerializeField]
	private float velocity;

	private Rigidbody rigid;
	private int currentIndex;
	private bool goToFoward;

	void Awake()
	{
		rigid = GetComponent<Rigidbody>();
	}

	void Update()
	{
		if (targetPositions != null)
		{
			if (goToFoward)
			{
				if (transform.position != targetPositions[currentIndex].position)
				{
					rigid.MovePosition(Vector3.MoveTowards(transform.position, targetPositions[currentIndex].position, velocity * Time.deltaTime));
				}
				else
				{
					currentIndex += 1;

					if (currentIndex > targetPositions.Length - 1)
					{
						switch (movementType)
						{
							case Movement.PingPong:
								goToFoward = false;
								// Steps back to the last index, which is already reached, so on
								// the next frame the index moves on to Length - 2.
								currentIndex -= 1;
								break;
							case Movement.Loop:
								currentIndex = 0;
								break;
						}
					}
				}
			}
			else
			{
				if (transform.position != targetPositions[currentIndex].position)
				{
					rigid.MovePosition(Vector3.MoveTowards(transform.position, targetPositions[currentIndex].position, velocity * Time.deltaTime));
				}
				else
				{
					currentIndex -= 1;

					if (currentIndex < 0)
					{
						switch (movementType)
						{
							case Movement.PingPong:
								goToFoward = true;
								currentIndex += 1;
								break;
							case Movement.Loop:
								currentIndex = targetPositions.Length - 1;
								break;
						}
					}
				}
			}
		}
	}
	
}
