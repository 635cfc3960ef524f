/*
 * Spins the object each frame around its local axes at set speeds in degrees per second.
 */
using UnityEngine;

public class RotateObject : MonoBehaviour
{
    [SerializeField]
    private float rotationSpeedY;
    [SerializeField]
    private float rotationSpeedX;
    [SerializeField]
    private float rotationSpeedZ;

	private void Update () 
    {
        // Only positive speeds are applied, so zero or negative values leave that axis still.
        if (rotationSpeedY > 0)
            transform.Rotate(new Vector3(0f, Time.deltaTime * rotationSpeedY, 0f));

        if (rotationSpeedX > 0)
            transform.Rotate(new Vector3(Time.deltaTime * rotationSpeedX, 0f, 0f));

        if (rotationSpeedZ > 0)
            transform.Rotate(new Vector3(0f, 0f, Time.deltaTime * rotationSpeedZ));
	}
}
