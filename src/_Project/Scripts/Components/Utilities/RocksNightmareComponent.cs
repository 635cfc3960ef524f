/*
 * Slides the object in world space at nextPoint units per second while canMove is set. It snaps
 * the object to nextTarget and stops once the remaining distance is shorter than one frame's step,
 * so the last step never overshoots.
 */
using UnityEngine;
public class RocksNightmareComponent : MonoBehaviour 
{
	public PuzzleNightmareController.MovementAxis move;

	public float moveAmountY = 3;
	public float moveAmountZ = 3;
	public float moveSpeed = 1;
	private Vector3 nextPoint;
	private Vector3 nextTarget;
	private Vector3 mainPosition;
	private bool canMove;
	
	private void Start() 
	{
		nextPoint = Vector3.zero;
		// The object starts at rest, with its target set to its current local position.
		nextTarget = transform.localPosition;
	}
	
	private void Update()
	{
		if(canMove)
		{
			transform.Translate(nextPoint*Time.deltaTime,Space.World);
			if(Vector3.Distance (transform.localPosition,nextTarget) <  nextPoint.magnitude*Time.deltaTime)
			{
				transform.localPosition = nextTarget;
				canMove = false;
				nextPoint = Vector3.zero;
			}
		}
	}
}
