/*
 * Launches the object as a physics body on Throw and freezes it again as kinematic when it hits a
 * collider on a layer in layerMask.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class ThrowGameObjectComponent : MonoBehaviour
{
	[SerializeField]
	private LayerMask layerMask;

	private Rigidbody rigidBodyComponent;

	public void Throw(Vector3 force)
	{
		if(rigidBodyComponent == null)
		{
			rigidBodyComponent = GetComponent<Rigidbody>();

		}
		rigidBodyComponent.isKinematic = false;
		rigidBodyComponent.useGravity = true;
		// The force is scaled by 100 and applied with the default force mode.
		rigidBodyComponent.AddForce(force*100);
	}


	private void OnCollisionEnter(Collision collision)
	{
		// OR-ing in the hit layer's bit leaves the mask unchanged only when that bit is already
		// set: mask 0b0100 with layer 2 stays equal, while layer 3 gives 0b1100 and fails.
		var mask = layerMask.value | (1 << collision.collider.gameObject.layer);

		if (layerMask.value == mask )
		{
			rigidBodyComponent.isKinematic = true;
			rigidBodyComponent.useGravity = false;
		}
	}
}
