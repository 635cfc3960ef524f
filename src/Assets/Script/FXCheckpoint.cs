using UnityEngine;

/// <summary>
/// Trigger volume that reports the player to FXCheckpointManager. The Collider is needed both for
/// the trigger callbacks and for ClosestPointOnBounds.
/// </summary>
[RequireComponent(typeof(Collider))]
public class FXCheckpoint : MonoBehaviour {

	public enum FXCheckpointState
	{
		NONE,
		OPEN,
		CURRENT_TARGET,
		CLOSED
	}

	[SerializeField]
	private float finalFXValue;
	
	private Collider myCollider;

	private FXCheckpointState currentState;
	
	public float FinalFXValue {
		get {
			return finalFXValue;
		}
	}

	#region Unity Functions

	// Use this for initialization
	void Awake () {
		myCollider = GetComponent<Collider> ();

		if (gameObject.layer != 27) {
			Debug.LogWarning ("[FXCheckpoint] Layer on this FXCheckpoint needs to be set as ArrowCheckpoint. Setting it.", this);
			gameObject.layer = 27;
		}

		currentState = FXCheckpointState.OPEN;
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player") {
			FXCheckpointManager.Instance.OnTriggerOfCheckPoint(this);
		}
	}

	void OnTriggerExit(Collider other)
	{	
		if (other.tag == "Player") {
			// Only call checkpoint if player is moving toward checkpoint.
			Vector3 normPosDif = other.transform.position - transform.position;
			normPosDif.Normalize ();
			float dotNormDif = Vector3.Dot (normPosDif, transform.forward);
			// This fires only when the player leaves on the side opposite transform.forward. For
			// example, with forward (0,0,1), leaving 1 unit behind gives a dot of -1 and triggers;
			// leaving in front gives +1 and does not.
			bool goingOut = dotNormDif < 0.0f;
			if (goingOut) {
				FXCheckpointManager.Instance.OnTriggerOfCheckPoint (this);
			}
		}
	}

	#endregion

	#region External functions

	public void SetState(FXCheckpointState newState)
	{
		currentState = newState;
	}

	/// <summary>
	/// Gets the closest point from checkpoint plane to position by raycast. If no point was found it uses OBB AABB method.
	/// </summary>
	/// <returns>The closest point to checkpoint.</returns>
	/// <param name="position">Position to get distance from.</param>
	/// <param name="closestPoint">Closest point.</param>
	public bool GetClosestPointToCheckpoint(Vector3 position, out Vector3 closestPoint)
	{
		bool found;
		RaycastHit hitInfo;
		// The line runs from position to this checkpoint's centre and can stop on any collider in
		// that layer, not only this one. On a miss, closestPoint is position itself and false is
		// returned.
		if (Physics.Linecast (position, transform.position, out hitInfo, BushidoCollision.ArrowCheckpointLayer)) {
			closestPoint = hitInfo.point;
			found = true;
		} else {
			closestPoint = position;
			found = false;
		}
		return found;
	}

	/// <summary>
	/// Gets the closest point from checkpoint OBB to position.
	/// </summary>
	/// <returns>The closest point from checkpoint OBB to position.</returns>
	/// <param name="position">Position to get distance from.</param>
	public Vector3 GetClosestPointToCheckpoint(Vector3 position)
	{
		// This uses the world axis-aligned bounds, so a rotated collider yields a point on its
		// enclosing box. A position inside the bounds returns itself.
		Vector3 closestPoint = myCollider.ClosestPointOnBounds (position);
		return closestPoint;
	}

	#endregion
}
