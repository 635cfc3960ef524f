/*
 * Draws a yellow wire sphere matching this object's SphereCollider radius in the editor.
 */
using UnityEngine;

public class GizmoDrawer : MonoBehaviour {



	void OnDrawGizmos()
	{
		float radius = gameObject.GetComponent<SphereCollider>().radius;
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(transform.position, radius);
	}

}
