/*
 * Moves the parent puzzle along the set axis and direction when a collider on a masked layer
 * enters this trigger.
 */
using UnityEngine;

public class PuzzlePressurePlateComponent : MonoBehaviour
{
	[SerializeField]
	private PuzzleNightmareController.MovementAxis movementAxis;
	[SerializeField]
	private bool playForward;
	[SerializeField]
	private LayerMask layerMask;
	
	private PuzzleNightmareController controller;
	
	private void Awake ()
	{
		controller = GetComponentInParent<PuzzleNightmareController> ();
	}
	
	private void OnTriggerEnter (Collider other)
	{
		// Shifting 1 by the layer index and masking tests whether that layer is in the mask.
		if ((1 << other.gameObject.layer & layerMask) != 0  && controller != null)
		{
			controller.Move (movementAxis, playForward);
		}
	}
}
