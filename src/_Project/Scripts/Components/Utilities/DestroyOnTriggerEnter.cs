/*
 * Destroys its object the first time a collider tagged as the player enters its trigger, raising
 * OnActivated just before; the flag keeps a second entry from firing again.
 */
using System;
using UnityEngine;

public class DestroyOnTriggerEnter : MonoBehaviour
{
    public event Action<DestroyOnTriggerEnter> OnActivated;

    private bool activated;

    public void OnTriggerEnter(Collider other)
    {
        if (!activated && other.tag == Tags.Player.ToString())
        {
            activated = true;
            if (OnActivated != null)
            {
                OnActivated(this);
            }
            Destroy(gameObject);
        }
    }
}
