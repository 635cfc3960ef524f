// A place in a level where the player may come back to life: reaching its trigger makes it the current checkpoint.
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
