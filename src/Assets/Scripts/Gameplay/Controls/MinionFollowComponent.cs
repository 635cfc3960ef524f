/*
 * Makes a character with an AbstractCharacterController keep near the player. Each frame, it
 * checks the horizontal distance to the player and auto-moves the character when that distance
 * passes followDistance. Otherwise it stops an auto-move that is still running, and it also stops
 * one when the component is disabled.
 */
using UnityEngine;

public class MinionFollowComponent : MonoBehaviour
{
    [SerializeField] private float followDistance = 3f;

    private AbstractCharacterController controller;

    private void Awake()
    {
        controller = GetComponent<AbstractCharacterController>();
    }

    private void Update()
    {
        if (controller == null || PlayerController.Instance == null)
        {
            return;
        }

        Vector3 toPlayer = PlayerController.Instance.transform.position - transform.position;
        // Height is dropped, so only ground distance decides whether to follow.
        toPlayer.y = 0f;
        if (toPlayer.magnitude > followDistance)
        {
            // Aims at a point half of followDistance short of the player, on the character's side.
            // With followDistance 3 and the player 10 units away, the target is 1.5 units from the
            // player, which leaves room before following starts again.
            controller.AutoMove(PlayerController.Instance.transform.position - toPlayer.normalized * followDistance * 0.5f);
        }
        else if (controller.IsInAutoMove())
        {
            controller.StopMovement();
        }
    }

    private void OnDisable()
    {
        if (controller != null && controller.IsInAutoMove())
        {
            controller.StopMovement();
        }
    }
}
