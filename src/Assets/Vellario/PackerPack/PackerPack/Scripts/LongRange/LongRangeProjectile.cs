/*
 * A fired projectile. LaunchMe places it, sets its rigidbody velocity, turns its RotateObject spin
 * on and starts two timers: one destroys it after timeUntilAutoDestruction seconds, the other
 * turns on gravity partway through its range. A trigger hit on a character other than the creator
 * applies damage and hit effects. Unless that hit is blocked or parried, the projectile then
 * sticks to the target's waist and loses its rigidbody. A solid collider that is not a character,
 * or a blocked hit, makes it drop and become a kinematic solid object. Once ableToHit is cleared,
 * later triggers are ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LongRangeProjectile : MonoBehaviour {
    private CharacterComponent creator;
    private Rigidbody ownRigidBody;

    private bool ableToHit;
    private float weaponDamage;
    private Coroutine maxRangeCoroutine;

    [SerializeField]
    private float timeUntilAutoDestruction = 20.0f;

    void Awake() {
        ownRigidBody = GetComponent<Rigidbody>();
        // Until LaunchMe runs, triggers are ignored and the spin stays off.
        ableToHit = false;

        RotateObject ro = GetComponent<RotateObject>();
        if (ro != null) {
            ro.enabled = false;
        }
    }

    /// <summary>
    /// Launches the projectile.
    /// </summary>
    /// <param name="theCreator">The creator.</param>
    /// <param name="initialPosition">The initial position.</param>
    /// <param name="direction">The direction.</param>
    /// <param name="range">The range.</param>
    /// <param name="speed">The speed.</param>
    public void LaunchMe(Character theCreator, Vector3 initialPosition, Vector3 direction, float range, float speed, float weaponDamageParam) {
        StartCoroutine(DestroyAfterTime(timeUntilAutoDestruction));

        this.ableToHit = true;
        // Gravity starts after 70% of the time needed to cover the full range: range 20 at speed
        // 40 gives 20 / 40 × 0.7 = 0.35 s.
        this.maxRangeCoroutine = StartCoroutine(TurnOnPhysicsAfterRange(range / speed * 0.7f));
        this.creator = theCreator as CharacterComponent;
        if (this.creator == null) {
            Debug.LogError("[LongRangeProjectile] Could not cast creator of projectile to CharacterComponent.", this);
        }

        transform.position = initialPosition;
        transform.forward = direction;

        if (this.ownRigidBody != null) {
            ownRigidBody.velocity = direction * speed;
        } else {
            Debug.LogError("[LongRangeProjectile] ownRigidBody not attached or already destroyed on this projectile.", this);
        }

        this.ableToHit = true;
        this.weaponDamage = weaponDamageParam;

        RotateObject ro = GetComponent<RotateObject>();
        if (ro != null) {
            ro.enabled = true;
        }
    }

    public IEnumerator DestroyAfterTime(float time) {
        yield return new WaitForSeconds(time);

        Destroy(this.gameObject);
    }

    public IEnumerator TurnOnPhysicsAfterRange(float time) {
        yield return new WaitForSeconds(time);

        // Checking ableToHit keeps this from touching the rigidbody after a hit, when it may
        // already have been destroyed.
        if (ableToHit) {
            ownRigidBody.useGravity = true;
        }
    }

    void OnTriggerEnter(Collider collision) {
        if (!ableToHit)
            return;

        var cc = collision.gameObject.GetComponent<CharacterComponent>();
        bool hasCollidedWithWall;
        if (cc != null) {
            // Touching its own creator neither damages nor stops the projectile.
            if (cc != this.creator) {
                cc.DefineAttackResult(this.creator, true, this.weaponDamage);

                // CALCULATE THE RESULT OF THE COLLISION
                CombatService.AttackResult attackResult = CombatAnimationController.Instance.ApplyAttackHitEffects(this.creator.GetComponent<AbstractCharacterController>(), cc.GetComponent<AbstractCharacterController>(), null, 0, this.weaponDamage, null);
                ableToHit = false;
                // Block and parry results are treated like a wall, so the projectile falls away
                // instead of sticking.
                hasCollidedWithWall = attackResult == CombatService.AttackResult.BLOCK || attackResult == CombatService.AttackResult.PARRY || attackResult == CombatService.AttackResult.PERFECT_PARRY;

                //  IF THE RESULT WAS NOT A WALL COLLISION GRAB THE OBJECT. IF WAS A WALL JUST BOUNCE!
                if (!hasCollidedWithWall) {
                    if (cc.Waist != null) {
                        transform.parent = cc.Waist.transform;
                    } else {
                        Debug.LogWarning("[LongRangeProjectile] Waist not set on " + cc.name, this);
                        this.transform.parent = cc.transform;
                    }

                    // With its rigidbody gone the projectile rides along with its new parent; the
                    // self-destruct timer still removes it later.
                    Destroy(ownRigidBody);
                    ownRigidBody = null;
                }
            } else {
                // Isn't a character
                hasCollidedWithWall = false;
            }
        } else {
            hasCollidedWithWall = false; // Isn't a character
        }

        if (cc == null || hasCollidedWithWall) {
            // IF IT IS A WALL OR A STATIC COLLIDER
            if (!collision.isTrigger) {
                ownRigidBody.useGravity = true;
                if (maxRangeCoroutine != null) {
                    StopCoroutine(maxRangeCoroutine);
                }
                Collider currentCollider = GetComponent<Collider>();
                if (currentCollider != null) {
                    // A solid collider on a kinematic body leaves the projectile lying where it
                    // hit.
                    currentCollider.isTrigger = false;
                    ownRigidBody.isKinematic = true;
                } else {
                    Debug.LogError("[LongRangeProjectile] Could not get collider from " + this.name, this);
                }
                ableToHit = false;
            }
        }

        // Any trigger entered while able to hit stops the spin, including ones the projectile
        // passes through.
        RotateObject ro = GetComponent<RotateObject>();
        if (ro != null) {
            ro.enabled = false;
        }
    }

}
