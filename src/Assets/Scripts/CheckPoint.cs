/*
 * Reports the player's first entry into this trigger to CheckPointsManager as the current
 * checkpoint; the reached flag makes later entries ignored.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class CheckPoint : MonoBehaviour
{
    private bool reached;

    private void OnTriggerEnter(Collider other)
    {
        if (!reached && other.tag == Tags.Player.ToString())
        {
            reached = true;
            CheckPointsManager.Instance.SetCurrentCheckPoint(this);
        }
    }
}
