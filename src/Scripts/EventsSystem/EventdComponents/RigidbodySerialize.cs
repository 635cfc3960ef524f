/*
 * Holds a snapshot of a rigidbody's drag, mass, velocity and angular velocity in plain fields
 * filled by the constructor.
 */
using UnityEngine;

public class RigidbodySerialize {

  public float drag;
  public float mass;
  public Vector3 velocity;
  public Vector3 angularVelocity;

  public RigidbodySerialize (float drag, float mass, Vector3 velocity, Vector3 angularVelocity) {
    this.drag = drag;
    this.mass = mass;
    this.velocity = velocity;
    this.angularVelocity = angularVelocity;
  }
}
