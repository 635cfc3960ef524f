/*
 * Spins the object about world axes by amount degrees per second.
 */
using UnityEngine;

public class RotationComponent : MonoBehaviour
{
    public Vector3 amount;
    
    void Update()
    {
        transform.Rotate(amount*Time.deltaTime,Space.World);
    }
}
