/*
 * While the player is inside this trigger, the footbridge object is moved to the Ignore Raycast
 * layer, and it is put back on the Ground layer when the player leaves.
 */
using UnityEngine;

public class FootbridgeComponent : MonoBehaviour {

	[SerializeField] private GameObject footbridgeGameObject;
	
	public void OnTriggerEnter(Collider other)
	{
		if(other.gameObject == PlayerComponent.Instance.gameObject)
		{
			footbridgeGameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
		}
	}

	public void OnTriggerExit(Collider other)
	{
		if(other.gameObject == PlayerComponent.Instance.gameObject)
		{
			footbridgeGameObject.layer = LayerMask.NameToLayer("Ground");
		}
	}
}
