/*
 * Pushes one character back out of this collider's area. On entry it stops the character, starts a
 * cinematic and auto-moves the character to a point just outside the bounds. It ends the cinematic
 * once the character has stopped and is idle.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Collider))]
public class RestrictedAreaComponent : MonoBehaviour
{
    [SerializeField]
    private AbstractCharacterController characterToRestrict;
    [SerializeField]
    private float vectorToAddOnHitPosition;

    private Collider colliders;
    private bool isOnMovement;


    private void Awake()
    {
        colliders = GetComponent<Collider>();
    }

    public void OnTriggerEnter(Collider other)
    {        
        if(characterToRestrict.gameObject == other.gameObject && !isOnMovement)
        {
            characterToRestrict.StopMovement();
            GameManager.Instance.StartCinematic();
            // The target is the closest point on the collider's axis-aligned bounds, plus
            // vectorToAddOnHitPosition along the direction from that point to the character. If
            // the character is already inside the bounds, ClosestPoint returns its own position
            // and the offset is zero.
            characterToRestrict.AutoMove(colliders.bounds.ClosestPoint(other.transform.position) + Vector3.Normalize(other.transform.position - colliders.bounds.ClosestPoint(other.transform.position)) * vectorToAddOnHitPosition);
            StartCoroutine(CheckDestinationRechead());
        }
    }

    private IEnumerator CheckDestinationRechead()
    {
        // This is set before the first yield, so it already blocks repeat entries by the time
        // StartCoroutine returns.
        isOnMovement = true;
        yield return new WaitUntil(() => !characterToRestrict.IsInAutoMove() && characterToRestrict.IsStopped() && (characterToRestrict.isIdle() || characterToRestrict.isIdleCombat()));
        GameManager.Instance.StopCinematic();
        isOnMovement = false;
    }
}
