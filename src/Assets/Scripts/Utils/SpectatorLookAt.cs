/*
 * Turns a spectator smoothly on the horizontal plane toward the player or the player's lock
 * target. The turning speed, the target choice and the animation start delay are picked at random
 * for each instance.
 */
using System;
using UnityEngine;
using System.Collections;

public class SpectatorLookAt : MonoBehaviour
{

    private bool lookAtPlayer;
    private float rotationSpeed;
    [Range(0f, 1f)]
    [SerializeField]
	private float chanceToLookAtPlayer = 0.7f;
    void Awake()
    {
        // With the default 0.7, about seven in ten spectators always face the player; the rest
        // follow the lock target when there is one.
        lookAtPlayer = UnityEngine.Random.Range(0f, 1f) < chanceToLookAtPlayer;
        rotationSpeed = UnityEngine.Random.Range(0.5f, 3f);

        // Random start delays keep the spectators' animations out of step.
        StartCoroutine(StartAnimator(UnityEngine.Random.Range(0f, 1.5f)));
    }

    IEnumerator StartAnimator(float delayTime)
    {
        Animator myAnimator = GetComponent<Animator>();

        if(myAnimator != null)
        {
            myAnimator.enabled = false;
            yield return new WaitForSeconds(delayTime);
            myAnimator.enabled = true;
        }
    }

    void Update()
    {
        // Nothing turns while there is no player instance.
        if (PlayerController.Instance != null)
        {
            Transform targetFollow;
            if (lookAtPlayer)
            {
                targetFollow = PlayerController.Instance.transform;
            }
            else if (PlayerController.Instance.GetCharacterComponent().LockTarget != null)
            {
                targetFollow = PlayerController.Instance.GetCharacterComponent().LockTarget.transform;
            }else{
                targetFollow = PlayerController.Instance.transform;
            }

            Vector3 dir = targetFollow.position - transform.position;
            dir.y = 0;//keep the direction strictly horizontal
            Quaternion rot = Quaternion.LookRotation(dir);
            //slerp to the desired rotation over time
            transform.rotation = Quaternion.Slerp(transform.rotation, rot, Time.deltaTime * rotationSpeed);
        }

    }

}
