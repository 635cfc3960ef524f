/*
 * Tutorial hooks for the minions under this object. followPlayer and unfollowPlayer switch every
 * MinionFollowComponent found in Start on or off. drawSwords and sheatedSwords log a warning and
 * restart a timer, which onUpdate stops once it passes YIELD_TIME_EVENTS seconds.
 */
using UnityEngine;

public class MinionTutorialController : CoreBehaviour
{
    private MinionFollowComponent[] followComponents;
    const float YIELD_TIME_EVENTS = 1f;
    float time = 0;
    bool running = false;

    // Use this for initialization
    void Start () 
    {
        // Collected only once, and inactive children are not included, so minions added or
        // activated later are not toggled.
        followComponents = GetComponentsInChildren<MinionFollowComponent>();
    }

    protected override void onUpdate()
    {
        if (running)
        {
            time += Time.deltaTime;

            // The comparison is strict, so the timer stops on the first frame after one full
            // second; time is then reset to 0 for the next call.
            if (time > YIELD_TIME_EVENTS)
            {
                time = 0;
                running = false;
            }
        }
    }

    public void drawSwords()
    {
        running = true;
        time = 0;
        Debug.LogWarning("[MinionTutorialController] TODO: Implement draw weapon for minions.", this);
    }

    public void sheatedSwords()
    {
        running = true;
        time = 0;
        Debug.LogWarning("[MinionTutorialController] TODO: Implement sheathe weapon for minions.", this);
    }

    public void followPlayer()
    {
        foreach (MinionFollowComponent follow in followComponents)
            follow.enabled = true;
    }

    public void unfollowPlayer()
    {
        foreach (MinionFollowComponent follow in followComponents)
            follow.enabled = false;
    }
}
