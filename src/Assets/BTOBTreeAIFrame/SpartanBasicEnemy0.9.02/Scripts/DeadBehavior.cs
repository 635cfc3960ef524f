/*
 * Stops this character's movement once, when the behaviour starts.
 */
using UnityEngine;

public class DeadBehavior : ActionBehavior
{
	#region Methods
	void Start()
	{
		gameObject.GetComponent<CharacterBaseController>().StopMovement();
	}
	#endregion
}
