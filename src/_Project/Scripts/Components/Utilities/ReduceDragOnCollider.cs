/*
 * Sets the rigidbody's drag to dragValue after the object has stayed on a Ground-tagged collider
 * for yieldSecondsToChangeDrag seconds. Leaving the ground earlier cancels the pending change, and
 * once the change is made all later collisions are ignored.
 */
using UnityEngine;
using System.Collections;

public class ReduceDragOnCollider : MonoBehaviour {
	public float yieldSecondsToChangeDrag;
	public float dragValue;
	private bool changedDrag;

	void OnCollisionEnter (Collision obj)
	{
		if(!changedDrag)
		{
			if(obj.gameObject.tag == "Ground")
			{
				StartCoroutine(inObjectCoroutine());
			}
		}
	}
	void OnCollisionExit (Collision obj)
	{
		if(!changedDrag)
		{
			if(obj.gameObject.tag == "Ground")
			{
				StopAllCoroutines();
			}
		}
	}

	IEnumerator inObjectCoroutine()
	{
		yield return new WaitForSeconds(yieldSecondsToChangeDrag);
		changedDrag = true;
		GetComponent<Rigidbody>().drag = dragValue;
	}
}
