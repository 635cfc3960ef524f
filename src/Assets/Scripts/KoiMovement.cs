using UnityEngine;

/// <summary>
/// Moves object between patrol points.
/// </summary>
public class KoiMovement : MonoBehaviour {
    private const float LERP_ROTATION_RATE = 80.0f;		//Rate of angles per second that this object will rotate to match routes.
    /// <summary>
    /// A square distance of 0.5 means within about 0.71 units.
    /// </summary>
    private const float SQRDISTANCE_TO_REACH_POINT = 0.5f;	//Square distance that needs to be reached to one point so it can go to the next.

    [SerializeField]
    private PatrolRoute patrolRoute;	//Route that this object will follow.
    [Range(0.1f, 3f)]
    [SerializeField]
    private float speed;	//Speed of this object on its way.

    private PatrolPoint currentPatrolPoint;		//Current point that this object is following.
    private PatrolPoint previousPatrolPoint;	//Point that was followed before the current one.


    void Start () {
        if (patrolRoute != null) {
            // FindNextPoint fills previousPatrolPoint through its out argument.
            currentPatrolPoint = patrolRoute.FindNextPoint(transform.position, null, out previousPatrolPoint);
        }
    }
    
	void Update () {
		// Without a route or a found point the object stays still.
		if (currentPatrolPoint != null) {
            //Rotating towards destination
            Vector3 direction = (currentPatrolPoint.transform.position - transform.position).normalized;
            Quaternion lookRotation = Quaternion.LookRotation(direction);
            // Movement is always along the current facing; with turning capped at 80°/s (about 1.4
            // rad/s) the turning radius is speed / 1.4, about 2.1 units at speed 3.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, lookRotation, Time.deltaTime * LERP_ROTATION_RATE);

            //Moving
            transform.position += (transform.forward * Time.deltaTime * speed);

            //Verifying if has reached destination
            float distanceSqr = Vector3.SqrMagnitude(currentPatrolPoint.transform.position - transform.position);
            if (distanceSqr < SQRDISTANCE_TO_REACH_POINT) {	//Reached point
                // The current previousPatrolPoint is passed in by value before the out argument
                // overwrites it.
                currentPatrolPoint = patrolRoute.FindNextPoint(transform.position, previousPatrolPoint, out previousPatrolPoint);
            }
        }
	}

}
