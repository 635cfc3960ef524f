/*
 * A trigger checkpoint for the guide arrow. Its serialized settings (the point the arrow aims at,
 * the show distance, the time limit and the blinking) are exposed read-only. When the player
 * enters a checkpoint that isn't USED, the checkpoint hands itself to ArrowController. It never
 * changes its own state: only SetState, called from elsewhere, moves it between OPEN,
 * CURRENT_TARGET and USED.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class ArrowCheckpoint : MonoBehaviour
{
    public enum ArrowCheckpointState
    {
        OPEN,
        CURRENT_TARGET,
        USED
    }

    [SerializeField] private Transform arrowPointReference;
    [SerializeField] private bool showArrow = true;
    [SerializeField] private float distanceToShowArrow = 30f;
    [SerializeField] private bool unlimitedTime = true;
    [SerializeField] private float maxTimeOnShow = 10f;
    /// <summary>
    /// The default of 0 gives no blinking time.
    /// </summary>
    [SerializeField] private float timeBlinking = 0f;
    [SerializeField] private float timeBetweenBlinks = 0.25f;
    [SerializeField] private bool keepShowingAfterBlink = true;

    private ArrowCheckpointState state = ArrowCheckpointState.OPEN;

    public Transform ArrowPointReference
    {
        get { return arrowPointReference; }
    }

    public bool ShowArrow
    {
        get { return showArrow; }
    }

    public float SqrDistanceToShowArrow
    {
        // Returns the distance squared, for comparison against squared distances: the default 30
        // gives 900.
        get { return distanceToShowArrow * distanceToShowArrow; }
    }

    public bool UnlimitedTime
    {
        get { return unlimitedTime; }
    }

    public float MaxTimeOnShow
    {
        get { return maxTimeOnShow; }
    }

    public float TimeBlinking
    {
        get { return timeBlinking; }
    }

    public float TimeBetweenBlinks
    {
        get { return timeBetweenBlinks; }
    }

    public bool KeepShowingAfterBlink
    {
        get { return keepShowingAfterBlink; }
    }

    public void SetState(ArrowCheckpointState newState)
    {
        state = newState;
    }

    private void OnTriggerEnter(Collider other)
    {
        // Tags are compared by the enum member's name; a USED checkpoint ignores the player.
        if (state != ArrowCheckpointState.USED && other.tag == Tags.Player.ToString())
        {
            ArrowController.Instance.SetCurrentCheckpoint(this);
        }
    }
}
