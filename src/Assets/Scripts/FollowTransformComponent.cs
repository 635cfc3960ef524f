/*
 * Keeps this object at its starting offset from followTarget on the selected axes; unselected axes
 * keep their own position.
 */
using UnityEngine;

public class FollowTransformComponent : MonoBehaviour
{
    #region Unity Inspector Variables

    [SerializeField]
    private Transform followTarget;

    [SerializeField]
    private bool followPositionXAxis;

	[SerializeField]
    private bool followPositionYAxis;

	[SerializeField]
    private bool followPositionZAxis;

	#endregion

	private Vector3 targetPosition;
    private Vector3 difPosition;

	private void Awake()
    {
        // Needs followTarget assigned before Awake; the offset is captured once and never updated.
        difPosition = transform.position - followTarget.position;
    }

	private void Update()
    {
        targetPosition = transform.position;

        if (followPositionXAxis)
        {
            targetPosition.x = followTarget.position.x + difPosition.x;
        }

        if (followPositionYAxis)
        {
            targetPosition.y = followTarget.position.y + difPosition.y;
        }

        if (followPositionZAxis)
        {
            targetPosition.z = followTarget.position.z + difPosition.z;
        }

		transform.position = targetPosition;
    }
}
